/*
 * Event-argument types that ask the platform for device actions. Each request class fixes its
 * InteractionType in its base constructor call, so a handler can switch on Type and cast to the
 * matching class. All other members are settable properties the caller fills before raising the
 * event. Results and errors come back through delegates the args carry, such as Callback,
 * OnSuccess and OnFailed, not through return values. PermissionRequestEventArgs stands apart,
 * deriving straight from EventArgs.
 */
using System;
using Zaldenia.Core.BL;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Commands;
using Zaldenia.Core.ViewModels.Contracts;

namespace Zaldenia.Core.Services.Events
{
    /// <summary>
    /// Signature of IInteractionsService.OnInteractionRequest; handlers read e.Type to know which
    /// subclass e is.
    /// </summary>
    public delegate void InteractionRequestEventHandler(object sender, InteractionRequestEventArgs e);

    /// <summary>
    /// Signature of IInteractionsService.OnPermissionRequest.
    /// </summary>
    public delegate void PermissionRequestEventHandler(object sender, PermissionRequestEventArgs e);

    /// <summary>A request to the platform to do something on the device; the platform reports a failure through OnFailed.</summary>
    public abstract class InteractionRequestEventArgs(InteractionType type) : EventArgs
    {
        /// <summary>
        /// Fixed by each subclass's constructor call and read-only afterwards.
        /// </summary>
        public InteractionType Type { get; } = type;
        /// <summary>
        /// Stays null when the caller passes no handler; invoking a null delegate throws, so a
        /// handler checks it first.
        /// </summary>
        public Action<Exception> OnFailed { get; set; }
    }

    /// <summary>
    /// Carries both the flags asked for and the flags given, rather than an interaction type.
    /// </summary>
    public class PermissionRequestEventArgs(PermissionType requested, PermissionType granted) : EventArgs
    {
        public PermissionType Requested { get; } = requested;
        /// <summary>
        /// Can be a subset of Requested: asking for Camera | Location (17) with only Camera allowed
        /// gives Granted = Camera (1), and Requested &amp; ~Granted (16) names the refusal.
        /// </summary>
        public PermissionType Granted { get; } = granted;
    }

    public class RequestPermissionEventArgs() : InteractionRequestEventArgs(InteractionType.RequestPermission)
    {
        /// <summary>
        /// Flags, so one request can cover several permissions, e.g. Camera | Photos (9).
        /// </summary>
        public PermissionType PermissionTypes { get; set; }
        /// <summary>
        /// Receives the granted permissions as flags.
        /// </summary>
        public Action<PermissionType> Callback { get; set; }
        public Action OnReRequestPermission { get; set; }
    }

    public class ShareInteractionRequestEventArgs() : InteractionRequestEventArgs(InteractionType.Share)
    {
        public string Text { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// Null shares text and URL only; Share defaults it to null.
        /// </summary>
        public byte[] Image { get; set; }
    }

    public class CallInteractionRequestEventArgs() : InteractionRequestEventArgs(InteractionType.Call)
    {
        public string Name { get; set; }
        public string Number { get; set; }
    }

    public class MailInteractionRequestEventArgs() : InteractionRequestEventArgs(InteractionType.Mail)
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public string To { get; set; }
        public string CC { get; set; }
        /// <summary>
        /// CC and BCC stay null when SendMail is called without them.
        /// </summary>
        public string BCC { get; set; }
    }

    public class ActionSheetEventArgs() : InteractionRequestEventArgs(InteractionType.ActionSheet)
    {
        public IActionSheetViewModel ViewModel { get; set; }
    }

    public class CalendarInteractionRequestEventArgs() : InteractionRequestEventArgs(InteractionType.Calendar)
    {
        public ICalendarRequest CalendarRequest { get; set; }
        public ModificationType ModificationType { get; set; }
    }

    public class UrlInteractionRequestEventArgs() : InteractionRequestEventArgs(InteractionType.Url)
    {
        public string Url { get; set; }
        public bool UseExternalBrowser { get; set; }
    }

    public class MediaInteractionRequestEventArgs() : InteractionRequestEventArgs(InteractionType.MediaPicker)
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public string[] MimeTypes { get; set; }
        /// <summary>
        /// Flags: Image | Video (3) allows both; Camera and Library name the same bits.
        /// </summary>
        public MediaPickType AllowedTypes { get; set; }
        /// <summary>
        /// Receives the picked items in MediaInteractionPickedEventArgs.Items.
        /// </summary>
        public Action<MediaInteractionPickedEventArgs> OnSuccess { get; set; }
        public bool ShowCancelButton { get; set; }
        public bool UseFrontCamera { get; set; }
        /// <summary>
        /// PickMedia passes 1 unless told otherwise.
        /// </summary>
        public int SelectionLimit { get; set; }
    }

    public class MediaInteractionPickedEventArgs : EventArgs
    {
        public MediaInteractionPickedResult[] Items { get; set; }
    }

    public class MediaInteractionPickedResult
    {
        public string FileName { get; set; }
        public string FileExt { get; set; }
        public byte[] Bytes { get; set; }
        public DateTime DateTime { get; set; }
        /// <summary>
        /// Records which kind this item is, one of the MediaPickType bits.
        /// </summary>
        public MediaPickType MediaPickType { get; set; }
        public Location Location { get; set; }
    }

    /// <summary>
    /// Carries nothing beyond Type and OnFailed.
    /// </summary>
    public class RateInteractionRequest() : InteractionRequestEventArgs(InteractionType.Rate);

    public class OpenAppInteractionEventArgs() : InteractionRequestEventArgs(InteractionType.OpenApp)
    {
        public string PackageName { get; set; }
    }

    public class PdfInteractionRequestEventArgs() : InteractionRequestEventArgs(InteractionType.Pdf)
    {
        public string Title { get; set; }
        public byte[] PdfBytes { get; set; }
        /// <summary>
        /// PdfBytes and PdfUrl are both optional in OpenPdf, which defaults each to null.
        /// </summary>
        public string PdfUrl { get; set; }
        public string FileName { get; set; }
    }

    public class VideoInteractionRequestEventArgs() : InteractionRequestEventArgs(InteractionType.Video)
    {
        public string Title { get; set; }
        public string FileName { get; set; }
        public byte[] Bytes { get; set; }
    }

    public class SnackbarInteractionRequestEventArgs() : InteractionRequestEventArgs(InteractionType.Snackbar)
    {
        public string Message { get; set; }
        public ZaldeniaCommand Command { get; set; }
        /// <summary>
        /// Short is 0, so an unset Duration is Short.
        /// </summary>
        public SnackbarDuration Duration { get; set; }
        public object CustomType { get; set; }
    }

    public class AuthenticateWithBiometricsEventArgs() : InteractionRequestEventArgs(InteractionType.AuthenticateWithBiometrics)
    {
        /// <summary>
        /// AuthenticateWithBiometric passes 60000 unless told otherwise.
        /// </summary>
        public int Timeout { get; set; }
        public BiometricType BiometricType { get; set; }
        public string Info { get; set; }
        public string DisplayCancel { get; set; }
        public string DisplayDirty { get; set; }
        public string DisplayPartial { get; set; }
        public string DisplayMovedTooFast { get; set; }
        public string DisplayInsufficient { get; set; }
        public string DisplayMovedTooSlow { get; set; }
        /// <summary>
        /// Receives the bool outcome of the authentication.
        /// </summary>
        public Action<bool> Callback { get; set; }
        public Action Cancel { get; set; }
    }

    public class GetAvailableBioMetricsEventArgs() : InteractionRequestEventArgs(InteractionType.GetAvailableBioMetrics)
    {
        /// <summary>
        /// Receives the BiometricType the platform reports.
        /// </summary>
        public Action<BiometricType> Callback { get; set; }
    }

    /// <summary>
    /// Carries nothing beyond Type and OnFailed.
    /// </summary>
    public class CancelBiometricsEventArgs() : InteractionRequestEventArgs(InteractionType.CancelBiometrics);

    public class MapInteractionRequestEventArgs() : InteractionRequestEventArgs(InteractionType.Map)
    {
        public string Title { get; set; }
        /// <summary>
        /// Lat and Long are doubles; OpenMap names the second one lon.
        /// </summary>
        public double Lat { get; set; }
        public double Long { get; set; }
        public string Address { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
    }

    public class PrintInteractionRequestEventArgs() : InteractionRequestEventArgs(InteractionType.Print)
    {
        public string Title { get; set; }
        public string Text { get; set; }
    }
}
