/*
 * Base activity that turns cross-platform interaction requests into Android permission prompts,
 * media pickers and camera captures, and reports the results back through the request's callback
 * or the media helper. It also sets up edge-to-edge window insets and keyboard detection. Requests
 * arrive through RequestInteraction: permission requests are turned into a list of manifest
 * permissions for the PermissionManager, and its change event is mapped back to PermissionType
 * flags. Media requests are remembered so the three result launchers registered in OnCreate can
 * pass them to MediaFileUtils. Closing the view model on OnDestroy depends on the class's Activity
 * attribute and MustCloseViewModels.
 */
using Android;
using Android.App;
using Android.Content.PM;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Core.Graphics;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using Zaldenia.Android.Base.Mvx.Common;
using Zaldenia.Android.Base.Mvx.Contracts;
using Zaldenia.Android.Base.Mvx.Launchers;
using Zaldenia.Android.Base.Mvx.Launchers.CallbackResults;
using Zaldenia.Android.Base.Mvx.Launchers.CallbackContracts;
using Zaldenia.Android.Base.Mvx.Managers;
using Zaldenia.Android.Base.Mvx.Utils;
using Zaldenia.Core;
using Zaldenia.Core.Services;
using Zaldenia.Core.Services.Events;
using Zaldenia.Core.ViewModels;
using Zaldenia.Core.ViewModels.Contracts;
using Microsoft.Maui.ApplicationModel;
using MvvmCross;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using System.Reflection;
using Android.Net;
using AndroidX.Activity.Result;
using AndroidX.Activity.Result.Contract;
using AndroidX.Activity;

namespace Zaldenia.Android.Base.Mvx.Lifecycle
{
	public abstract class BaseActivity<TViewModel> : MvxActivity<TViewModel>, IBaseActivity, IOnApplyWindowInsetsListener, ILauncher where TViewModel : ViewModel
	{
        /// <summary>
        /// Manifest permissions for the current request, rebuilt by each RequestPermissions call
        /// and kept free of duplicates by AddPermission.
        /// </summary>
        private readonly List<string> _permissions = new List<string>();
        /// <summary>
        /// Last permission request; its callback receives the mapped flags in OnPermissionChanged.
        /// </summary>
        private RequestPermissionEventArgs _requestArgs;
        /// <summary>
        /// Last media request, passed to every launcher result until a newer media request replaces
        /// it.
        /// </summary>
        private MediaInteractionRequestEventArgs _mediaInteractionEventArgs;
        public PermissionManager PermissionManager;
        /// <summary>
        /// Allows one OnPermissionChanged handler to run at a time, so overlapping change events
        /// invoke the callback one after another.
        /// </summary>
        private SemaphoreSlim PermissionGate { get; } = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Rebuilds PermissionType flags from the permissions reported as granted. Location needs
        /// both AccessFineLocation and AccessNetworkState: granted Camera plus AccessFineLocation
        /// alone yields only Camera. ReadMediaImages sets both file flags, matching how
        /// RequestPermissions asks for it on Tiramisu and later.
        /// </summary>
        async void OnPermissionChanged(object sender, PermissionManager.PermissionArgs e)
		{
			await PermissionGate.WaitAsync();

			try
			{
                var permission = PermissionType.None;

                var active = e.Permissions.Where(x => x.Status == PermissionManager.PermissionStatus.Granted).Select(x => x.Permission);

				if (active.Contains(Manifest.Permission.Camera))
                 permission |= PermissionType.Camera;
                if (active.Contains(Manifest.Permission.ReadExternalStorage))
                    permission |= PermissionType.ReadFiles;
                if (active.Contains(Manifest.Permission.WriteExternalStorage))
                    permission |= PermissionType.WriteFiles;
                if (active.Contains(Manifest.Permission.ReadMediaImages))
                    permission |= PermissionType.ReadFiles | PermissionType.WriteFiles;
                if (active.Contains(Manifest.Permission.AccessFineLocation) && active.Contains(Manifest.Permission.AccessNetworkState))
                    permission |= PermissionType.Location;
                if (active.Contains(Manifest.Permission.WriteContacts))
                    permission |= PermissionType.Contacts;
                if (active.Contains(Manifest.Permission.WriteSettings))
                    permission |= PermissionType.System;
                if (active.Contains(Manifest.Permission.PostNotifications))
                    permission |= PermissionType.Notifications;

				// Waits 250 ms while still holding the gate, then invokes the callback of
				// whichever request is stored at that moment.
				await Task.Delay(250);

                _requestArgs?.Callback?.Invoke(permission);
            }
            finally
			{
				PermissionGate.Release();
			}
		}
		/// <summary>
		/// Looked up by reflection on the concrete type on each access; null when the class has no
		/// Activity attribute.
		/// </summary>
		public ActivityAttribute ActivityAttribute => GetType().GetCustomAttributes().FirstOrDefault(q => q is ActivityAttribute) as ActivityAttribute;
		#region GenericMethods
		protected abstract View InsetsLayout { get; }
		protected abstract void CreateUi();
		#endregion
		#region Virtual members

        public virtual bool MustCloseViewModels => true;

        public virtual View SnackbarCoordinatorLayout => Window?.DecorView.RootView;
        #endregion

        #region LifeCycle
        public ActivityResultLauncher MediaLauncher { get; set; }
		public ActivityResultLauncher IntentLauncher { get; set; }
        public ActivityResultLauncher CameraLauncher { get; set; }

        protected virtual void NavigateToSplash(Bundle bundle) { }

        /// <summary>
        /// NavigateToSplash runs before base.OnCreate. The result launchers are registered here
        /// because AndroidX requires registration before the activity is started.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            NavigateToSplash(bundle);
            base.OnCreate(bundle);
            Platform.Init(this, bundle);

            MediaLauncher = RegisterForActivityResult(new PickMediaContract(), new ActivityResultHandler<PickMediaResult>(OnMediaResult));
            IntentLauncher = RegisterForActivityResult(new ActivityResultContracts.StartActivityForResult(), new ActivityResultHandler<ActivityResult>(OnActivityResult));
            CameraLauncher = RegisterForActivityResult(new TakePictureWithUriContract(), new ActivityResultHandler<global::Android.Net.Uri>(OnCameraResult));

            RequestWindowFeature(WindowFeatures.NoTitle);
            PermissionManager = new PermissionManager(this);
            // Removing the handler before adding it keeps it subscribed once.
            PermissionManager.OnPermissionChanged -= OnPermissionChanged;
            PermissionManager.OnPermissionChanged += OnPermissionChanged;

            // CreateUi runs before SetupEdgeToEdge, so InsetsLayout can be provided by the created
            // UI.
            CreateUi();
            SetupEdgeToEdge();
        }
        private bool HasShownKeyboard { get; set; }

        /// <summary>
        /// Does nothing when the subclass gives no InsetsLayout; in that case no insets listener is
        /// attached and the keyboard callbacks never fire.
        /// </summary>
        protected virtual void SetupEdgeToEdge ()
        {
            if (InsetsLayout is null)
                return;

            EdgeToEdge.Enable(this);
            ViewCompat.SetOnApplyWindowInsetsListener(InsetsLayout, this);
        }
        protected virtual int GetInsetTypes() => WindowInsetsCompat.Type.NavigationBars();
        /// <summary>
        /// Keyboard visibility is inferred by comparing IME and bar insets. With a 48 px navigation
        /// bar and a 900 px IME, OnKeyboardShow(900) fires and the bottom padding becomes 900. When
        /// the IME inset falls back to 0, OnKeyboardHide fires once. Returning Consumed stops the
        /// insets from reaching child views.
        /// </summary>
        public WindowInsetsCompat OnApplyWindowInsets(View v, WindowInsetsCompat insets)
        {
            int types = GetInsetTypes();
            var barInsets = insets.GetInsets(types);
            var imeInsets = insets.GetInsets(WindowInsetsCompat.Type.Ime());
            var statusBars = insets.GetInsets(WindowInsetsCompat.Type.StatusBars());

            OnStatusBarHeightChanged(statusBars.Top);

            // Only act if keyboard becomes visible
            if (imeInsets.Bottom > barInsets.Bottom)
            {
                HasShownKeyboard = true;
                OnKeyboardShow(imeInsets.Bottom);
            }
            else if (HasShownKeyboard)
            {
                OnKeyboardHide();
                HasShownKeyboard = false;
            }

            SetInsetsPadding(v, barInsets, imeInsets);

            return WindowInsetsCompat.Consumed;
        }

        /// <summary>
        /// Applies the selected bar insets as padding on the listened view, with the bottom
        /// replaced by GetPaddingBottom.
        /// </summary>
        protected virtual void SetInsetsPadding (View view, Insets insets, Insets keyboardInsets)
        {
            int bottom = GetPaddingBottom(insets.Bottom, keyboardInsets.Bottom);
            view.SetPadding(insets.Left, insets.Top, insets.Right, bottom);
        }
        protected virtual int GetPaddingBottom(int navigationBarHeight, int keyboardHeight) => Math.Max(navigationBarHeight, keyboardHeight);
        protected virtual void OnStatusBarHeightChanged(int height) { }
        protected virtual void OnKeyboardShow (int height) { }
        protected virtual void OnKeyboardHide() { }
        public void OnMediaResult(PickMediaResult result) => MediaFileUtils.HandleUriResult(this, result?.Items, _mediaInteractionEventArgs);
        /// <summary>
        /// Forwards only a successful result that carries a data URI; a cancelled or empty result
        /// is ignored.
        /// </summary>
        public void OnActivityResult(ActivityResult request)
        {
            if (request.ResultCode == (int)Result.Ok && request.Data?.Data != null)
                MediaFileUtils.HandleUriResult(this, new[] { request.Data.Data }, _mediaInteractionEventArgs);
        }
        public void OnCameraResult(global::Android.Net.Uri uri) => MediaFileUtils.HandleUriResult(this, new[] { uri }, _mediaInteractionEventArgs, true);
        protected override void OnResume()
        {
            base.OnResume();
            this.HideKeyboard();
        }
        /// <summary>
        /// Passes the result to the MAUI platform layer, then to PermissionManager, then to the
        /// base class.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			PermissionManager?.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        #endregion

        #region StatusBar
        /// <summary>
        /// Write-only; ignored when the activity has no window yet.
        /// </summary>
        public bool TranslucentStatusBar
        {
            set
            {
                if (Window is null)
                    return;

                if (value)
                    Window.AddFlags(WindowManagerFlags.TranslucentStatus);
                else
                    Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            }
        }

        /// <summary>
        /// Sets light (dark-icon) status bar appearance through the insets controller; any
        /// exception is swallowed.
        /// </summary>
        public bool LightStatusBar
        {
            set
            {
                try
                {
                    if (Window is null || Window.DecorView is null)
                        return;

                    var insetsController = WindowCompat.GetInsetsController(Window, Window.DecorView);
                    if (insetsController is null)
                        return;

                    insetsController.AppearanceLightStatusBars = value;
                }
                catch { }
            }
        }
        #endregion

        /// <summary>
        /// The view model is closed only when the activity is really finishing (not a configuration
        /// change), MustCloseViewModels is true and the Activity attribute does not set NoHistory.
        /// </summary>
        protected override void OnDestroy()
        {
            if (!IsChangingConfigurations && MustCloseViewModels)
            {
                if (!ActivityAttribute.NoHistory)
                    MvvmCross.Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>().Close(ViewModel);
            }
            base.OnDestroy();
        }
		protected override void OnRestoreInstanceState(Bundle savedInstanceState)
		{
			base.OnRestoreInstanceState(savedInstanceState);
            // Tab layout is restored only when a saved state exists and the window has a decor
            // view.
            if (savedInstanceState is null || Window?.DecorView is null)
                return;

            CoreUtils.TryRestoreTabLayout(SupportFragmentManager, Window.DecorView);
        }
        /// <summary>
        /// Stores the request and lists the manifest permissions for its flags. On Tiramisu and
        /// later, ReadFiles and WriteFiles both map to ReadMediaImages, so
        /// Camera|ReadFiles|WriteFiles yields [Camera, ReadMediaImages]. If no flag maps to a
        /// permission, PermissionManager is not asked and the callback is never invoked.
        /// Re-requesting opens the app settings.
        /// </summary>
        void RequestPermissions(RequestPermissionEventArgs args)
        {
            _requestArgs = args;
            _permissions.Clear();
            _requestArgs.OnReRequestPermission = () => ShowSettings();

            var type = _requestArgs.PermissionTypes;

            if (type.HasFlag(PermissionType.Camera))
                AddPermission(Manifest.Permission.Camera);

            if (type.HasFlag(PermissionType.WriteFiles))
            {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
                {
                    AddPermission(Manifest.Permission.ReadMediaImages);
                }
                else
                {
                    AddPermission(Manifest.Permission.WriteExternalStorage);
                }
            }

            if (type.HasFlag(PermissionType.ReadFiles))
            {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
                {
                    AddPermission(Manifest.Permission.ReadMediaImages);
                }
                else
                {
                    AddPermission(Manifest.Permission.ReadExternalStorage);
                }
            }

            if (type.HasFlag(PermissionType.Location))
            {
                AddPermission(Manifest.Permission.AccessFineLocation);
                AddPermission(Manifest.Permission.AccessNetworkState);
            }

            if (type.HasFlag(PermissionType.Contacts))
                AddPermission(Manifest.Permission.WriteContacts);

            if (type.HasFlag(PermissionType.System))
                AddPermission(Manifest.Permission.WriteSettings);

            if (type.HasFlag(PermissionType.Notifications))
                AddPermission(Manifest.Permission.PostNotifications);

            if (_permissions.Count > 0)
                PermissionManager?.CheckPermissions(_permissions);
        }

        private void AddPermission(string permission)
        {
            if (!_permissions.Contains(permission))
                _permissions.Add(permission);
        }

        /// <summary>
        /// Permission requests go to RequestPermissions. Any other request goes to CoreUtils, and a
        /// media request is saved first so the launcher results can use it.
        /// </summary>
        public void RequestInteraction(InteractionRequestEventArgs e) 
        {
            if (e.Type == InteractionType.RequestPermission)
            {
                RequestPermissions(e as RequestPermissionEventArgs);
            }
            else
            {
                if (e is MediaInteractionRequestEventArgs args)
                    _mediaInteractionEventArgs = args;
                CoreUtils.RequestInteraction(this, e);
            }
                
        }

        void ShowSettings() => InteractionUtils.ShowSettings(this);
    }
}
