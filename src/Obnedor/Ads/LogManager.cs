/*
 * Keeps a bounded, serializable history of log lines. Add records the latest message, either as a
 * new entry or appended to the last one, then trims the oldest entries above HistoryMaxLength.
 * GetHistorys joins the entries, each followed by a newline.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Obnedor.Ads
{
    [Serializable]
    public class LogManager
    {
        public string LastLog = String.Empty; 
        public List<string> History = new List<String>(); 
        /// <summary>
        /// The cap is only enforced inside Add, so lowering it takes effect at the next call.
        /// </summary>
        public int HistoryMaxLength = 40;

        public LogManager()
        {
        }

        public enum TextColor
        {
            red,
            green,
            blue,
            yellow
        }

        public void Add(string message, bool newLine = true)
        {
            this.LastLog = message;
            // With an empty history there is no last entry to extend, so the message starts a new
            // one even when newLine is false.
            if (newLine || this.History.Count == 0)
            {
                this.History.Add(message);
            }
            else
            {
                string text = this.History[this.History.Count - 1];
                this.History[this.History.Count - 1] = text + message;
            }
            this.CheckHistory();
        }

        public void Add(string message, TextColor color, bool newLine = true)
        {
            // The enum name goes into Unity rich-text markup; for example, red gives
            // <color=red>text</color>.
            message = "<color=" + color + ">" + message + "</color>";
            this.Add(message, newLine);
        }

        private void CheckHistory()
        {
            // Removes from the front, so 41 entries with a cap of 40 drop only index 0.
            while (this.History.Count > this.HistoryMaxLength)
            {
                this.History.RemoveAt(0);
            }
        }

        public string GetHistorys()
        {
            string text = string.Empty;
            foreach (string text2 in this.History)
            {
                text = text + text2 + "\n";
            }
            return text;
        }
    }
}
