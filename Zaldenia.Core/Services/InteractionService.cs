/*
 * Turns each UI interaction (sharing, calls, mail, calendar entries, media picking, PDFs, video,
 * snackbars, permissions, biometrics, maps, printing) into a typed event-args object and raises it
 * through OnInteractionRequest, leaving the actual work to whatever subscribes. Handlers report
 * back through callbacks carried on the args, such as OnFailed, OnSuccess or Callback. Call and
 * RateThisApp can first show a confirmation dialog through IDialogService and raise the request
 * only from its OK command. The biometric methods turn callback-based requests into awaitable
 * tasks by polling flags that the callbacks set.
 */
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Commands;
using Zaldenia.Core.Services.Events;
using Zaldenia.Core.ViewModels.Contracts;
namespace Zaldenia.Core.Services
{
    public class InteractionService : BaseService, IInteractionsService
    {
        public event InteractionRequestEventHandler OnInteractionRequest;
        public event PermissionRequestEventHandler OnPermissionRequest;
        /// <summary>
        /// The null-conditional invoke means that with no subscriber the request is dropped, and no
        /// callback, not even OnFailed, ever runs.
        /// </summary>
        private void InvokeInteractionRequest(object Sender, InteractionRequestEventArgs Args) => OnInteractionRequest?.Invoke(Sender, Args);
        public void Share(object sender, string Text, string Url, byte[] image = null, Action<Exception> onFailed = null) => InvokeInteractionRequest(sender, new ShareInteractionRequestEventArgs() { Text = Text, Url = Url, Image = image, OnFailed = onFailed });
        /// <summary>
        /// Returns at once in both branches; with showDialog the call request is raised later, only
        /// if the user picks OK, and Cancel does nothing. The dialog body shows Name, or Number
        /// when Name is null or empty, e.g. Name "" and Number "555" format DialogCallBody with
        /// "555".
        /// </summary>
        public void Call(object sender, string Name, string Number, bool showDialog = true, Action<Exception> onFailed = null)
        {
            if (showDialog)
            {
                Modules.DependencyResolver.Resolve<IDialogService>().RaiseDialog(Common.Constants.DialogCallTitle, string.Format(Common.Constants.DialogCallBody, string.IsNullOrEmpty(Name) ? Number : Name), new ZaldeniaCommand(p => InvokeInteractionRequest(sender, new CallInteractionRequestEventArgs() { Name = Name, Number = Number, OnFailed = onFailed })) { Text = Common.Constants.DialogCallOk }, new DialogCancelCommand(p => { }) { Text = Common.Constants.DialogCallCancel });
                return;
            }
            InvokeInteractionRequest(sender, new CallInteractionRequestEventArgs() { Name = Name, Number = Number, OnFailed = onFailed });
        }
        public void SendMail(object sender, string subject, string body, string to, string cc = null, string bcc = null, Action<Exception> onFailed = null) => InvokeInteractionRequest(sender, new MailInteractionRequestEventArgs() { Subject = subject, Body = body, To = to, CC = cc, BCC = bcc, OnFailed = onFailed });
        public void OpenActionSheet(object sender, IActionSheetViewModel viewModel, Action<Exception> onFailed = null) => InvokeInteractionRequest(sender, new ActionSheetEventArgs() { ViewModel = viewModel, OnFailed = onFailed });
        public void AddToCalendar(object sender, ICalendarRequest cRequest, ModificationType modificationType, Action<Exception> onFailed = null) => InvokeInteractionRequest(sender, new CalendarInteractionRequestEventArgs() { CalendarRequest = cRequest, ModificationType = modificationType, OnFailed = onFailed });
        public void OpenUrl(object sender, string url, bool useExternalBrowser, Action<Exception> onFailed = null) => InvokeInteractionRequest(sender, new UrlInteractionRequestEventArgs() { Url = url, UseExternalBrowser = useExternalBrowser, OnFailed = onFailed });
        public void PickMedia(object sender, string title, string body, string[] mimeTypes, MediaPickType AllowedTypes, Action<MediaInteractionPickedEventArgs> onSuccess, bool showCancelButton = true, bool useFrontCamera = false, int selectionLimit = 1, Action<Exception> onFailed = null) => InvokeInteractionRequest(sender, new MediaInteractionRequestEventArgs() { Title = title, Body = body, MimeTypes = mimeTypes, AllowedTypes = AllowedTypes, OnSuccess = onSuccess, ShowCancelButton = showCancelButton, UseFrontCamera = useFrontCamera, SelectionLimit = selectionLimit, OnFailed = onFailed });
        public void RateThisApp(object sender, bool showDialog = true, Action<Exception> onFailed = null)
        {
            // One action serves both the dialog's OK command and the direct path, so both raise
            // the same request; its command parameter is ignored, hence Invoke(null).
            Action<object> rateApp = p => InvokeInteractionRequest(sender, new RateInteractionRequest() { OnFailed = onFailed });
            if (showDialog)
            {
                Modules.DependencyResolver.Resolve<IDialogService>().RaiseDialog(Common.Constants.DialogRateTitle, Common.Constants.DialogRateBody, new ZaldeniaCommand(rateApp) { Text = Common.Constants.DialogRateOk }, new DialogCancelCommand(null) { Text = Common.Constants.DialogRateCancel });
                return;
            }
            rateApp.Invoke(null);
        }
        public void OpenPdf(object sender, string title, byte[] pdfBytes = null, string pdfUrl = null, string fileName = null, Action<Exception> onFailed = null) => InvokeInteractionRequest(sender, new PdfInteractionRequestEventArgs() { PdfBytes = pdfBytes, PdfUrl = pdfUrl, Title = title, FileName = fileName, OnFailed = onFailed });
        public void PlayVideo(object sender, string title, string fileName, byte[] bytes, Action<Exception> onFailed = null) => InvokeInteractionRequest(sender, new VideoInteractionRequestEventArgs() { Title = title, FileName = fileName, Bytes = bytes, OnFailed = onFailed });

        public void Snackbar(object sender, string message, ZaldeniaCommand command, SnackbarDuration duration, object customType = null, Action<Exception> onFailed = null) => InvokeInteractionRequest(sender, new SnackbarInteractionRequestEventArgs() { Message = message, Command = command, Duration = duration, CustomType = customType, OnFailed = onFailed });

        /// <summary>
        /// Wraps the caller's callback so that every answer first raises OnPermissionRequest with
        /// the requested types and the result, then runs the original callback if there is one. The
        /// same args object, now mutated, is raised as the interaction request, and
        /// OnPermissionRequest's sender is this service rather than sender.
        /// </summary>
        public void RequestPermission(object sender, RequestPermissionEventArgs args)
        {
            var originalCallback = args.Callback;
            args.Callback = type =>
            {
                OnPermissionRequest?.Invoke(this, new PermissionRequestEventArgs(args.PermissionTypes, type));
                originalCallback?.Invoke(type);
            };
            InvokeInteractionRequest(sender, args);
        }

        /// <summary>
        /// Polls every 75 ms until the handler calls Callback or Cancel, or until timeout
        /// milliseconds pass; on timeout it raises CancelBiometrics so the prompt can be dismissed.
        /// The result is true only for Callback(true) while the timeout task is still incomplete at
        /// return, e.g. success after 2 s with the 60000 default gives true, while Cancel,
        /// Callback(false) or a late answer gives false.
        /// </summary>
        public async Task<bool> AuthenticateWithBiometric(object sender, BiometricType type, int timeout = 60000, string info = null, Action<Exception> onFailed = null)
        {
            var hasReceivedCallback = false;
            var result = false;
            InvokeInteractionRequest(sender, new AuthenticateWithBiometricsEventArgs()
            {
                Timeout = timeout,
                BiometricType = type,
                Info = info,
                Callback = success =>
                {
                    hasReceivedCallback = true;
                    result = success;
                },
                Cancel = () =>
                {
                    hasReceivedCallback = true;
                    result = false;
                },
                OnFailed = onFailed
            });

            // The timer starts after the request is raised, so a handler that calls back
            // synchronously has already set the flag and the loop is skipped.
            var timeoutTask = Task.Delay(timeout);
            while (!hasReceivedCallback)
            {
                if (timeoutTask.IsCompleted)
                {
                    CancelBiometrics(sender);
                    break;
                }
                await Task.Delay(75);
            }
            return timeoutTask.IsCompleted == false && result;
        }

        /// <summary>
        /// Raises the query inside a thread-pool task and races it against a delay of timeout
        /// milliseconds, 6000 by default. Returns the type passed to Callback, or None when the
        /// handler does not answer in time.
        /// </summary>
        public async Task<BiometricType> GetAvailableBiometrics(object sender, int timeout = 6000, Action<Exception> onFailed = null)
        {
            var timeoutTask = Task.Delay(timeout);
            var wrapper = Task.Run(async () =>
            {
                var biometricType = BiometricType.None;
                var hasReceivedCallback = false;

                InvokeInteractionRequest(sender, new GetAvailableBioMetricsEventArgs()
                {
                    Callback = type =>
                    {
                        biometricType = type;
                        hasReceivedCallback = true;
                    },
                    OnFailed = onFailed
                });

                // Checking timeoutTask lets the polling task end on its own after a timeout
                // instead of looping forever.
                while (!hasReceivedCallback && !timeoutTask.IsCompleted)
                {
                    await Task.Delay(75);
                }
                return biometricType;
            });

            var tasks = new Task[] { timeoutTask, wrapper };
            await Task.Run(() => Task.WhenAny(tasks));
            // Checked after the race, so once the timeout has completed None is returned even if
            // the wrapper also finished.
            if (timeoutTask.IsCompleted)
                return BiometricType.None;
            return await wrapper;
        }
        public void CancelBiometrics(object sender, Action<Exception> onFailed = null) => InvokeInteractionRequest(sender, new CancelBiometricsEventArgs() { OnFailed = onFailed });

        public void OpenMap(object sender, string title, double lat, double lon, string address, string postalCode, string city, string country, Action<Exception> onFailed = null) => InvokeInteractionRequest(sender, new MapInteractionRequestEventArgs() { Title = title, Lat = lat, Long = lon, PostalCode = postalCode, City = city, Address = address, Country = country, OnFailed = onFailed });
        public void Print(object sender, string title, string text, Action<Exception> onFailed = null) => InvokeInteractionRequest(sender, new PrintInteractionRequestEventArgs() { Title = title, Text = text, OnFailed = onFailed });
    }
}
