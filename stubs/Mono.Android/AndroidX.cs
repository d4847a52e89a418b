// Stand-in for the AndroidX libraries (Xamarin.AndroidX.*): activity results, AppCompat, Core, Fragment and ViewPager.
// Fragments follow their host's lifecycle; transactions run when committed; results come back when the device delivers them.
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Activity.Result;
using AndroidX.Activity.Result.Contract;

namespace AndroidX.Activity
{
    public class ComponentActivity : Android.App.Activity
    {
        private readonly Dictionary<int, (ActivityResultContract Contract, IActivityResultCallback Callback)> _launchers = new();

        /// <summary>
        /// Registering is allowed at any time here; AndroidX throws an IllegalStateException when
        /// an activity registers after it has started.
        /// </summary>
        public ActivityResultLauncher RegisterForActivityResult(ActivityResultContract contract, IActivityResultCallback callback)
        {
            var requestCode = 0x10000 + _launchers.Count;
            _launchers[requestCode] = (contract, callback);
            return new ActivityResultLauncher(this, requestCode, contract, callback);
        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            if (_launchers.TryGetValue(requestCode, out var launcher))
                launcher.Callback.OnActivityResult(launcher.Contract.ParseResult((int)resultCode, data));
            // The base class is called even after a launcher took the result; AndroidX passes a
            // result to the base class only when no launcher claims it.
            base.OnActivityResult(requestCode, resultCode, data);
        }
    }

    public static class EdgeToEdge
    {
        /// <summary>Lets the content draw behind the system bars.</summary>
        public static void Enable(ComponentActivity activity) => activity.Window.SetDecorFitsSystemWindows(false);
    }
}

namespace AndroidX.Activity.Result
{
    public interface IActivityResultCallback
    {
        void OnActivityResult(Java.Lang.Object result);
    }

    public class ActivityResult(int resultCode, Intent data) : Java.Lang.Object
    {
        public int ResultCode { get; } = resultCode;
        public Intent Data { get; } = data;
    }

    public class ActivityResultLauncher(ComponentActivity activity, int requestCode, ActivityResultContract contract, IActivityResultCallback callback) : Java.Lang.Object
    {
        /// <summary>Starts the contract's intent for a result, or answers at once when the contract can.</summary>
        public void Launch(Java.Lang.Object input)
        {
            if (contract.GetSynchronousResult(activity, input) is { } result)
                callback.OnActivityResult(result.Value);
            else
                activity.StartActivityForResult(contract.CreateIntent(activity, input), requestCode);
        }
    }
}

namespace AndroidX.Activity.Result.Contract
{
    public abstract class ActivityResultContract : Java.Lang.Object
    {
        public class SynchronousResult(Java.Lang.Object value) : Java.Lang.Object
        {
            public Java.Lang.Object Value { get; } = value;
        }

        public abstract Intent CreateIntent(Context context, Java.Lang.Object input);
        public abstract Java.Lang.Object ParseResult(int resultCode, Intent intent);
        public virtual SynchronousResult GetSynchronousResult(Context context, Java.Lang.Object input) => null;
    }

    public static class ActivityResultContracts
    {
        public class StartActivityForResult : ActivityResultContract
        {
            public override Intent CreateIntent(Context context, Java.Lang.Object input) => (Intent)input;
            public override Java.Lang.Object ParseResult(int resultCode, Intent intent) => new ActivityResult(resultCode, intent);
        }

        /// <summary>
        /// Availability rests on Android 13 alone here; AndroidX also reports the photo picker on
        /// Android 11 and 12 when the SDK extension provides it.
        /// </summary>
        public static class PickVisualMedia
        {
            /// <summary>The system photo picker comes with Android 13.</summary>
            public static bool IsPhotoPickerAvailable => Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu;
        }
    }
}

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : AndroidX.Activity.ComponentActivity
    {
        private FragmentManager _fragmentManager;

        public FragmentManager SupportFragmentManager => _fragmentManager ??= new FragmentManager(this, null);

        public override void OnBackPressed()
        {
            if (SupportFragmentManager.BackStackEntryCount > 0)
                SupportFragmentManager.PopBackStack();
            else
                base.OnBackPressed();
        }

        protected override void OnCreate(Bundle savedInstanceState) { base.OnCreate(savedInstanceState); SupportFragmentManager.MoveHost(Fragment.Created); }
        protected override void OnStart() { base.OnStart(); SupportFragmentManager.MoveHost(Fragment.Started); }
        protected override void OnResume() { base.OnResume(); SupportFragmentManager.MoveHost(Fragment.Resumed); }
        protected override void OnPause() { SupportFragmentManager.MoveHost(Fragment.Started); base.OnPause(); }
        protected override void OnStop() { SupportFragmentManager.MoveHost(Fragment.Created); base.OnStop(); }
        protected override void OnDestroy() { SupportFragmentManager.MoveHost(Fragment.Initial); base.OnDestroy(); }
    }

    public class Fragment : Java.Lang.Object
    {
        internal const int Initial = 0, Created = 1, Started = 2, Resumed = 3;
        internal int State;
        private FragmentManager _childFragmentManager;

        public Android.Views.View View { get; internal set; }
        public Bundle Arguments { get; set; }
        public string Tag { get; internal set; }
        public int ContainerId { get; internal set; }
        public int Id => ContainerId;
        public bool IsAdded { get; internal set; }
        public bool IsHidden { get; internal set; }
        public bool IsResumed => State == Resumed;
        public FragmentManager ParentFragmentManager { get; internal set; }
        public FragmentManager ChildFragmentManager => _childFragmentManager ??= new FragmentManager(Activity, this);
        public FragmentActivity Activity => ParentFragmentManager?.Activity;
        public Context Context => Activity;

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(Android.Views.View view, Bundle savedInstanceState) { }
        public virtual void OnViewStateRestored(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnHiddenChanged(bool hidden) { }

        /// <summary>A dialog makes its window before its view.</summary>
        internal virtual void CreateWindow() { }

        /// <summary>Where the fragment's view goes: its container, or its own window for a dialog.</summary>
        internal virtual void AttachView(ViewGroup container)
        {
            if (View != null)
                container?.AddView(View);
        }

        internal virtual void DetachView() => (View?.Parent as ViewGroup)?.RemoveView(View);

        /// <summary>Moves the fragment up or down its lifecycle, as its host moves.</summary>
        internal void MoveTo(int target, ViewGroup container)
        {
            while (State < target)
            {
                switch (++State)
                {
                    // Every callback gets null for its saved state, so nothing is restored;
                    // AndroidX hands a fragment its saved state when it is recreated.
                    case Created:
                        OnCreate(null);
                        CreateWindow();
                        View = OnCreateView(new LayoutInflater(Context), container, null);
                        AttachView(container);
                        if (View != null)
                            OnViewCreated(View, null);
                        OnViewStateRestored(null);
                        break;
                    case Started:
                        OnStart();
                        break;
                    case Resumed:
                        OnResume();
                        break;
                }
                _childFragmentManager?.MoveHost(State);
            }
            while (State > target)
            {
                _childFragmentManager?.MoveHost(State - 1);
                switch (State--)
                {
                    case Resumed:
                        OnPause();
                        break;
                    case Started:
                        OnStop();
                        break;
                    case Created:
                        OnDestroyView();
                        DetachView();
                        View = null;
                        OnDestroy();
                        break;
                }
            }
        }
    }

    /// <summary>The fragments of an activity or of a parent fragment: they follow the host's state and sit in its views.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        private readonly List<Fragment> _fragments = [];
        private readonly List<List<Action>> _backStack = [];
        private readonly Fragment _parent;
        private int _hostState;

        internal FragmentManager(FragmentActivity activity, Fragment parent) => (Activity, _parent) = (activity, parent);

        public FragmentActivity Activity { get; }
        public IList<Fragment> Fragments => _fragments.ToList();
        public int BackStackEntryCount => _backStack.Count;

        public Fragment FindFragmentByTag(string tag) => _fragments.LastOrDefault(f => f.Tag == tag);
        public Fragment FindFragmentById(int id) => _fragments.LastOrDefault(f => f.ContainerId == id);
        public FragmentTransaction BeginTransaction() => new(this);

        /// <summary>
        /// Undoes at once; in AndroidX only PopBackStackImmediate does so, while PopBackStack waits
        /// for the main thread's next pass.
        /// </summary>
        public void PopBackStack()
        {
            if (_backStack.Count == 0)
                return;
            var undo = _backStack[^1];
            _backStack.RemoveAt(_backStack.Count - 1);
            for (var i = undo.Count - 1; i >= 0; i--)
                undo[i]();
        }

        public bool PopBackStackImmediate()
        {
            var popped = _backStack.Count > 0;
            PopBackStack();
            return popped;
        }

        internal ViewGroup Container(int id)
        {
            if (id == 0)
                return null;
            var root = _parent != null ? _parent.View : Activity.Window.DecorView;
            return root?.FindViewById<ViewGroup>(id) ?? throw new Java.Lang.IllegalArgumentException($"No view found for id 0x{id:x} for fragment");
        }

        internal void Add(Fragment fragment, int containerId, string tag)
        {
            fragment.ContainerId = containerId;
            fragment.Tag = tag;
            fragment.ParentFragmentManager = this;
            fragment.IsAdded = true;
            _fragments.Add(fragment);
            fragment.MoveTo(_hostState, Container(containerId));
            if (fragment.IsHidden && fragment.View != null)
                fragment.View.Visibility = ViewStates.Gone;
        }

        internal void Remove(Fragment fragment)
        {
            if (!_fragments.Remove(fragment))
                return;
            fragment.MoveTo(Fragment.Initial, null);
            fragment.IsAdded = false;
        }

        internal void SetHidden(Fragment fragment, bool hidden)
        {
            if (fragment.IsHidden == hidden)
                return;
            fragment.IsHidden = hidden;
            if (fragment.View != null)
                fragment.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
            fragment.OnHiddenChanged(hidden);
        }

        internal void PushBackStack(List<Action> undo) => _backStack.Add(undo);

        internal void MoveHost(int state)
        {
            _hostState = state;
            foreach (var fragment in _fragments.ToArray())
                fragment.MoveTo(state, fragment.View == null && state > fragment.State ? Container(fragment.ContainerId) : null);
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager _manager;
        private readonly List<(Action Do, Action Undo)> _operations = [];
        private bool _addToBackStack;

        internal FragmentTransaction(FragmentManager manager) => _manager = manager;

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) =>
            Op(() => _manager.Add(fragment, containerViewId, tag), () => _manager.Remove(fragment));

        public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            Fragment[] replaced = [];
            return Op(() =>
            {
                replaced = _manager.Fragments.Where(f => f.ContainerId == containerViewId && f != fragment).ToArray();
                foreach (var old in replaced)
                    _manager.Remove(old);
                if (!fragment.IsAdded)
                    _manager.Add(fragment, containerViewId, tag);
            }, () =>
            {
                _manager.Remove(fragment);
                foreach (var old in replaced)
                    _manager.Add(old, old.ContainerId, old.Tag);
            });
        }

        public FragmentTransaction Remove(Fragment fragment) => fragment == null ? throw new Java.Lang.NullPointerException("Attempt to read from field 'mFragmentManager' on a null object reference") :
            Op(() => _manager.Remove(fragment), () => _manager.Add(fragment, fragment.ContainerId, fragment.Tag));

        public FragmentTransaction Hide(Fragment fragment) => Op(() => _manager.SetHidden(fragment, true), () => _manager.SetHidden(fragment, false));
        public FragmentTransaction Show(Fragment fragment) => Op(() => _manager.SetHidden(fragment, false), () => _manager.SetHidden(fragment, true));

        public FragmentTransaction AddToBackStack(string name)
        {
            _addToBackStack = true;
            return this;
        }

        /// <summary>Runs the operations in order; a transaction on the back stack is undone by the back key.</summary>
        public int Commit()
        {
            // Runs the operations at once and runs them again on a second call; AndroidX schedules
            // a commit for the main thread's next pass, and throws on a second commit or on a
            // plain commit after the state is saved.
            foreach (var (run, _) in _operations)
                run();
            if (_addToBackStack)
                _manager.PushBackStack(_operations.Select(o => o.Undo).ToList());
            return _addToBackStack ? _manager.BackStackEntryCount - 1 : -1;
        }

        public int CommitAllowingStateLoss() => Commit();
        /// <summary>
        /// A back stack entry is kept here; AndroidX's CommitNow throws an IllegalStateException
        /// for a transaction added to the back stack.
        /// </summary>
        public void CommitNow() => Commit();
        public void CommitNowAllowingStateLoss() => Commit();

        private FragmentTransaction Op(Action run, Action undo)
        {
            _operations.Add((run, undo));
            return this;
        }
    }

    public class DialogFragment : Fragment
    {
        private bool _cancelable = true;

        public Dialog Dialog { get; private set; }

        public bool Cancelable
        {
            get => _cancelable;
            set
            {
                _cancelable = value;
                if (Dialog != null)
                    Dialog.Cancelable = value;
            }
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new(Context);

        public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();

        public virtual void Dismiss() => DismissAllowingStateLoss();

        public void DismissAllowingStateLoss() => ParentFragmentManager?.BeginTransaction().Remove(this).CommitAllowingStateLoss();

        internal override void CreateWindow()
        {
            Dialog = OnCreateDialog(null);
            Dialog.Cancelable = Cancelable;
            Dialog.Cancel = Dismiss;
        }

        /// <summary>
        /// The dialog is shown as soon as its view is made and stays up until that view is
        /// destroyed; AndroidX shows it in OnStart and hides it in OnStop.
        /// </summary>
        internal override void AttachView(ViewGroup container)
        {
            if (View != null)
                Dialog.Window.SetContentView(View);
            Dialog.Show();
        }

        internal override void DetachView()
        {
            Dialog?.Dismiss();
            base.DetachView();
        }
    }

    public class FragmentContainerView(Context context) : Android.Widget.FrameLayout(context);
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity { }
}

namespace AndroidX.AppCompat.Widget
{
    public class SwitchCompat(Context context) : Android.Widget.CompoundButton(context)
    {
        public Android.Graphics.Drawables.Drawable ThumbDrawable { get; set; } = new() { Name = "thumb" };
        public Android.Graphics.Drawables.Drawable TrackDrawable { get; set; } = new() { Name = "track" };
    }
}

namespace AndroidX.AppCompat.Content.Res
{
    public static class AppCompatResources
    {
        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int resId) => (Android.Graphics.Drawables.Drawable)context.Resources.GetValue(resId);
    }
}

namespace AndroidX.Core.Graphics
{
    public class Insets : Java.Lang.Object
    {
        public static Insets None { get; } = Of(0, 0, 0, 0);
        public int Left { get; private init; }
        public int Top { get; private init; }
        public int Right { get; private init; }
        public int Bottom { get; private init; }

        public static Insets Of(int left, int top, int right, int bottom) => new() { Left = left, Top = top, Right = right, Bottom = bottom };
        public static Insets Max(Insets a, Insets b) => Of(Math.Max(a.Left, b.Left), Math.Max(a.Top, b.Top), Math.Max(a.Right, b.Right), Math.Max(a.Bottom, b.Bottom));
    }
}

namespace AndroidX.Core.Graphics.Drawable
{
    public static class DrawableCompat
    {
        public static global::Android.Graphics.Drawables.Drawable Wrap(global::Android.Graphics.Drawables.Drawable drawable) => drawable;
        public static void SetTintList(global::Android.Graphics.Drawables.Drawable drawable, Android.Content.Res.ColorStateList tint) => drawable.TintList = tint;
    }
}

namespace AndroidX.Core.View
{
    using AndroidX.Core.Graphics;

    public interface IOnApplyWindowInsetsListener
    {
        WindowInsetsCompat OnApplyWindowInsets(Android.Views.View v, WindowInsetsCompat insets);
    }

    /// <summary>The sizes of the system bars and the keyboard, by type.</summary>
    public class WindowInsetsCompat(IReadOnlyDictionary<int, Insets> insets) : Java.Lang.Object
    {
        public static class Type
        {
            public static int StatusBars() => 1;
            public static int NavigationBars() => 2;
            public static int Ime() => 8;
        }

        public static WindowInsetsCompat Consumed { get; } = new(new Dictionary<int, Insets>());

        public Insets GetInsets(int typeMask) => insets.Where(i => (i.Key & typeMask) != 0).Select(i => i.Value).Aggregate(Insets.None, Insets.Max);
    }

    public static class ViewCompat
    {
        public static void SetOnApplyWindowInsetsListener(Android.Views.View v, IOnApplyWindowInsetsListener listener) => v.InsetsListener = listener;
    }

    public class WindowInsetsControllerCompat : Java.Lang.Object
    {
        public bool AppearanceLightStatusBars { get; set; }
    }

    public static class WindowCompat
    {
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Window, WindowInsetsControllerCompat> Controllers = new();
        public static WindowInsetsControllerCompat GetInsetsController(Window window, Android.Views.View view) => Controllers.GetOrCreateValue(window);
    }
}

namespace AndroidX.Core.Content
{
    using Android.Content.PM;

    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) =>
            (Application.Device as StandInDevice)?.GrantedPermissions.Contains(permission) == true ? Permission.Granted : Permission.Denied;
    }

    /// <summary>
    /// The URI here is the authority plus the file's full path, with no check; AndroidX maps the
    /// file through the provider's configured paths and throws IllegalArgumentException for a file
    /// outside them.
    /// </summary>
    public class FileProvider : Java.Lang.Object
    {
        /// <summary>A content URI that the device's content resolver reads back as the file.</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            Android.Net.Uri.Parse("content://" + authority + new System.Uri(file.Path).AbsolutePath);
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) =>
            (Application.Device as StandInDevice)?.RequestPermissions(activity, permissions, requestCode);

        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) =>
            (Application.Device as StandInDevice)?.DeniedPermissions.Contains(permission) == true;
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        internal event Action Changed;
        public abstract int Count { get; }
        public virtual string GetPageTitle(int position) => null;
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => null;
        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    /// <summary>Shows the adapter's current page inside itself.</summary>
    public class ViewPager : ViewGroup
    {
        private PagerAdapter _adapter;
        private int _currentItem;

        public ViewPager(Context context) : base(context) { }
        public ViewPager(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(null) { }

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                    _adapter.Changed -= Populate;
                _adapter = value;
                if (_adapter != null)
                    _adapter.Changed += Populate;
                Populate();
            }
        }

        /// <summary>
        /// No clamping here: an index past the last page is kept and no page is instantiated for
        /// it; ViewPager clamps the index into the adapter's range.
        /// </summary>
        public int CurrentItem { get => _currentItem; set { _currentItem = value; Populate(); } }

        private float _downX;

        /// <summary>A swipe of more than 25dp turns to the next page against its direction, within the adapter's pages.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.ActionMasked == MotionEventActions.Down)
                _downX = e.RawX;
            else if (e.ActionMasked == MotionEventActions.Up && _adapter != null && Math.Abs(e.RawX - _downX) > 25 * Context.Resources.DisplayMetrics.Density)
                CurrentItem = Math.Clamp(CurrentItem + (e.RawX < _downX ? 1 : -1), 0, _adapter.Count - 1);
            return true;
        }

        /// <summary>
        /// Never intercepts, so a child that handles touches keeps the swipe; ViewPager takes over
        /// horizontal drags from its children.
        /// </summary>
        public virtual bool OnInterceptTouchEvent(MotionEvent e) => false;
        protected override void OnLayout(bool changed, int l, int t, int r, int b) => LayoutChildren();

        /// <summary>
        /// Only the current page is instantiated and no page is ever destroyed; ViewPager also
        /// keeps one page on each side by default and destroys the rest.
        /// </summary>
        private void Populate()
        {
            if (_adapter != null && _currentItem < _adapter.Count)
                _adapter.InstantiateItem(this, _currentItem);
        }
    }
}
