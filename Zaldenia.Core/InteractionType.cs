/*
 * Names each device interaction; each InteractionRequestEventArgs subclass passes its own value to
 * the base constructor.
 */
namespace Zaldenia.Core
{
    public enum InteractionType
    {
        /// <summary>
        /// None is 0, the default of an unset value.
        /// </summary>
        None = 0,
        SetAppInfo,
        Mail,
        Url,
        Share,
        Call,
        Map,
        Pdf,
        MediaPicker,
        Print,
        OpenApp,
        Rate,
        GetAvailableBioMetrics,
        AuthenticateWithBiometrics,
        CancelBiometrics,
        ActionSheet,
        Notification,
        Video,
        Calendar,
        Snackbar,
        RequestPermission
    }
}
