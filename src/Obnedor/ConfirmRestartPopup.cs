/*
 * Base for restart popups; subclasses share isPushButton to ignore repeated taps.
 */
using UnityEngine;
using Obnedor;

namespace Obnedor
{
    public class ConfirmRestartPopup : SimpleTwoButtonPopup
    {
        protected bool isPushButton = false;
    }
}
