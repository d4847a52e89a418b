/*
 * Wraps the MvvmCross navigation service that was registered before it, takes that service's place
 * in the IoC container, and keeps its own record of live view models in three collections: a back
 * stack, a list of tab view models, and per-tab stacks keyed by tab key. The wrapped service's
 * navigate, close and presentation events drive that bookkeeping. Every Navigate overload first
 * runs CanNavigate, which waits out open dialogs and can refuse the navigation before it is
 * delegated. The Close paths pop the records down to the closing view model and close whatever sat
 * above it. The lookup helpers and CanClose read the same collections, so a view model counts as
 * open only once the event handlers have recorded it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.Common;
using Zaldenia.Core.Controllers;
using Zaldenia.Core.DL.Contracts;
using Zaldenia.Core.PresentationHints;
using Zaldenia.Core.Services;
using Zaldenia.Core.Services.Platform;
using Zaldenia.Core.ViewModels;
using Zaldenia.Core.ViewModels.Contracts;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;

namespace Zaldenia.Core.Services
{
    /// <summary>
    /// Implements IMvxNavigationService itself so it can be registered in place of the wrapped
    /// service; members that add no behaviour, such as LoadRoutes, ChangePresentation and the
    /// events, pass straight through to PlatformNavigationService.
    /// </summary>
    public class ZaldeniaNavigationService : IZaldeniaNavigationService, IMvxNavigationService
    {
        private bool IsAndroid => Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Android;

        private bool IsiOS => Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS;

        /// <summary>
        /// Bundle key under which the key of the originating tab is handed to the presenter; it is
        /// set by the Navigate overloads that take a sender.
        /// </summary>
        private const string ParentTabKey = "parentTab";

        /// <summary>
        /// Back stack of non-tab view models that support back stack, filled in
        /// PlatformNavigationService_BeforeNavigate. ConcurrentStack enumerates and copies top
        /// first, so FirstOrDefault and TakeWhile below start at the most recent view model.
        /// </summary>
        private ConcurrentStack<IMvxViewModel> Stack { get; } = new ConcurrentStack<IMvxViewModel>();

        /// <summary>
        /// Tab view models in the order they were first navigated to; entries leave when their host
        /// tab view model closes or the records are cleared.
        /// </summary>
        private List<IMvxViewModel> TabList { get; } = new List<IMvxViewModel>();

        /// <summary>
        /// One stack per tab key, holding the view models opened from inside that tab; each stack
        /// is created on first use in AddViewModelToTabStack.
        /// </summary>
        private Dictionary<string, ConcurrentStack<IMvxViewModel>> TabStacks { get; } = new Dictionary<string, ConcurrentStack<IMvxViewModel>>();

        /// <summary>
        /// Single-permit gate, so the checks in CanNavigate(Type) run one at a time; it is released
        /// before the actual navigation starts.
        /// </summary>
        private SemaphoreSlim _CanNavigateGate = new SemaphoreSlim(1, 1);

        public ZaldeniaNavigationService()
        {
            // Resolve has to run before RegisterSingleton; the other way round the container would
            // hand back this instance, and the wrapper would delegate to itself.
            PlatformNavigationService = IoCProvider.Resolve<IMvxNavigationService>();
            IoCProvider.RegisterSingleton<IMvxNavigationService>(this);

            // Multicast delegates run in subscription order, so these handlers run before any
            // handler added later through the forwarding events below, and the records are already
            // updated when those run. DidClose gets no internal handler.
            PlatformNavigationService.WillNavigate += PlatformNavigationService_WillNavigate;
            PlatformNavigationService.DidNavigate += PlatformNavigationService_DidNavigate;
            PlatformNavigationService.WillClose += PlatformNavigationService_WillClose;
            PlatformNavigationService.WillChangePresentation += PlatformNavigationService_WillChangePresentation;
            PlatformNavigationService.DidChangePresentation += PlatformNavigationService_DidChangePresentation;
        }

        private IMvxIoCProvider IoCProvider => Mvx.IoCProvider;

        public IMvxNavigationService PlatformNavigationService { get; }

        /// <summary>
        /// These are snapshot copies: callers cannot change the internal collections through them,
        /// and an array already returned does not follow later navigation.
        /// </summary>
        IMvxViewModel[] IZaldeniaNavigationService.Stack => Stack.ToArray();

        IMvxViewModel[] IZaldeniaNavigationService.TabList => TabList.ToArray();

        /// <summary>
        /// Each tab stack is copied into an array, top first, under the same key as in TabStacks.
        /// </summary>
        Dictionary<string, IMvxViewModel[]> IZaldeniaNavigationService.TabStacks => TabStacks.ToDictionary(q => q.Key, q => q.Value.ToArray());

        /// <summary>
        /// The public events pass add and remove straight to PlatformNavigationService, so handlers
        /// end up subscribed to the wrapped service, not to this instance.
        /// </summary>
        public event EventHandler<IMvxNavigateEventArgs> WillNavigate { add { PlatformNavigationService.WillNavigate += value; } remove { PlatformNavigationService.WillNavigate -= value; } }
        public event EventHandler<IMvxNavigateEventArgs> DidNavigate { add { PlatformNavigationService.DidNavigate += value; } remove { PlatformNavigationService.DidNavigate -= value; } }
        public event EventHandler<IMvxNavigateEventArgs> WillClose { add { PlatformNavigationService.WillClose += value; } remove { PlatformNavigationService.WillClose -= value; } }
        public event EventHandler<IMvxNavigateEventArgs> DidClose { add { PlatformNavigationService.DidClose += value; } remove { PlatformNavigationService.DidClose -= value; } }
        public event EventHandler<ChangePresentationEventArgs> WillChangePresentation { add { PlatformNavigationService.WillChangePresentation += value; } remove { PlatformNavigationService.WillChangePresentation -= value; } }
        public event EventHandler<ChangePresentationEventArgs> DidChangePresentation { add { PlatformNavigationService.DidChangePresentation += value; } remove { PlatformNavigationService.DidChangePresentation -= value; } }

        private void PlatformNavigationService_WillNavigate(object sender, IMvxNavigateEventArgs e) => PlatformNavigationService_BeforeNavigate(sender, e);
        private void PlatformNavigationService_DidNavigate(object sender, IMvxNavigateEventArgs e) => PlatformNavigationService_AfterNavigate(sender, e);
        private void PlatformNavigationService_WillClose(object sender, IMvxNavigateEventArgs e) => PlatformNavigationService_BeforeClose(sender, e);
        private void PlatformNavigationService_WillChangePresentation(object sender, ChangePresentationEventArgs e) => PlatformNavigationService_BeforeChangePresentation(sender, e);
        private void PlatformNavigationService_DidChangePresentation(object sender, ChangePresentationEventArgs e) => PlatformNavigationService_AfterChangePresentation(sender, e);

        /// <summary>
        /// A view model already in a tab stack was filed by AddViewModelToTabStack and is skipped,
        /// so it never lands on Stack as well. A non-tab view model goes on Stack only when
        /// ViewModel.SupportsBackStack() is true and it is not there yet; a non-tab view model
        /// without back-stack support is not recorded at all.
        /// </summary>
        private void PlatformNavigationService_BeforeNavigate(object sender, IMvxNavigateEventArgs e)
        {
            if (TabStacks.SelectMany(q => q.Value).Contains(e.ViewModel)) return;

            var viewModelIsTab = e.ViewModel.GetType().GetTabViewModelAttribute() != null;

            if (!viewModelIsTab)
            {
                if ((e.ViewModel as ViewModel)?.SupportsBackStack() == true &&
                    !Stack.Contains(e.ViewModel))
                {
                    Stack.Push(e.ViewModel);
                    return;
                }
            }

            // A tab is added to TabList once, however often it is navigated to.
            if (viewModelIsTab && !TabList.Contains(e.ViewModel))
                TabList.Add(e.ViewModel);
        }

        /// <summary>
        /// For a tab marked IsDefault, selects it on the host tab view model of its group, searched
        /// on Stack first and then in TabList, but only while that host has no selected tab, so a
        /// default tab never replaces a selection already made.
        /// </summary>
        private void PlatformNavigationService_AfterNavigate(object sender, IMvxNavigateEventArgs e)
        {
            var tabVmAttr = e.ViewModel.GetType().GetTabViewModelAttribute();
            if (tabVmAttr?.IsDefault == true)
            {
                var groupName = tabVmAttr.GroupName;
                var tabVm = Stack.OfType<ITabViewModel>().FirstOrDefault(q => q.GroupName == groupName) ??
                            TabList.OfType<ITabViewModel>().FirstOrDefault(q => q.GroupName == groupName);
                if (tabVm != null && tabVm.SelectedTab == null)
                    tabVm.SelectedTab = e.ViewModel;
            }
        }

        /// <summary>
        /// Cleans up the records before a view model closes, in four steps: unwinding Stack,
        /// unwinding the tab stack that holds it, closing the tabs of a closing host, and closing
        /// the view models opened from a closing tab.
        /// </summary>
        private void PlatformNavigationService_BeforeClose(object sender, IMvxNavigateEventArgs e)
        {
            Core.Common.Debug.WriteLine($"[{nameof(ZaldeniaNavigationService)}] -> Close {e.ViewModel.GetType().Name}");

            //Handle poping mvx stacks of viewmodel and closing viewmodel in between
            if (Stack.Contains(e.ViewModel))
            {
                // Pops from the top down to the closing view model. Example: Stack top first is
                // [C, B, A] and A is closing: C and B are destroyed and closed, and A is popped
                // and destroyed but not closed again, since its close is already under way.
                while (!Stack.IsEmpty)
                {
                    if (!Stack.TryPop(out IMvxViewModel vm1)) break;

                    vm1.ViewDestroy(true);

                    if (vm1 == e.ViewModel)
                        break;

                    // Goes to the wrapped service directly, skipping WaitForDialogOnClose, and
                    // does not await it. vm1 is already popped, so if this close raises WillClose
                    // again, the Stack branch finds nothing to unwind for it.
                    PlatformNavigationService.Close(vm1);
                }
            }

            // The first tab stack that contains the closing view model, or null when none does.
            var stack = TabStacks.Select(q => q.Value.Contains(e.ViewModel) ? q.Value : null).FirstOrDefault(q => q != null);

            //Handle poping mvx stacks of viewmodel and closing viewmodel in between
            if (stack != null)
            {
                // The same unwinding as for Stack, applied to that tab stack.
                while (!stack.IsEmpty)
                {
                    if (!stack.TryPop(out IMvxViewModel vm1)) break;

                    vm1.ViewDestroy(true);

                    if (vm1 == e.ViewModel)
                        break;

                    PlatformNavigationService.Close(vm1);
                }
            }

            //Handle closing viewmodel being parent tab
            var vm = e.ViewModel;
            // A closing host takes every TabList entry of its group with it; the ToArray copy lets
            // TabList.Remove run inside the loop.
            if (vm is ITabViewModel tabViewModel)
            {
                foreach (var tabvm in TabList.Where(q => q.GetType().GetTabViewModelAttribute()?.GroupName == tabViewModel.GroupName).ToArray())
                {
                    TabList.Remove(tabvm);
                    // This is this class's async Close, started without awaiting, so the tab may
                    // first wait for an open dialog before it actually closes.
                    Close(tabvm);
                }
            }

            var tabVmAttr = e.ViewModel.GetType().GetTabViewModelAttribute();
            // A closing tab also closes everything opened from inside it, found under its tab key.
            // The array copy is needed because each Close can reenter this handler and pop that
            // stack.
            if (e.ViewModel.GetType().GetTabViewModelAttribute() != null && TabStacks.ContainsKey(tabVmAttr.GetTabKey()))
            {
                foreach (var stackvm in TabStacks[tabVmAttr.GetTabKey()].ToArray())
                    Close(stackvm);
            }
        }

        private void PlatformNavigationService_BeforeChangePresentation(object sender, ChangePresentationEventArgs e)
        {
        }

        /// <summary>
        /// After a page hint whose ViewModel type is a tab, calls TabSwitched on the host of that
        /// tab's group, searched on Stack first and then in TabList. Other hint kinds, non-tab
        /// types and a group with no host do nothing.
        /// </summary>
        private void PlatformNavigationService_AfterChangePresentation(object sender, ChangePresentationEventArgs e)
        {
            Core.Common.Debug.WriteLine($"[{nameof(ZaldeniaNavigationService)}] -> ChangePresentation");

            var hint = e.Hint as MvxPagePresentationHint;
            if (hint != null)
            {
                var tabViewModel = hint.ViewModel.GetTabViewModelAttribute();
                if (tabViewModel != null)
                {
                    var groupName = tabViewModel.GroupName;
                    var tabVm = Stack.OfType<ITabViewModel>().FirstOrDefault(q => q.GroupName == groupName) ??
                                TabList.OfType<ITabViewModel>().FirstOrDefault(q => q.GroupName == groupName);

                    if (tabVm == null)
                        return;

                    tabVm.TabSwitched(tabViewModel);
                }
            }
        }

        public void LoadRoutes(IEnumerable<Assembly> assemblies) => PlatformNavigationService.LoadRoutes(assemblies);

        #region GO TO
        /// <summary>
        /// Every overload in this region follows the same pattern. The &amp;&amp; short-circuits,
        /// so when CanNavigate returns false the wrapped service is never asked and the result is
        /// false. Overloads that take a type or an instance check that type; path overloads use the
        /// path check.
        /// </summary>
        public async Task<bool> Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return
                await CanNavigate(viewModel.GetType()) &&
                await PlatformNavigationService.Navigate(viewModel, presentationBundle, cancellationToken);
        }

        public async Task<bool> Navigate<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return
                await CanNavigate(viewModel.GetType()) &&
                await PlatformNavigationService.Navigate(viewModel, param, presentationBundle, cancellationToken);
        }

        public async Task<bool> Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return
                await CanNavigate(viewModelType) &&
                await PlatformNavigationService.Navigate(viewModelType, presentationBundle, cancellationToken);
        }

        public async Task<bool> Navigate<TParameter>(Type viewModelType, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return
                await CanNavigate(viewModelType) &&
                await PlatformNavigationService.Navigate(viewModelType, param, presentationBundle, cancellationToken);
        }

        public async Task<bool> Navigate(string path, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return
                await CanNavigate(path) &&
                await PlatformNavigationService.Navigate(path, presentationBundle, cancellationToken);
        }

        public async Task<bool> Navigate<TParameter>(string path, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return
                await CanNavigate(path) &&
                await PlatformNavigationService.Navigate(path, param, presentationBundle, cancellationToken);
        }

        /// <summary>
        /// The generic overloads check typeof(TViewModel) through CanNavigate&lt;TViewModel&gt;.
        /// </summary>
        public async Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken)) where TViewModel : IMvxViewModel
        {
            return
                await CanNavigate<TViewModel>() &&
                await PlatformNavigationService.Navigate<TViewModel>(presentationBundle, cancellationToken);

        }

        public async Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken)) where TViewModel : IMvxViewModel<TParameter>
        {
            return
                await CanNavigate<TViewModel>() &&
                await PlatformNavigationService.Navigate<TViewModel, TParameter>(param, presentationBundle, cancellationToken);
        }

        /// <summary>
        /// The source view model is passed on unchanged and plays no part in the check.
        /// </summary>
        public async Task<bool> Navigate<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxViewModel source, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return
                await CanNavigate(viewModel.GetType()) &&
                await PlatformNavigationService.Navigate(viewModel, param, source, presentationBundle, cancellationToken);
        }

        public async Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxViewModel source, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken)) where TViewModel : IMvxViewModel<TParameter>
        {
            return
                await CanNavigate<TViewModel>() &&
                await PlatformNavigationService.Navigate<TViewModel, TParameter>(param, source, presentationBundle, cancellationToken);
        }

        public async Task<bool> Navigate<TParameter>(Type viewModelType, TParameter param, IMvxViewModel source, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return
                await CanNavigate(viewModelType) &&
                await PlatformNavigationService.Navigate(viewModelType, param, source, presentationBundle, cancellationToken);
        }

        public async Task<bool> Navigate(Type viewModelType, IMvxViewModel source, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return
                await CanNavigate(viewModelType) &&
                await PlatformNavigationService.Navigate(viewModelType, source, presentationBundle, cancellationToken);
        }

        public async Task<bool> Navigate<TViewModel>(IMvxViewModel source, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken)) where TViewModel : IMvxViewModel
        {
            return
                await CanNavigate<TViewModel>() &&
                await PlatformNavigationService.Navigate<TViewModel>(source, presentationBundle, cancellationToken);
        }
        #endregion

        #region Navigation Check
        /// <summary>
        /// Path navigations wait for dialogs with no exemption (a null type) and then rely only on
        /// the wrapped service's check. The gate, background, tab and duplicate checks apply only
        /// to the Type overload.
        /// </summary>
        public async Task<bool> CanNavigate(string path)
        {
            await WaitForDialog(null);
            return await PlatformNavigationService.CanNavigate(path);
        }

        public Task<bool> CanNavigate<TViewModel>() where TViewModel : IMvxViewModel => CanNavigate(typeof(TViewModel));

        /// <summary>
        /// Decides in order: app in the background, tab without a host, duplicate of the top of
        /// Stack, and finally the wrapped service's own check.
        /// </summary>
        public async Task<bool> CanNavigate(Type viewModelType)
        {
            // The dialog wait happens before the gate is taken, so a long wait does not hold the
            // gate against other callers.
            await WaitForDialog(viewModelType);

            await _CanNavigateGate.WaitAsync();

            try
            {
                var controller = AppBaseController.Instance;
                // While the app controller reports IsInBackground, only types marked with
                // BackgroundViewModelAttribute may navigate; with no controller instance this
                // check is skipped.
                if (controller != null && controller.IsInBackground && viewModelType.GetCustomAttribute<BackgroundViewModelAttribute>() == null)
                    return false;

                // TryPeek leaves lastViewModel null when Stack is empty, which lets the duplicate
                // check below pass.
                Stack.TryPeek(out var lastViewModel);

                var tabVmAttr = viewModelType.GetTabViewModelAttribute();
                // A tab can open only when a host ITabViewModel of the same group is already
                // recorded in one of the three collections. All over an empty sequence is true, so
                // no host at all means refusal.
                if (tabVmAttr != null && GetViewModels<ITabViewModel>().All(q => q.GroupName != tabVmAttr.GroupName))
                {
                    Core.Common.Debug.WriteLine($"[Navigation protection] Cannot navigate to tab {viewModelType.Name}");
                    return false;
                }

                // Duplicate protection: going to the same type as the top of Stack is refused
                // unless that top is a ViewModel with DisableNavigationProtection set or was
                // created more than 1000 ms ago. Example: a same-type top created 300 ms ago gives
                // false; at 1200 ms the wrapped service decides. A same-type top that is not a
                // ViewModel is always refused.
                if (lastViewModel == null ||
                    lastViewModel.GetType() != viewModelType ||
                    (lastViewModel is ViewModel vm &&
                     (vm.DisableNavigationProtection || DateTime.Now.Subtract(vm.CreatedAt).TotalMilliseconds > 1000)))
                {
                    return await PlatformNavigationService.CanNavigate(viewModelType);
                }

                Core.Common.Debug.WriteLine($"[Navigation protection] Cannot navigate to {viewModelType.Name}");
                return false;
            }
            finally
            {
                // Released in finally, so an early return or an exception cannot leave the gate
                // held.
                _CanNavigateGate.Release();
            }
        }
        #endregion

        #region Close and CanClose
        /// <summary>
        /// A null view model returns false without reaching the wrapped service.
        /// </summary>
        public async Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (viewModel == null) return false;
            await WaitForDialogOnClose(viewModel);
            return await PlatformNavigationService.Close(viewModel, cancellationToken);
        }

        public Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default(CancellationToken)) => PlatformNavigationService.ChangePresentation(hint, cancellationToken);
        #endregion

        #region Helper methods
        /// <summary>
        /// Holds a navigation while any view model carrying DialogAttribute is on Stack, then waits
        /// another 800 ms. Tab types never wait. Dialog types skip the wait unless the
        /// configuration sets DialogsShouldWaitForDialog to true, and they also skip it when there
        /// is no configuration. A null type gets no exemption.
        /// </summary>
        public virtual async Task WaitForDialog(Type viewModelType = null)
        {
            // Any exception inside ends the wait, and the method returns normally, so the
            // navigation goes ahead.
            try
            {
                var config = ZaldeniaCore.HasConfiguration ? ZaldeniaCore.Configuration : null;

                if (viewModelType?.GetCustomAttributes().Any(i => i is TabViewModelAttribute ||
                                                                (i is DialogAttribute && config?.DialogsShouldWaitForDialog != true)) == true)
                    return;

                // The query is deferred, so each Any below re-reads the live Stack. Polling every
                // 50 ms ends only when the last dialog has been popped, with no time limit.
                var query = Stack.Where(i => i.GetType().GetCustomAttribute<DialogAttribute>() != null);

                if (query.Any())
                {
                    while (query.Any())
                        await Task.Delay(50);

                    await Task.Delay(800);
                }
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// The same wait as WaitForDialog, but for closing. Only a closing dialog is exempt: it
        /// stays on Stack until BeforeClose pops it, which happens after this wait, so without the
        /// exemption a dialog closing itself would wait forever. A null argument waits with no
        /// exemption.
        /// </summary>
        public virtual async Task WaitForDialogOnClose(IMvxViewModel closingViewModel = null)
        {
            try
            {
                if (closingViewModel?.GetType().GetCustomAttributes().Any(i => i is DialogAttribute) == true)
                    return;

                var query = Stack.Where(i => i.GetType().GetCustomAttribute<DialogAttribute>() != null);

                if (query.Any())
                {
                    while (query.Any())
                        await Task.Delay(50);

                    await Task.Delay(800);
                }
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Returns the first exact-type match, looking at Stack from the top, then TabList, then
        /// the tab stacks. Subclasses and interfaces do not count here, unlike GetViewModels.
        /// </summary>
        public IMvxViewModel GetViewModel(Type viewModelType) =>
            Stack.FirstOrDefault(i => i.GetType() == viewModelType) ??
            TabList.FirstOrDefault(i => i.GetType() == viewModelType) ??
            TabStacks.SelectMany(q => q.Value).FirstOrDefault(q => q.GetType() == viewModelType);

        /// <summary>
        /// as yields null when nothing matched.
        /// </summary>
        public TViewModel GetViewModel<TViewModel>() where TViewModel : class, IMvxViewModel => GetViewModel(typeof(TViewModel)) as TViewModel;

        public IEnumerable<TViewModel> GetViewModels<TViewModel>() where TViewModel : class, IMvxViewModel => GetViewModels(typeof(TViewModel)).Cast<TViewModel>();

        /// <summary>
        /// Lazily yields every match in that same order, using VmIsType (exact type, subclass or
        /// implemented interface). The Cast above cannot fail, because every item passed that test.
        /// </summary>
        public IEnumerable<IMvxViewModel> GetViewModels(Type vmType) =>
            Stack.Where(i => VmIsType(i, vmType))
                .Concat(TabList.Where(i => VmIsType(i, vmType)))
                .Concat(TabStacks.SelectMany(q => q.Value).Where(q => VmIsType(q, vmType)));

        private bool VmIsType(IMvxViewModel vm, Type type)
        {
            var vmType = vm.GetType();
            // Example: given ITabViewModel, a host class implementing it matches through
            // GetInterfaces, even though it is neither that type nor a subclass of it.
            return vmType == type || vmType.IsSubclassOf(type) || vmType.GetInterfaces().Contains(type);
        }
        #endregion

        #region Stack
        /// <summary>
        /// After the usual check, the target is pushed onto the sender's tab stack before
        /// navigating, so BeforeNavigate later finds it in TabStacks and keeps it off Stack.
        /// </summary>
        public async Task<bool> Navigate(IMvxViewModel sender, IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (await CanNavigate(viewModel.GetType()))
            {
                var tabKey = AddViewModelToTabStack(sender, viewModel);
                if (!string.IsNullOrWhiteSpace(tabKey))
                {
                    if (presentationBundle == null)
                        presentationBundle = new MvxBundle(new Dictionary<string, string>());

                    // The tab key travels in the bundle under parentTab; a supplied bundle that
                    // already holds that key makes Add throw.
                    presentationBundle.Data.Add(ParentTabKey, tabKey);
                }

                // When the sender belongs to no tab, the bundle is passed through untouched, even
                // when it is null.
                return await PlatformNavigationService.Navigate(viewModel, presentationBundle, cancellationToken);
            }
            else
                return false;
        }

        /// <summary>
        /// Same as the overload above, with a parameter passed to the target.
        /// </summary>
        public async Task<bool> Navigate<TParameter>(IMvxViewModel sender, IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (await CanNavigate(viewModel.GetType()))
            {
                var tabKey = AddViewModelToTabStack(sender, viewModel);
                if (!string.IsNullOrWhiteSpace(tabKey))
                {
                    if (presentationBundle == null)
                        presentationBundle = new MvxBundle(new Dictionary<string, string>());

                    presentationBundle.Data.Add(ParentTabKey, tabKey);
                }

                return await PlatformNavigationService.Navigate(viewModel, param, presentationBundle, cancellationToken);
            }
            else
                return false;
        }

        /// <summary>
        /// Returns the key the view model was filed under. A sender that is itself a tab files it
        /// under its own key; a sender already inside a tab stack files it in that same stack, so
        /// nested pages stay with their tab; any other sender files nothing and gets null.
        /// </summary>
        protected virtual string AddViewModelToTabStack(IMvxViewModel sender, IMvxViewModel viewModel)
        {
            //check tabvm
            var tabVmAttr = sender.GetType().GetTabViewModelAttribute();
            if (sender.GetType().GetTabViewModelAttribute() != null)
            {
                var tabKey = tabVmAttr.GetTabKey();
                if (!TabStacks.ContainsKey(tabKey))
                    TabStacks.Add(tabKey, new ConcurrentStack<IMvxViewModel>());

                TabStacks[tabKey].Push(viewModel);
                return tabKey;
            }

            //check in tabvm stack
            if (TabStacks.SelectMany(q => q.Value).Any(q => q == sender))
            {
                // Cannot come back empty, because the Any check above proved that some stack holds
                // the sender; the first such stack in dictionary order is used.
                var stack = TabStacks.FirstOrDefault(q => q.Value.Contains(sender));
                stack.Value.Push(viewModel);
                return stack.Key;
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Returns to the most recent TViewModel on Stack (exact type) by removing everything above
        /// it. Example: Stack top first is [C, B, A] and Close&lt;A&gt; is called: vms is [C, B],
        /// both are popped, the screens are unwound, C and B are closed, and the result is true.
        /// With A already on top nothing happens and the result is true; with no A the result is
        /// false.
        /// </summary>
        public async Task<bool> Close<TViewModel>() where TViewModel : IMvxViewModel
        {
            // A null argument means no dialog exemption, so this waits while any dialog is on
            // Stack.
            await WaitForDialogOnClose();

            var vm = Stack.FirstOrDefault(i => i.GetType() == typeof(TViewModel));
            if (vm == null) return false;

            var vms = Stack.TakeWhile(q => q.GetType() != typeof(TViewModel)).ToArray();
            if (!vms.Any())
                return true;

            // vms holds exactly the top entries, so TryPopRange removes that many items. Popping
            // before closing keeps BeforeClose from unwinding them a second time.
            Stack.TryPopRange(vms);
            // A registered IPlatformNavigationService does the screen unwinding; otherwise the
            // loop below finishes Android activities one by one.
            if (Mvx.IoCProvider.CanResolve<IPlatformNavigationService>())
                await Mvx.IoCProvider.Resolve<IPlatformNavigationService>().Close<TViewModel>(vm);
            else
            {
                var viewProvider = Mvx.IoCProvider.Resolve<MvvmCross.Views.IMvxViewsContainer>();

                // Finishes the current activity until it shows TViewModel or another view model
                // still on Stack, or until no activity is current.
                while (true)
                {
                    var currentActivity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                    if (currentActivity == null) break;
                    var activityType = currentActivity.GetType();
                    if (viewProvider.GetViewType(typeof(TViewModel)) == activityType ||
                        Stack.Any(i => viewProvider.GetViewType(i.GetType()) == activityType)) break;

                    // After Finish, the inner loop polls every 5 ms until CurrentActivity changes,
                    // so the next round inspects the activity that came up instead of the finished
                    // one.
                    currentActivity.Finish();

                    //wait until we get the new activity
                    while (currentActivity == Microsoft.Maui.ApplicationModel.Platform.CurrentActivity)
                        await Task.Delay(5);
                }
            }

            // These calls go through this class's Close, so each may wait for dialogs; TViewModel
            // itself stays open.
            foreach (var vm2 in vms)
            {
                if (vm2.GetType() != typeof(TViewModel))
                    await Close(vm2);
            }

            // A tab host also drops the stack of the tab selected in it, closing the view models
            // opened from that tab.
            if (vm is ITabViewModel tabVm)
            {
                var vm2 = tabVm.SelectedTab;
                if (vm2 != null)
                {
                    var attribute = vm2.GetType().GetTabViewModelAttribute();
                    if (attribute != null)
                        await ClearTabStack(attribute);
                }
            }
            return true;
        }

#pragma warning disable CA1068
        /// <summary>
        /// Closes the top of Stack, or returns false when Stack is empty; tab view models and tab
        /// stacks are not considered.
        /// </summary>
        public async Task<bool> Close()
        {
            if (Stack.TryPeek(out IMvxViewModel vm))
                return await Close(vm);
            return false;
        }
#pragma warning restore CA1068

        /// <summary>
        /// The stack is copied and emptied before closing, so BeforeClose finds none of these view
        /// models in it and does not unwind them again. An unknown key does nothing.
        /// </summary>
        public async Task ClearTabStack(TabViewModelAttribute attribute)
        {
            var key = attribute.GetTabKey();
            if (!TabStacks.ContainsKey(key)) return;

            var vms = TabStacks[key].ToArray();
            TabStacks[key].Clear();

            foreach (var vm in vms)
                await Close(vm);
        }

        /// <summary>
        /// Resets the records only, keeping splash view models on Stack; nothing is closed or
        /// destroyed, and no presentation change is sent.
        /// </summary>
        public void ClearStack()
        {
            var keep = Stack.Where(i => i is ISplashViewModel).ToArray();
            Stack.Clear();

            TabList.Clear();

            TabStacks.Clear();

            foreach (var vm in keep)
                Stack.Push(vm);
        }

        /// <summary>
        /// Forgets all records, clears the display with ClearStackPresentationHint, destroys each
        /// former view model and then runs task.
        /// </summary>
        public async Task ClearStackAndContinueWith(Func<Task> task)
        {
            await WaitForDialogOnClose();

            // The snapshot is taken first, because the collections are cleared before the view
            // models are destroyed.
            var vms = Stack.Concat(TabList).Concat(TabStacks.SelectMany(q => q.Value)).ToArray();

            Stack.Clear();
            TabList.Clear();
            TabStacks.Clear();

            await ChangePresentation(new ClearStackPresentationHint());

            foreach (var vm in vms)
            {
                // An error from one ViewDestroy is passed to TrackError when that is available,
                // and the loop moves on, so the remaining view models are still destroyed and task
                // still runs.
                try
                {
                    vm.ViewDestroy(true);
                }
                catch (Exception exc)
                {
                    Modules.AppCenter?.TrackError(exc);
                }
            }

            // task runs only after every destroy attempt, and its exceptions reach the caller.
            await task();
        }

        /// <summary>
        /// Looks at the first exact-type match on Stack from the top. The result is true only when
        /// that match is a ViewModel whose CanClose() returns true; it is false when no match is
        /// found.
        /// </summary>
        public bool CanClose(Type vmType) => (Stack.FirstOrDefault(i => i.GetType() == vmType) as ViewModel)?.CanClose() == true;

        public bool CanClose<TViewModel>() where TViewModel : IMvxViewModel => CanClose(typeof(TViewModel));
    }
}
