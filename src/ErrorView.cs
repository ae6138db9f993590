/// <summary>
/// Error popup that shows a localized title and message from two ids set on it from outside. Init
/// reads the ids once, after base init, so they must be set before it runs; Continue and the back
/// button both close the popup.
/// </summary>
public class ErrorView : MahjongViewController, IBackButtonProcessor
{
    public UILabel TitleLabel;
    public UILabel MessageLabel;

    public string TitleStringLocID;
    public string MessageStringLocID;

    public override void Init()
    {
        base.Init();
        TitleLabel.text = LocalizationManager.GetLocalizedString(TitleStringLocID, true);
        MessageLabel.text = LocalizationManager.GetLocalizedString(MessageStringLocID, true);
    }

    public void OnContinueClick()
    {
        Close();
    }

    public override void OnBackButton()
    {
        OnContinueClick();
    }
}
