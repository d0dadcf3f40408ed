/*
 * Adds nothing to the two-button popup; all behavior comes from the base class.
 */
namespace Obnedor
{
    public class ConfirmCreateSeltaroPopup : SimpleTwoButtonPopup
    {
    }
}
