/// <summary>
/// A window that reacts to the device back button (Escape); WindowsManager gives the press to the
/// topmost visible one.
/// </summary>
public interface IBackButtonProcessor
{
	void OnBackButton();
}
