/*
 * Turns on-screen key presses into callbacks. Each digit handler and the delete handler pass a
 * single string to onSelectKey, and the submit handler calls onSubmit.
 */
using System;
using Renvotor;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Obnedor
{
    public class KeyboardPopup : SimplePopup
    {
        /// <summary>
        /// It receives "0" to "9" for digits and "del" for delete, so listeners tell the two kinds
        /// of key apart only by this string.
        /// </summary>
        public Action<string> onSelectKey = null;
        public Action onSubmit = null;

        public void Init()
        {
        }

        private void OnKey0()
        {
            this.OnKey("0");
        }

        private void OnKey1()
        {
            this.OnKey("1");
        }

        private void OnKey2()
        {
            this.OnKey("2");
        }

        private void OnKey3()
        {
            this.OnKey("3");
        }

        private void OnKey4()
        {
            this.OnKey("4");
        }

        private void OnKey5()
        {
            this.OnKey("5");
        }

        private void OnKey6()
        {
            this.OnKey("6");
        }

        private void OnKey7()
        {
            this.OnKey("7");
        }

        private void OnKey8()
        {
            this.OnKey("8");
        }

        private void OnKey9()
        {
            this.OnKey("9");
        }

        private void OnKeyDel()
        {
            this.OnKey("del");
        }

        private void OnKey(string key)
        {
            // Both callbacks are optional, and a press with no listener assigned is ignored.
            if (this.onSelectKey != null)
            {
                this.onSelectKey(key);
            }
        }

        private void OnSubmit()
        {
            if (this.onSubmit != null)
            {
                this.onSubmit();
            }
        }

    }

}
