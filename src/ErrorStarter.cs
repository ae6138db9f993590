/// <summary>
/// Starter for the shared error popup. The enum value is cast to an int and used as an index into
/// two parallel arrays of localization ids, one for titles and one for messages. The enum and both
/// arrays have 17 entries each, in matching order, so adding or reordering a member needs the same
/// change in both arrays or the lookup returns the wrong text. For example, RestorePasswordError is
/// ordinal 5, which selects the generic ID_Text_ErrorPopup_Error title and the restore-password
/// message. Several registration failures share one title but keep their own messages. SetupModels
/// copies the two chosen ids onto the ErrorView, which resolves them to text.
/// </summary>
public class ErrorStarter : IWindowStarter
{
    private string titleStringLocID;
    private string messageStringLocID;

	public enum ErrorPopupType
    {
		Error,
        Information,
        AutorizationError,
        RegistrationUsernameError,
        RegistrationEmailUsedError,
        RestorePasswordError,
        RegistrationEmailWrongError,
        RegistratiotPasswordSmallError,
        RegistratiotPasswordsNotSameError,
        RegistratiotNoUsernameError,
        TimeoutError,
        NoSaves,
        WrongCode,
        SavedLayout,
        RestoreEmailWrongError,
        NoTopList,
        Offline
    }

    readonly string[] titlesLocId = { "ID_Text_ErrorPopup_Error",
                                      "ID_Text_ErrorPopup_Information",
                                      "ID_Text_ErrorPopup_AutorizationError",
                                      "ID_Text_ErrorPopup_RegistrationError",
                                      "ID_Text_ErrorPopup_RegistrationError",
                                      "ID_Text_ErrorPopup_Error",
                                      "ID_Text_ErrorPopup_RegistrationError",
                                      "ID_Text_ErrorPopup_RegistrationError",
                                      "ID_Text_ErrorPopup_RegistrationError",
                                      "ID_Text_ErrorPopup_RegistrationError",
                                      "ID_Text_ErrorPopup_TimeoutError",
                                      "ID_Text_ErrorPopup_NoSaves",
                                      "ID_Text_ErrorPopup_WrongCode",
                                      "ID_Text_ErrorPopup_SavedLayout",
                                      "ID_Text_ErrorPopup_RestoreEmailWrongError",
                                      "ID_Text_ErrorPopup_NoTopList",
                                      "ID_Text_ErrorPopup_Offline"
                                    };

    readonly string[] messagesLocId = { "ID_Text_ErrorPopup_Error_Message",
                                        "ID_Text_ErrorPopup_Information_Message",
                                        "ID_Text_ErrorPopup_AutorizationError_Message",
                                        "ID_Text_ErrorPopup_RegistrationError_Username_Message",
                                        "ID_Text_ErrorPopup_RegistrationError_Email_Message",
                                        "ID_Text_ErrorPopup_RestorePassword_message",
                                        "ID_Text_ErrorPopup_RegistrationError_EmailWrong_Message",
                                        "ID_Text_ErrorPopup_RegistrationError_PasswordSmall_Message",
                                        "ID_Text_ErrorPopup_RegistrationError_PasswordsNotSame_Message",
                                        "ID_Text_ErrorPopup_RegistrationError_NoUsername_Message",
                                        "ID_Text_ErrorPopup_TimeoutError_Message",
                                        "ID_Text_ErrorPopup_NoSaves_Message",
                                        "ID_Text_ErrorPopup_WrongCode_Message",
                                        "ID_Text_ErrorPopup_SavedLayout_Message",
                                        "ID_Text_ErrorPopup_RestoreEmailWrongError_Message",
                                        "ID_Text_ErrorPopup_NoTopList_Message",
                                        "ID_Text_ErrorPopup_Offline_Message"
                                      };

    public ErrorStarter(ErrorPopupType errorPopupType)
    {
        titleStringLocID = titlesLocId[(int)errorPopupType];
        messageStringLocID = messagesLocId[(int)errorPopupType];
    }

    public string GetGroup()
    {
        return "Popups";
    }

    public string GetName()
    {
        return "ErrorPopup";
    }

    public void SetupModels(ViewController viewController)
    {
        (viewController as ErrorView).TitleStringLocID = titleStringLocID;
        (viewController as ErrorView).MessageStringLocID = messageStringLocID;
    }
}
