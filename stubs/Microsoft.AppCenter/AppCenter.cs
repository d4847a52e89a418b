// Stand-in for the Microsoft.AppCenter, Microsoft.AppCenter.Analytics and Microsoft.AppCenter.Crashes SDKs:
// they record (and log) what the app hands them and send nothing.
namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string AppSecret { get; private set; }
        public static Type[] Services { get; private set; } = [];

        public static void Start(string appSecret, params Type[] services)
        {
            (AppSecret, Services) = (appSecret, services);
            Console.WriteLine($"[AppCenter] started {appSecret}: {string.Join(", ", services.Select(s => s.Name))}");
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static List<(string Name, IDictionary<string, string> Properties)> Events { get; } = [];

        /// <summary>
        /// Kept even before AppCenter.Start and with no limits; the SDK ignores events sent before
        /// it starts and truncates long names and property lists.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (Events)
                Events.Add((name, properties));
            Console.WriteLine($"[AppCenter] event {name}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorAttachmentLog
    {
        public string FileName { get; private init; }
        public string ContentType { get; private init; }
        public byte[] Data { get; private init; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) =>
            new() { FileName = fileName, ContentType = "text/plain", Data = System.Text.Encoding.UTF8.GetBytes(text) };
    }

    public class Crashes
    {
        public static List<(Exception Exception, IDictionary<string, string> Properties, ErrorAttachmentLog[] Attachments)> Errors { get; } = [];

        /// <summary>
        /// Kept even before AppCenter.Start, unlike the SDK.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            lock (Errors)
                Errors.Add((exception, properties, attachments));
            Console.WriteLine($"[AppCenter] error {exception.GetType().Name}: {exception.Message}");
        }
    }
}
