/*
 * Contract the shared code calls for device actions. Each method's parameters mirror the
 * properties of one request class in Services.Events. Every method but RequestPermission takes an
 * optional onFailed, the counterpart of OnFailed. Only the two biometric queries return tasks; the
 * other methods return nothing, and their results arrive through callbacks such as onSuccess.
 */
using System;
using System.Threading.Tasks;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Commands;
using Zaldenia.Core.Services.Events;
using Zaldenia.Core.ViewModels.Contracts;

namespace Zaldenia.Core.Services
{
    /// <summary>Asks the platform for what only the device can do; the platform listens to OnInteractionRequest.</summary>
    public interface IInteractionsService
    {
        event InteractionRequestEventHandler OnInteractionRequest;
        /// <summary>
        /// Raised with the requested and granted flags as a PermissionRequestEventArgs.
        /// </summary>
        event PermissionRequestEventHandler OnPermissionRequest;

        void Share(object sender, string Text, string Url, byte[] image = null, Action<Exception> onFailed = null);
        void Call(object sender, string Name, string Number, bool showDialog = true, Action<Exception> onFailed = null);
        void SendMail(object sender, string subject, string body, string to, string cc = null, string bcc = null, Action<Exception> onFailed = null);
        void OpenActionSheet(object sender, IActionSheetViewModel viewModel, Action<Exception> onFailed = null);
        void AddToCalendar(object sender, ICalendarRequest cRequest, ModificationType modificationType, Action<Exception> onFailed = null);
        void OpenUrl(object sender, string url, bool useExternalBrowser, Action<Exception> onFailed = null);
        /// <summary>
        /// onSuccess is positional and has no default; selectionLimit defaults to 1 and
        /// AllowedTypes is a flag set.
        /// </summary>
        void PickMedia(object sender, string title, string body, string[] mimeTypes, MediaPickType AllowedTypes, Action<MediaInteractionPickedEventArgs> onSuccess, bool showCancelButton = true, bool useFrontCamera = false, int selectionLimit = 1, Action<Exception> onFailed = null);
        void RateThisApp(object sender, bool showDialog = true, Action<Exception> onFailed = null);
        void OpenPdf(object sender, string title, byte[] pdfBytes = null, string pdfUrl = null, string fileName = null, Action<Exception> onFailed = null);
        void PlayVideo(object sender, string title, string fileName, byte[] bytes, Action<Exception> onFailed = null);
        void Snackbar(object sender, string message, ZaldeniaCommand command, SnackbarDuration duration, object customType = null, Action<Exception> onFailed = null);
        /// <summary>
        /// Takes a prebuilt args object, so the caller sets the flags, the callbacks and its own
        /// OnFailed.
        /// </summary>
        void RequestPermission(object sender, RequestPermissionEventArgs args);
        /// <summary>
        /// Returns a bool task; timeout defaults to 60000.
        /// </summary>
        Task<bool> AuthenticateWithBiometric(object sender, BiometricType type, int timeout = 60000, string info = null, Action<Exception> onFailed = null);
        /// <summary>
        /// Its timeout defaults to 6000, a tenth of the authentication default.
        /// </summary>
        Task<BiometricType> GetAvailableBiometrics(object sender, int timeout = 6000, Action<Exception> onFailed = null);
        void CancelBiometrics(object sender, Action<Exception> onFailed = null);
        void OpenMap(object sender, string title, double lat, double lon, string address, string postalCode, string city, string country, Action<Exception> onFailed = null);
        void Print(object sender, string title, string text, Action<Exception> onFailed = null);
    }
}
