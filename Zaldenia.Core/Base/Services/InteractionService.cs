/*
 * Turns each platform request (calendar, call, map, PDF, mail, share, biometrics, and so on) into
 * a specific event-args object and raises it through the single OnInteractionRequest event. A
 * subscriber is expected to do the platform work. If there is none, the request is dropped without
 * error. Call and RateThisApp can first ask the user to confirm through the dialog service. The
 * two biometric methods give callbacks inside their event args and poll for a reply until a
 * timeout.
 */
using System;
using System.Threading.Tasks;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Commands;
using Zaldenia.Core.Common;
using Zaldenia.Core.Contracts;
using Zaldenia.Core.Services;
using Zaldenia.Core.Services.Events;
using Zaldenia.Core.ViewModels.Contracts;

namespace Zaldenia.Core.Base.Services
{
    public class InteractionService : BaseService, IInteractionsService
    {
        public event InteractionRequestEventHandler OnInteractionRequest;

        /// <summary>
        /// Every public method goes through this method, so one subscription receives every kind of
        /// request. The args subtype tells the subscriber which action to take.
        /// </summary>
        void InvokeInteractionRequest(object Sender, InteractionRequestEventArgs Args)
        {
            OnInteractionRequest?.Invoke(Sender, Args);
        }

        public void AddToCalendar(object sender, ICalendarRequest cRequest, ModificationType modificationType)
        {
            InvokeInteractionRequest(sender, new CalendarInteractionRequestEventArgs
            {
                CalendarRequest = cRequest,
                ModificationType = modificationType
            });
        }

        /// <summary>
        /// Reports the outcome as a bool: true only if the subscriber calls Callback(true) before
        /// the timeout, and false for Callback(false), Cancel, or a timeout. On a timeout, a
        /// CancelBiometrics request is also raised so the platform can close its prompt.
        /// </summary>
        public async Task<bool> AuthenticateWithBiometric(object sender, BiometricType type, int timeout = 60000, string info = null)
        {
            bool hasReceivedCallback = false;
            bool result = false;
            InvokeInteractionRequest(sender, new AuthenticateWithBiometricsEventArgs
            {
                Timeout = timeout,
                BiometricType = type,
                Info = info,
                Callback = new Action<bool>((success) =>
                {
                    hasReceivedCallback = true;
                    result = success;
                }),
                Cancel = new Action(() =>
                {
                    hasReceivedCallback = true;
                    result = false;
                })
            });

            Task timeoutTask = Task.Delay(timeout);
            // Polls every 75 ms rather than awaiting a completion source. If the handler calls
            // back synchronously while the event is being raised, the loop is skipped.
            while (!hasReceivedCallback)
            {
                if (timeoutTask.IsCompleted)
                {
                    CancelBiometrics(sender);
                    break;
                }
                await Task.Delay(75);
            }
            // The timeout is checked again here. A reply that arrives after the timeout, but
            // before the next 75 ms poll, still yields false. For example, with a timeout of 60000
            // and a callback at 59990 ms, the loop wakes at about 60025 ms and returns false. A
            // timeout of 0 gives an already finished delay, so the result is always false.
            return timeoutTask.IsCompleted ? false : result;
        }

        /// <summary>
        /// Without a dialog, the call request is raised at once. With a dialog, it is raised only
        /// from the OK command. Cancel does nothing.
        /// </summary>
        public void Call(object sender, string Name, string Number, bool showDialog = true)
        {
            if (showDialog)
                DiResolver.DialogService.RaiseDialog(Constants.DialogCallTitle,
                string.Format(Constants.DialogCallBody, !string.IsNullOrEmpty(Name) ? Name : Number),
                new ZaldeniaCommand(new Action<object>((p) =>
                {
                    InvokeInteractionRequest(sender, new CallInteractionRequestEventArgs
                    {
                        Name = Name,
                        Number = Number,
                    });
                }))
                {
                    Text = Constants.DialogCallOk
                },
                new DialogCancelCommand(new Action<object>((p) => { }))
                {
                    Text = Constants.DialogCallCancel
                });
            else
                InvokeInteractionRequest(sender, new CallInteractionRequestEventArgs
                {
                    Name = Name,
                    Number = Number,
                });
        }

        public void CancelBiometrics(object sender)
        {
            InvokeInteractionRequest(sender, new CancelBiometricsEventArgs());
        }

        /// <summary>
        /// Asks the platform which biometric type is available and waits at most timeout
        /// milliseconds (default 6000). On a timeout it returns None, and unlike the authenticate
        /// method it raises no cancel request.
        /// </summary>
        public async Task<BiometricType> GetAvailableBiometrics(object sender, int timeout = 6000)
        {
            var timeoutTask = Task.Delay(timeout);
            // The request runs on a thread-pool thread, so subscribers get this event off the
            // caller's thread. The inner loop also watches timeoutTask, so the wrapper ends at
            // most about one poll interval after the timeout.
            var wrapper = Task.Run(async () =>
            {
                BiometricType biometricType = BiometricType.None;
                bool hasReceivedCallback = false;
                InvokeInteractionRequest(sender, new GetAvailableBioMetricsEventArgs
                {
                    Callback = new Action<BiometricType>((type) =>
                    {
                        biometricType = type;
                        hasReceivedCallback = true;
                    })
                });

                while (!hasReceivedCallback && !timeoutTask.IsCompleted)
                {
                    await Task.Delay(75);
                }
                return biometricType;
            });

            var tasks = new Task[]
            {
                timeoutTask,
                wrapper
            };

            // Task.Run unwraps the task returned by WhenAny, so this waits until either the
            // timeout or the wrapper has finished.
            await Task.Run(() => Task.WhenAny(tasks));

            // If the timeout has finished, None is returned even when a type was also reported in
            // time.
            return timeoutTask.IsCompleted ? BiometricType.None : await wrapper;
        }

        public void OpenActionSheet(object sender, IActionSheetViewModel viewModel)
        {
            InvokeInteractionRequest(sender,
               new ActionSheetEventArgs
               {
                   ViewModel = viewModel
               });
        }

        public void OpenMap(object sender, string title, double lat, double lon, string address, string postalCode, string city, string country)
        {
            InvokeInteractionRequest(sender, new MapInteractionRequestEventArgs
            {
                Title = title,
                Lat = lat,
                Long = lon,
                PostalCode = postalCode,
                City = city,
                Address = address,
                Country = country
            });
        }

        /// <summary>
        /// Both PdfBytes and PdfUrl are optional and passed on as given. Nothing here checks that
        /// at least one is set.
        /// </summary>
        public void OpenPdf(object sender, string title, byte[] pdfBytes = null, string pdfUrl = null, string fileName = null)
        {
            InvokeInteractionRequest(sender, new PdfInteractionRequestEventArgs
            {
                PdfBytes = pdfBytes,
                PdfUrl = pdfUrl,
                Title = title,
                FileName = fileName
            });
        }

        public void OpenUrl(object sender, string url, bool useExternalBrowser)
        {
            InvokeInteractionRequest(sender, new UrlInteractionRequestEventArgs
            {
                Url = url,
                UseExternalBrowser = useExternalBrowser
            });
        }

        public void PickMedia(object sender, string title, string body, string[] mimeTypes, MediaPickType AllowedTypes,
            Action<MediaInteractionPickedEventArgs> onSuccess, bool showCancelButton = true, bool useFrontCamera = false)
        {
            InvokeInteractionRequest(sender, new MediaInteractionRequestEventArgs
            {
                Title = title,
                Body = body,
                MimeTypes = mimeTypes,
                AllowedTypes = AllowedTypes,
                OnSuccess = onSuccess,
                ShowCancelButton = showCancelButton,
                UseFrontCamera = useFrontCamera
            });
        }

        public void PlayVideo(object sender, string title, string fileName, byte[] bytes)
        {
            InvokeInteractionRequest(sender, new VideoInteractionRequestEventArgs
            {
                Title = title,
                FileName = fileName,
                Bytes = bytes
            });
        }

        public void Print(object sender, string title, string text)
        {
            InvokeInteractionRequest(sender, new PrintInteractionRequestEventArgs
            {
                Title = title,
                Text = text
            });
        }

        /// <summary>
        /// The same action either runs directly with a null parameter or runs from the dialog's OK
        /// command. The cancel command is built with a null action.
        /// </summary>
        public void RateThisApp(object sender, bool showDialog = true)
        {
            var action = new Action<object>((p) =>
            {
                InvokeInteractionRequest(sender, new RateInteractionRequest());
            });

            if (showDialog)
                DiResolver.DialogService.RaiseDialog(Constants.DialogRateTitle, Constants.DialogRateBody, new ZaldeniaCommand(action)
                {
                    Text = Constants.DialogRateOk
                },
                new DialogCancelCommand(null)
                {
                    Text = Constants.DialogRateCancel
                });
            else
                action(null);
        }

        /// <summary>
        /// Unlike the other methods, the caller builds the args, and they are forwarded unchanged.
        /// Any callback they carry belongs to the caller.
        /// </summary>
        public void RequestPermission(object sender, RequestPermissionEventArgs args)
        {
            InvokeInteractionRequest(sender, args);
        }

        public void SendMail(object sender, string subject,
            string body, string to, string cc = null, string bcc = null)
        {
            InvokeInteractionRequest(sender, new MailInteractionRequestEventArgs
            {
                Subject = subject,
                Body = body,
                To = to,
                CC = cc,
                BCC = bcc
            });
        }

        public void Share(object sender, string Text, string Url, byte[] image = null)
        {
            InvokeInteractionRequest(sender, new ShareInteractionRequestEventArgs
            {
                Text = Text,
                Url = Url,
                Image = image
            });
        }

        /// <summary>
        /// The command and customType are handed to the subscriber as given. customType lets
        /// callers pass a snackbar style that this class does not interpret.
        /// </summary>
        public void Snackbar(object sender, string message, ZaldeniaCommand command, SnackbarDuration duration, object customType = null)
        {
            InvokeInteractionRequest(sender, new SnackbarInteractionRequestEventArgs
            {
                Message = message,
                Command = command,
                CustomType = customType,
                Duration = duration,
            });
        }
    }
}
