namespace Obnedor
{
    /// <summary>
    /// プレゼント一覧確認
    /// </summary>
    public class PresentListConfirmationPopup : SimpleTwoButtonPopup
    {
    }
}
