// Stand-in for the Android system itself: starts the app's process and activities and drives their lifecycle in Android's
// order, keeps the task's back stack, shows permission dialogs, keyboard and system bars, and records what the app asks of
// the system (intents for other apps, toasts, dialogs, reviews). It keeps the app's preferences, posted notifications and push
// token, lays out and draws the windows, and delivers push messages. Tests and the host program play the user through it.
using System.Reflection;
using System.Text;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.Core.Graphics;
using AndroidX.Core.View;
using Firebase.Messaging;

namespace Android.App
{
    public class StandInDevice : IDevice
    {
        private readonly object _gate = new();
        private readonly List<Activity> _task = [];
        private Activity _launched; // the first activity the last launch created
        private readonly Dictionary<Activity, int> _states = new();
        private const int Created = 1, Started = 2, Resumed = 3;
        private int _statusBars = 24, _navigationBars = 48, _keyboard;

        public Application Application { get; private set; }
        public PackageManager PackageManager { get; } = new();
        public Android.Views.InputMethods.InputMethodManager InputMethodManager { get; } = new();
        public Android.Print.PrintManager PrintManager { get; } = new();

        /// <summary>Intents started for other apps or the system (browser, dialer, chooser, camera...), in order.</summary>
        public List<Intent> SystemIntents { get; } = [];
        public List<string> Toasts { get; } = [];
        public List<Dialog> Dialogs { get; } = [];
        public List<Activity> Reviews { get; } = [];
        public bool HasPlayStore { get; set; } = true;
        public bool HasPlayServices { get; set; } = true;
        /// <summary>The app's Firebase registration token on this device.</summary>
        public string PushToken { get; private set; } = Guid.NewGuid().ToString("N");
        public NotificationManager NotificationManager { get; } = new();
        private readonly Dictionary<string, ISharedPreferences> _preferences = new();
        public HashSet<string> GrantedPermissions { get; } = [];
        public HashSet<string> DeniedPermissions { get; } = [];
        /// <summary>The system's permission dialog, while it is open.</summary>
        public (Activity Activity, string[] Permissions, int RequestCode)? PermissionRequest { get; private set; }
        /// <summary>Intents started for a result that the device has not answered yet.</summary>
        public List<Intent> PendingResults { get; } = [];

        /// <summary>Starts the app's process: creates its Application class and calls OnCreate, as Android does.</summary>
        public static StandInDevice Start<TApplication>() where TApplication : Application
        {
            var device = new StandInDevice();
            Application.Device = device;
            var type = typeof(TApplication);
            var app = (Application)(type.GetConstructor([typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership)]) is { } ctor
                ? ctor.Invoke([IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer])
                : Activator.CreateInstance(type));
            device.Application = app;
            Application.Context = app;
            Install(app);
            app.OnCreate();
            return device;
        }

        /// <summary>Installs the app's packaged drawables (Resources/drawable beside it) into its resources, by name.</summary>
        private static void Install(Application app)
        {
            var drawables = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "drawable");
            if (Directory.Exists(drawables))
                foreach (var name in Directory.EnumerateFiles(drawables).Select(System.IO.Path.GetFileNameWithoutExtension))
                    app.Resources.Add("drawable", name, new Android.Graphics.Drawables.Drawable { Name = name });
        }

        public Activity Current
        {
            get { lock (_gate) return _task.LastOrDefault(); }
        }

        public Activity[] Activities
        {
            get { lock (_gate) return _task.ToArray(); }
        }

        /// <summary>Taps the app's icon: starts the launcher activity (returned even when it has already moved on and finished).</summary>
        public T Launch<T>() where T : Activity
        {
            _launched = null;
            StartActivity(Application, new Intent(Application, typeof(T)) { Action = Intent.ActionMain }.AddCategory(Intent.CategoryLauncher).AddFlags(ActivityFlags.NewTask));
            return (T)_launched;
        }

        public void StartActivity(Context context, Intent intent)
        {
            lock (_gate)
            {
                if (intent.Component == null || !typeof(Activity).IsAssignableFrom(intent.Component))
                {
                    SystemIntents.Add(intent);
                    if (intent.ResultTo != null)
                        PendingResults.Add(intent);
                    return;
                }

                if (intent.Flags.HasFlag(ActivityFlags.NewTask | ActivityFlags.ClearTask))
                    foreach (var old in _task.ToArray().Reverse())
                        Destroy(old);
                else if (intent.Flags.HasFlag(ActivityFlags.ClearTop) && _task.FindIndex(a => a.GetType() == intent.Component) is var top and >= 0)
                    foreach (var old in _task.Skip(top).Reverse().ToArray())
                        Destroy(old);

                var previous = _task.LastOrDefault();
                var activity = Create(intent.Component, intent);
                if (previous != null)
                    Move(previous, Started);
                Move(activity, Resumed);
                if (activity.IsFinishing)
                {
                    Destroy(activity);
                    if (previous != null)
                        Move(previous, Resumed);
                }
                else if (previous != null && _task.Contains(previous))
                {
                    Move(previous, Created);
                    if (Attribute(previous)?.NoHistory == true)
                        Destroy(previous);
                }
            }
        }

        /// <summary>The back key: the open dialog on top handles it, else the current activity (by default it finishes).</summary>
        public void Back()
        {
            lock (_gate)
            {
                if (Dialogs.LastOrDefault() is { } dialog)
                    dialog.OnBackPressed();
                else
                    Current?.OnBackPressed();
            }
        }

        /// <summary>A configuration change (rotation): the current activity saves its state and is made anew.</summary>
        public Activity Rotate()
        {
            lock (_gate)
            {
                var old = Current;
                var state = new Bundle();
                old.PerformSaveInstanceState(state);
                old.IsChangingConfigurations = true;
                _task.Remove(old);
                Move(old, 0);
                var activity = Create(old.GetType(), old.Intent);
                Move(activity, Resumed, state);
                return activity;
            }
        }

        /// <summary>The user leaves the app (home key) or comes back to it.</summary>
        public void Background()
        {
            lock (_gate)
            {
                if (Current is { } activity)
                    Move(activity, Created);
                Application.OnTrimMemory(TrimMemory.UiHidden);
            }
        }

        public void Foreground()
        {
            lock (_gate)
                if (Current is { } activity)
                    Move(activity, Resumed);
        }

        /// <summary>An activity called Finish: it is paused, the one below comes back, then it is stopped and destroyed.</summary>
        internal void Finished(Activity activity)
        {
            lock (_gate)
            {
                if (!_task.Contains(activity) || _launching.Contains(activity))
                    return;
                var wasTop = _task[^1] == activity;
                _task.Remove(activity);
                if (wasTop)
                    Move(activity, Started);
                if (wasTop && _task.LastOrDefault() is { } below)
                    Move(below, Resumed);
                Move(activity, 0);
            }
        }

        private readonly HashSet<Activity> _launching = [];

        private Activity Create(Type type, Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Application = Application;
            activity.Intent = intent;
            _task.Add(activity);
            _launched ??= activity;
            return activity;
        }

        private void Destroy(Activity activity)
        {
            activity.IsFinishing = true;
            _task.Remove(activity);
            Move(activity, 0);
        }

        /// <summary>Moves an activity through Android's lifecycle steps to the target state (0 = destroyed).</summary>
        private void Move(Activity activity, int target, Bundle state = null)
        {
            var level = _states.GetValueOrDefault(activity);
            while (level < target && !activity.IsDestroyed && !(activity.IsFinishing && level > 0))
            {
                _states[activity] = ++level;
                if (level == Created)
                {
                    _launching.Add(activity);
                    activity.PerformCreate(state);
                    _launching.Remove(activity);
                }
                else if (level == Started)
                    activity.PerformStart();
                else
                {
                    if (state != null)
                        activity.PerformRestoreInstanceState(state);
                    activity.PerformResume();
                }
            }
            while (level > target && !activity.IsDestroyed)
            {
                _states[activity] = --level;
                if (level == Started)
                    activity.PerformPause();
                else if (level == Created)
                    activity.PerformStop();
                else
                {
                    _states.Remove(activity);
                    activity.PerformDestroy();
                }
            }
        }

        private static ActivityAttribute Attribute(Activity activity) =>
            (ActivityAttribute)System.Attribute.GetCustomAttribute(activity.GetType(), typeof(ActivityAttribute));

        internal void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            PermissionRequest = (activity, permissions, requestCode);

        /// <summary>The user answers the permission dialog: the named permissions are granted, the others denied.</summary>
        public void AnswerPermissions(params string[] granted)
        {
            var (activity, permissions, requestCode) = PermissionRequest ?? throw new InvalidOperationException("No permission dialog is open");
            PermissionRequest = null;
            var results = permissions.Select(p => granted.Contains(p) || GrantedPermissions.Contains(p) ? Permission.Granted : Permission.Denied).ToArray();
            foreach (var (permission, result) in permissions.Zip(results))
                (result == Permission.Granted ? GrantedPermissions : DeniedPermissions).Add(permission);
            activity.OnRequestPermissionsResult(requestCode, permissions, results);
        }

        /// <summary>The other app (camera, picker...) returns: its result goes to the activity that asked for it.</summary>
        public void DeliverResult(Result resultCode, Intent data = null)
        {
            var intent = PendingResults.LastOrDefault() ?? throw new InvalidOperationException("No activity waits for a result");
            PendingResults.Remove(intent);
            var (activity, requestCode) = intent.ResultTo.Value;
            activity.PerformActivityResult(requestCode, resultCode, data);
        }

        /// <summary>The system bars and the keyboard change size: the windows' insets listeners hear of it.</summary>
        public void SetInsets(int? statusBars = null, int? navigationBars = null, int? keyboard = null)
        {
            (_statusBars, _navigationBars, _keyboard) = (statusBars ?? _statusBars, navigationBars ?? _navigationBars, keyboard ?? _keyboard);
            var insets = new WindowInsetsCompat(new Dictionary<int, Insets>
            {
                [WindowInsetsCompat.Type.StatusBars()] = Insets.Of(0, _statusBars, 0, 0),
                [WindowInsetsCompat.Type.NavigationBars()] = Insets.Of(0, 0, 0, _navigationBars),
                [WindowInsetsCompat.Type.Ime()] = Insets.Of(0, 0, 0, _keyboard),
            });
            foreach (var root in Windows())
                if (root.Find(v => v.InsetsListener != null) is { } view)
                    ((IOnApplyWindowInsetsListener)view.InsetsListener).OnApplyWindowInsets(view, insets);
        }

        /// <summary>The user taps a text field: the keyboard comes up for it.</summary>
        public void ShowKeyboard(View view, int height = 800)
        {
            view.RequestFocus();
            InputMethodManager.ShowSoftInput(view, 0);
            SetInsets(keyboard: height);
        }

        public object GetSystemService(string name) => name switch
        {
            Context.InputMethodService => InputMethodManager,
            Context.PrintService => PrintManager,
            Context.NotificationService => NotificationManager,
            _ => null,
        };

        private View[] Windows()
        {
            lock (_gate)
                return (Current != null ? [Current.Window.DecorView] : Array.Empty<View>()).Concat(Dialogs.ToArray().Select(d => d.Window.DecorView)).ToArray();
        }

        /// <summary>Finds a shown view (on the current activity or an open dialog), e.g. by its text.</summary>
        public View Find(Func<View, bool> match) => Windows().Reverse().Select(w => w.Find(match)).FirstOrDefault(v => v != null);

        /// <summary>The user taps the visible view that shows the text (or the image of that name).</summary>
        public bool Tap(string text) =>
            Find(v => (v is Android.Widget.TextView t && t.Text == text || v is Android.Widget.ImageView i && i.Drawable?.ToString() == text) && v.Visibility == ViewStates.Visible)?.PerformClick() ?? false;

        /// <summary>A swipe over the view by the distance (a finger down, moved, lifted).</summary>
        public void Swipe(View view, float dx, float dy = 0)
        {
            var (x, y) = (view.Width / 2f, view.Height / 2f);
            // a touch that the view under the finger does not take goes to its parents, as on Android
            while (!view.DispatchTouchEvent(MotionEvent.Obtain(MotionEventActions.Down, x, y)) && view.Parent is View parent)
                view = parent;
            view.DispatchTouchEvent(MotionEvent.Obtain(MotionEventActions.Move, x + dx, y + dy));
            view.DispatchTouchEvent(MotionEvent.Obtain(MotionEventActions.Up, x + dx, y + dy));
        }

        /// <summary>A frame drawn on a screen-sized canvas: the current activity's window, then the open dialogs.</summary>
        public Android.Graphics.Canvas Draw()
        {
            var screen = Application.Resources.DisplayMetrics;
            var canvas = new Android.Graphics.Canvas(screen.WidthPixels, screen.HeightPixels);
            foreach (var window in Windows())
                window.Draw(canvas);
            return canvas;
        }

        internal ISharedPreferences Preferences(string name)
        {
            lock (_preferences)
                return _preferences.TryGetValue(name, out var preferences) ? preferences : _preferences[name] = new SharedPreferences();
        }

        /// <summary>The notifications in the shade.</summary>
        public IReadOnlyList<Notification> Notifications => NotificationManager.Posted;

        /// <summary>The user taps a notification in the shade: its intent is sent; an auto-cancel notification goes away.</summary>
        public void Tap(Notification notification)
        {
            if (notification.AutoCancel)
                NotificationManager.Cancel(notification.Id);
            notification.ContentIntent?.Send();
        }

        /// <summary>A push message comes in: the app's messaging service gets it.</summary>
        public void DeliverMessage(RemoteMessage message) => MessagingService().OnMessageReceived(message);

        /// <summary>Firebase gives the app a new token: the app's messaging service hears of it.</summary>
        public void NewPushToken(string token)
        {
            PushToken = token;
            MessagingService().OnNewToken(token);
        }

        /// <summary>Creates the app's service that filters Firebase's messaging event (its manifest entry, from the app or its libraries).</summary>
        private FirebaseMessagingService MessagingService()
        {
            const string action = "com.google.firebase.MESSAGING_EVENT";
            var app = Application.GetType().Assembly;
            var type = app.GetReferencedAssemblies().Select(Assembly.Load).Prepend(app)
                .Where(a => a == app || a.GetReferencedAssemblies().Any(r => r.Name == typeof(Service).Assembly.GetName().Name))
                .SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => !t.IsAbstract && t.IsDefined(typeof(ServiceAttribute), false) && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)))
                ?? throw new InvalidOperationException("The app has no service for " + action);
            return (FirebaseMessagingService)Activator.CreateInstance(type);
        }

        /// <summary>What the screen shows: the current activity's view tree, then the open dialogs, one view a line.</summary>
        public string Screen()
        {
            var screen = new StringBuilder();
            void Describe(View view, int depth)
            {
                screen.Append(' ', depth * 2).AppendLine(view.Describe());
                if (view is ViewGroup group && view.Visibility != ViewStates.Gone)
                    foreach (var child in group.Children.ToArray())
                        Describe(child, depth + 1);
            }
            lock (_gate)
            {
                screen.AppendLine(Current?.GetType().Name ?? "(no activity)");
                if (Current != null)
                    Describe(Current.Window.DecorView, 1);
                foreach (var dialog in Dialogs.ToArray())
                {
                    screen.AppendLine("Dialog");
                    Describe(dialog.Window.DecorView, 1);
                }
            }
            return screen.ToString();
        }
    }
}
