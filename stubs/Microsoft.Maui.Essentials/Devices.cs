// Stand-in for Microsoft.Maui.Devices (Essentials): the stand-in device is an Android phone.
namespace Microsoft.Maui.Devices
{
    public readonly record struct DevicePlatform(string Name)
    {
        public static DevicePlatform Android { get; } = new("Android");
        public static DevicePlatform iOS { get; } = new("iOS");
        public static DevicePlatform Unknown { get; } = new("Unknown");

        public override string ToString() => Name;
    }

    public interface IDeviceInfo
    {
        DevicePlatform Platform { get; }
        Version Version { get; }
        string Model { get; }
    }

    public class StandInDeviceInfo : IDeviceInfo
    {
        public DevicePlatform Platform { get; init; } = DevicePlatform.Android;
        /// <summary>
        /// These values are fixed, whereas MAUI reads them from the device.
        /// </summary>
        public Version Version { get; init; } = new(14, 0);
        public string Model { get; init; } = "Stand-in device";
    }

    public static class DeviceInfo
    {
        /// <summary>The device the app runs on; a test may put another device in its place.</summary>
        public static IDeviceInfo Current { get; set; } = new StandInDeviceInfo();
        public static DevicePlatform Platform => Current.Platform;
        public static Version Version => Current.Version;
    }
}
