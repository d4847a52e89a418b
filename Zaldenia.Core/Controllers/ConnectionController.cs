/*
 * Turns platform connectivity changes into app events that carry a translated title. Init
 * subscribes to the MAUI Connectivity event and sets the translations. Each later change is
 * reduced to a connected flag and raised through OnConnectionChanged, while IsConnected answers
 * the same question on demand.
 */
using System;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.Common;
using Zaldenia.Core.Services.Contracts;

namespace Zaldenia.Core.Controllers
{
    public class ConnectionController : ITranslatable
    {
        public static readonly ConnectionController Instance = new ConnectionController();

        /// <summary>
        /// Connection changed.
        /// </summary>
        public event EventHandler<AppConnectivityChangedEventArgs> OnConnectionChanged;

        /// <summary>
        /// Translations
        /// </summary>
        [Translate("Common_NoInternet")]
        public string T_NoInternet { get; private set; }
        /// <summary>
        /// Both titles are read by the change handler, one for each connection state.
        /// </summary>
        [Translate("Common_InternetAvailable")]
        public string T_InternetAvailable { get; private set; }

        ConnectionController() {
        }

        public void Init()
        {
            Microsoft.Maui.Networking.Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            this.SetTranslations();
        }

        void Connectivity_ConnectivityChanged(object sender, Microsoft.Maui.Networking.ConnectivityChangedEventArgs e)
        {
            // Internet and ConstrainedInternet count as connected; Local, None and Unknown do not.
            var isConnected = e.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.Internet || e.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.ConstrainedInternet;
            // The title is chosen to match the state, and Description is always left empty.
            AppConnectivityChangedEventArgs connectivity = new AppConnectivityChangedEventArgs
            {
                Title = isConnected ? T_InternetAvailable : T_NoInternet,
                Description = "",
                IsConnected = isConnected
            };

            Debug.WriteLine($"[Connection changed] => Connected = {connectivity.IsConnected}");
            this.OnConnectionChanged?.Invoke(this, connectivity);
        }

        public System.Threading.Tasks.Task<bool> IsConnected()
        {
            // When the device platform is Unknown, Connectivity is not queried and the result is
            // always true.
            if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Unknown) return System.Threading.Tasks.Task.FromResult(true);
            return System.Threading.Tasks.Task.FromResult(Microsoft.Maui.Networking.Connectivity.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.Internet || Microsoft.Maui.Networking.Connectivity.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.ConstrainedInternet);
        }
    }

    /// <summary>
    /// Payload of OnConnectionChanged, filled only by the handler above.
    /// </summary>
    public class AppConnectivityChangedEventArgs :EventArgs
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public bool IsConnected { get; set; }
    }
}
