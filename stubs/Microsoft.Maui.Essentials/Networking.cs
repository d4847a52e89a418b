// Stand-in for Microsoft.Maui.Networking (Essentials): the device's network state, switched by whoever plays the device.
namespace Microsoft.Maui.Networking
{
    public enum NetworkAccess { Unknown = 0, None = 1, Local = 2, ConstrainedInternet = 3, Internet = 4 }

    public class ConnectivityChangedEventArgs(NetworkAccess access) : EventArgs
    {
        public NetworkAccess NetworkAccess { get; } = access;
    }

    public interface IConnectivity
    {
        NetworkAccess NetworkAccess { get; }
        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }

    public static class Connectivity
    {
        private sealed class DeviceConnectivity : IConnectivity
        {
            public NetworkAccess NetworkAccess => Connectivity.NetworkAccess;
            public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
            {
                add => Connectivity.ConnectivityChanged += value;
                remove => Connectivity.ConnectivityChanged -= value;
            }
        }

        private static NetworkAccess _networkAccess = NetworkAccess.Internet;

        public static IConnectivity Current { get; } = new DeviceConnectivity();

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>The network state; setting it plays the device losing or finding its network.</summary>
        public static NetworkAccess NetworkAccess
        {
            get => _networkAccess;
            set
            {
                // Fires only when the access level changes; the Essentials event also fires when
                // the connection profiles change, which this stub lacks.
                if (_networkAccess == value)
                    return;
                _networkAccess = value;
                ConnectivityChanged?.Invoke(Current, new ConnectivityChangedEventArgs(value));
            }
        }
    }
}
