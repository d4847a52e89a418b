// Stand-in for Google Material (Xamarin.Google.Android.Material), Play in-app review (Xamarin.Google.Android.Play.Review),
// Play services tasks (Xamarin.GooglePlayServices.Tasks), Android.Media, Android.Print, Android.Webkit and the Serilog
// Android log sink (Serilog.Sinks.Xamarin): plain objects that hold what they are given; the device records what is shown.
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.Tabs
{
    public class TabLayout(Context context) : LinearLayout(context)
    {
        /// <summary>Makes one tab per page of the pager, titled by its adapter.</summary>
        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager)
        {
            RemoveAllViews();
            // Tabs are built once, as plain text views, and the selection does not follow page
            // changes or adapter updates, unlike Material's TabLayout, which also accepts a null
            // pager to clear its tabs.
            for (var i = 0; i < (viewPager.Adapter?.Count ?? 0); i++)
            {
                var position = i;
                var tab = new TextView(Context) { Text = viewPager.Adapter.GetPageTitle(i) };
                tab.Click += (s, e) => viewPager.CurrentItem = position;
                AddView(tab);
            }
        }
    }
}

namespace Google.Android.Material.Navigation
{
    public class NavigationBarView(Context context) : FrameLayout(context)
    {
        public class ItemSelectedEventArgs(IMenuItem item) : EventArgs
        {
            public IMenuItem Item { get; } = item;
            public bool Handled { get; set; } = true;
        }

        private int _selectedItemId;

        public IMenu Menu { get; } = new MenuStandIn();
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        /// <summary>Selecting an item (a tap on it) tells the listeners.</summary>
        public int SelectedItemId
        {
            get => _selectedItemId;
            set
            {
                var item = Menu.FindItem(value);
                if (item == null)
                    return;
                var args = new ItemSelectedEventArgs(item);
                ItemSelected?.Invoke(this, args);
                if (args.Handled)
                    _selectedItemId = value;
            }
        }

        public override string Describe() => base.Describe() + " [" + string.Join(", ", ((MenuStandIn)Menu).Items.Select(i => (i.ItemId == _selectedItemId ? "*" : "") + i.Title)) + "]";

        private class MenuStandIn : IMenu
        {
            public List<MenuItem> Items { get; } = [];
            /// <summary>
            /// The order is ignored and items stay in the order they were added, with no limit;
            /// Material sorts menu items by order, and its bottom navigation throws past five
            /// items.
            /// </summary>
            public IMenuItem Add(int groupId, int itemId, int order, string title)
            {
                var item = new MenuItem(itemId, title);
                Items.Add(item);
                return item;
            }
            public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
            public int Size() => Items.Count;
        }

        private record MenuItem(int ItemId, string Title) : IMenuItem;
    }
}

namespace Android.Views
{
    public interface IMenuItem
    {
        int ItemId { get; }
        string Title { get; }
    }

    public interface IMenu
    {
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem FindItem(int id);
        int Size();
    }
}

namespace Google.Android.Material.BottomNavigation
{
    public class BottomNavigationView(Context context) : Google.Android.Material.Navigation.NavigationBarView(context);
}

namespace Google.Android.Material.Snackbar
{
    /// <summary>A message bar at the bottom of a screen: shown in the given view's root until dismissed.</summary>
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        public class SnackbarLayout(Context context) : LinearLayout(context);

        private ViewGroup _root;

        public SnackbarLayout View { get; private set; }
        public TextView TextView { get; private set; }
        public int Duration { get; private set; }
        public bool IsShown => View.Parent != null;

        public static Snackbar Make(global::Android.Views.View view, string text, int duration)
        {
            // With no root group the snackbar never shows, unlike Material, which throws when it
            // finds no suitable parent.
            var snackbar = new Snackbar { _root = view.RootView as ViewGroup, Duration = duration, View = new SnackbarLayout(view.Context) };
            snackbar.TextView = new TextView(view.Context) { Text = text };
            snackbar.View.AddView(snackbar.TextView);
            return snackbar;
        }

        public Snackbar SetAction(string text, Action<global::Android.Views.View> clickHandler)
        {
            var action = new Button(View.Context) { Text = text };
            action.Click += (s, e) =>
            {
                clickHandler(action);
                Dismiss();
            };
            View.AddView(action);
            return this;
        }

        /// <summary>
        /// Duration never starts a timer here, unlike Material, which dismisses short and long
        /// snackbars on its own.
        /// </summary>
        public void Show()
        {
            if (!IsShown)
                _root?.AddView(View);
        }

        public void Dismiss() => (View.Parent as ViewGroup)?.RemoveView(View);
    }
}

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }

    /// <summary>A finished piece of work of Play services: listeners hear of it at once.</summary>
    public class Task : Java.Lang.Object
    {
        public Task(Java.Lang.Object result, Exception exception = null) => (Result, Exception) = (result, exception);

        public bool IsSuccessful => Exception == null;
        public Java.Lang.Object Result { get; }
        public Exception Exception { get; }

        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            // The listener runs before this returns, unlike Play services, which posts it to the
            // main thread even for a finished task.
            listener.OnComplete(this);
            return this;
        }
    }
}

namespace Xamarin.Google.Android.Play.Core.Review
{
    using global::Android.Gms.Tasks;

    public class ReviewInfo : Java.Lang.Object;

    public interface IReviewManager
    {
        Task RequestReviewFlow();
        Task LaunchReviewFlow(Activity activity, ReviewInfo reviewInfo);
    }

    public static class ReviewManagerFactory
    {
        public static IReviewManager Create(Context context) => new PlayReviewManager();

        /// <summary>The review flow needs the Play Store; the stand-in device shows the review over the activity.</summary>
        private class PlayReviewManager : IReviewManager
        {
            private static StandInDevice Device => Application.Device as StandInDevice;

            public Task RequestReviewFlow() =>
                Device?.HasPlayStore == true ? new Task(new ReviewInfo()) : new Task(null, new Java.Lang.RuntimeException("Play Store not found"));

            public Task LaunchReviewFlow(Activity activity, ReviewInfo reviewInfo)
            {
                ArgumentNullException.ThrowIfNull(activity);
                Device?.Reviews.Add(activity);
                return new Task(null);
            }
        }
    }
}

namespace Android.Media
{
    /// <summary>Reads the EXIF date and GPS position of a JPEG file.</summary>
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagDatetime = "DateTime";
        private readonly Dictionary<int, object> _tags = new();
        private const int GpsIfd = 0x8825, DateTime = 0x0132, LatitudeRef = 1, Latitude = 2, LongitudeRef = 3, Longitude = 4;

        public ExifInterface(string filename)
        {
            var data = File.ReadAllBytes(filename ?? throw new ArgumentNullException(nameof(filename)));
            for (var i = 2; i + 10 < data.Length && data[i] == 0xFF; i += 2 + (data[i + 2] << 8 | data[i + 3]))
            {
                if (data[i + 1] == 0xE1 && System.Text.Encoding.ASCII.GetString(data, i + 4, 4) == "Exif")
                {
                    ReadTiff(new ArraySegment<byte>(data, i + 10, data.Length - i - 10).ToArray());
                    break;
                }
            }
        }

        /// <summary>
        /// Every tag but the date gives null here, unlike Android, which returns any tag the file
        /// holds.
        /// </summary>
        public string GetAttribute(string tag) => tag == TagDatetime ? _tags.GetValueOrDefault(DateTime) as string : null;

        public bool GetLatLong(float[] output)
        {
            if (_tags.GetValueOrDefault(Latitude) is not double[] lat || _tags.GetValueOrDefault(Longitude) is not double[] lon)
                return false;
            static float Degrees(double[] v, object reference, string negative) => (float)((v[0] + v[1] / 60 + v[2] / 3600) * (reference as string == negative ? -1 : 1));
            output[0] = Degrees(lat, _tags.GetValueOrDefault(LatitudeRef), "S");
            output[1] = Degrees(lon, _tags.GetValueOrDefault(LongitudeRef), "W");
            return true;
        }

        private void ReadTiff(byte[] tiff)
        {
            var little = tiff[0] == 'I';
            int U16(int o) => little ? tiff[o] | tiff[o + 1] << 8 : tiff[o] << 8 | tiff[o + 1];
            int U32(int o) => little ? U16(o) | U16(o + 2) << 16 : U16(o) << 16 | U16(o + 2);
            void ReadIfd(int offset, bool gps)
            {
                for (var n = 0; n < U16(offset); n++)
                {
                    var entry = offset + 2 + n * 12;
                    int tag = U16(entry), type = U16(entry + 2), count = U32(entry + 4);
                    var value = count * (type == 5 ? 8 : 1) > 4 ? U32(entry + 8) : entry + 8;
                    if (!gps && tag == GpsIfd)
                        ReadIfd(U32(entry + 8), true);
                    else if (type == 2 && (gps || tag == DateTime))
                        _tags[tag] = System.Text.Encoding.ASCII.GetString(tiff, value, count).TrimEnd('\0');
                    else if (type == 5 && gps)
                        _tags[tag] = Enumerable.Range(0, count).Select(k => (double)(uint)U32(value + k * 8) / (uint)U32(value + k * 8 + 4)).ToArray();
                }
            }
            ReadIfd(U32(4), false);
        }
    }
}

namespace Android.Print
{
    public class PrintDocumentAdapter(string jobName) : Java.Lang.Object
    {
        public string JobName { get; } = jobName;
    }

    public class PrintAttributes : Java.Lang.Object
    {
        public class Builder
        {
            public PrintAttributes Build() => new();
        }
    }

    /// <summary>The device's print service: it keeps the jobs it is given.</summary>
    public class PrintManager : Java.Lang.Object
    {
        public List<PrintDocumentAdapter> Jobs { get; } = [];

        /// <summary>
        /// The attributes are ignored and no print dialog or print job follows, unlike Android,
        /// which returns a PrintJob and shows the print UI.
        /// </summary>
        public void Print(string printJobName, PrintDocumentAdapter documentAdapter, PrintAttributes attributes) => Jobs.Add(documentAdapter);
    }
}

namespace Android.Webkit
{
    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    /// <summary>Holds the page it is given; loading finishes at once.</summary>
    public class WebView(Context context) : Android.Views.View(context)
    {
        private WebViewClient _client;

        public string Html { get; private set; }

        public void SetWebViewClient(WebViewClient client) => _client = client;

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            // The page counts as finished before this returns, unlike a real WebView, which loads
            // it asynchronously and reports later.
            Html = data;
            _client?.OnPageFinished(this, baseUrl);
        }

        public Android.Print.PrintDocumentAdapter CreatePrintDocumentAdapter(string documentName) => new(documentName);

        /// <summary>The page as its reader sees it: the text of its body.</summary>
        public override string Describe() => base.Describe() + (Html != null ? " \"" + System.Text.RegularExpressions.Regex.Replace(
            System.Text.RegularExpressions.Regex.Replace(Html, "<(head|style|script)[^>]*>.*?</\\1>|<[^>]+>", " ", System.Text.RegularExpressions.RegexOptions.Singleline), "\\s+", " ").Trim() + "\"" : "");
    }
}

namespace Serilog
{
    using Serilog.Configuration;
    using Serilog.Events;

    public static class LoggerConfigurationXamarinExtensions
    {
        /// <summary>Writes log events to the device log (Android.Util.Log).</summary>
        public static LoggerConfiguration AndroidLog(this LoggerSinkConfiguration sinkConfiguration, LogEventLevel restrictedToMinimumLevel = LogEventLevel.Verbose) =>
            sinkConfiguration.Sink(new AndroidLogSink(), restrictedToMinimumLevel);

        private class AndroidLogSink : Serilog.Core.ILogEventSink
        {
            public void Emit(LogEvent logEvent) =>
                Android.Util.Log.WriteLine(logEvent.Level.ToString(), "Serilog", logEvent.RenderMessage() + (logEvent.Exception != null ? Environment.NewLine + logEvent.Exception : ""));
        }
    }
}
