/*
 * Base class for the app's MvvmCross view models, covering translations, background loading,
 * section building, display logging, navigation helpers and media-picking dialogs. Construction
 * applies translations and then creates commands. ViewCreated starts the load task once, and
 * builds sections either before it starts or after it ends, as the section view model asks.
 * ViewAppearing either restarts the app at the splash view, when required data is missing, or
 * reloads a view model that has already loaded. ViewAppeared logs a display key; for tab view
 * models it does so only when the chain of tab containers on the navigation stacks has this
 * instance selected.
 */
using System;
using Android.Content;
using MvvmCross.Navigation;
using System.Threading.Tasks;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Zaldenia.Core.Commands;
using Zaldenia.Core.Services;
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Zaldenia.Core.Common;
using Zaldenia.Core.Common.Contracts;
using Zaldenia.Core.Services.Contracts;
using Zaldenia.Core.ViewModels.Contracts;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Controllers;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.BL;
using Zaldenia.Core.Services.Events;
using Zaldenia.Core.Services.Platform;
using Microsoft.Maui.Devices;
using Microsoft.Maui.ApplicationModel;
using MvvmCross;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;

namespace Zaldenia.Core.ViewModels
{
    public abstract class ViewModel : MvxNavigationViewModel, ITranslatable
    {
        /// <summary>
        /// Marker searched for in the full type name, so that display keys drop everything up to
        /// and including the segment that follows it.
        /// </summary>
        private const string ViewModels = "ViewModels";

        /// <summary>
        /// Resolved from the container on every access rather than stored.
        /// </summary>
        protected IPlatformService PlatformService
        {
            get => Mvx.IoCProvider.Resolve<IPlatformService>();
        }

        protected IZaldeniaNavigationService NavigationService
        {
            get => Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>();
        }

        private bool _isLoading;
        /// <summary>
        /// Each set raises PropertyChanged, even when the value is unchanged.
        /// </summary>
        public virtual bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                RaisePropertyChanged();
            }
        }

        private bool _canGoBack = true;
        public virtual bool CanGoBack
        {
            get => _canGoBack;
            set
            {
                _canGoBack = value;
                RaisePropertyChanged("CanGoBack");
            }
        }

        /// <summary>
        /// When true, ViewAppearing sends the app back to the splash view if the application
        /// reports that it has no data.
        /// </summary>
        protected virtual bool RequireData => false;

        /// <summary>
        /// Set at the end of the load continuation whether or not loading failed; ViewAppearing
        /// uses it to decide whether to call Reload.
        /// </summary>
        protected internal bool IsLoaded { get; set; }
        protected internal DateTime CreatedAt { get; set; }
        protected internal bool DisableNavigationProtection { get; set; }
        /// <summary>
        /// Null until ViewCreated runs. Its result is true when Load finished without a fault. A
        /// non-null value stops ViewCreated from loading a second time.
        /// </summary>
        public Task<bool> LoadTask { get; private set; }

        public T GetService<T>() where T : class
        {
            return Mvx.IoCProvider.Resolve<T>();
        }

        protected virtual void OverrideTranslations(){}

        #region ctor/init
        /// <summary>
        /// Runs inside the base constructor, so overrides execute before derived constructor
        /// bodies. Translations come first so that OverrideTranslations can replace them, and
        /// commands are created last so they can pick up the translated texts.
        /// </summary>
        protected virtual void InitViewModel()
        {
            Extensions.SetTranslations(this);
            OverrideTranslations();
            CreateCommands();
        }

        /// <summary>
        /// Returns null instead of throwing when no logger factory is registered.
        /// </summary>
        protected static ILoggerFactory GetLogFactory()
        {
            Mvx.IoCProvider.TryResolve<ILoggerFactory>(out ILoggerFactory loggerFactory);
            return loggerFactory;
        }

        protected ViewModel() : this(GetLogFactory(), Mvx.IoCProvider.Resolve<IMvxNavigationService>()) {

        }

        protected ViewModel(ILoggerFactory loggerFactory, IMvxNavigationService navigationService) : base(loggerFactory, navigationService)
        {
            // Recorded before InitViewModel runs.
            CreatedAt = DateTime.Now;
            InitViewModel();
        }

        public override void ViewCreated()
        {
            base.ViewCreated();

            if (LoadTask != null)
                return; // Bedeutet, dass das ViewModel geleert wurde, ohne daß die View entfernt wurde, was bedeutet, dass es bereits geladen war.

            // Sections requested with the load start are built synchronously here, before Load is
            // scheduled.
            var svm = this as ISectionViewModel;
            if (svm?.SectionsLoadPosition == SectionsLoadPosition.WithLoadTaskStart)
            {
                DoCreateSections(svm);
            }

            // The continuation runs whether or not Load faulted. A fault is reported with the view
            // model's type name and turned into a false result, so LoadTask itself completes
            // normally. It raises the LoadTask change and sets IsLoaded from the continuation's
            // thread, not from the UI thread.
            LoadTask = CreateLoadTask().ContinueWith(t =>
                                                     {
                                                         if (t.IsFaulted)
                                                             Modules.AppCenter?.TrackError(t.Exception, new Dictionary<string, string>() { { "VmName",  GetType().Name} });
                                                         var svm = this as ISectionViewModel;
                                                         // Sections requested with the load end are built
                                                         // only after Load has finished, successfully or not.
                                                         if (svm?.SectionsLoadPosition == SectionsLoadPosition.WithLoadTaskTermination)
                                                         {
                                                             DoCreateSections(svm);
                                                         }
                                                         RaisePropertyChanged(() => LoadTask);
                                                         IsLoaded = true;
                                                         return !t.IsFaulted;
                                                     });
        }

        /// <summary>
        /// Runs Load on the thread pool by default; override this to change how or where loading
        /// runs.
        /// </summary>
        protected virtual Task CreateLoadTask()
        {
            return Task.Run(Load);
        }

        public override void ViewAppearing()
        {
            // In this branch base.ViewAppearing and Reload are both skipped for this view model.
            if (RequireData && !this.GetService<IZaldeniaApplication>().HasData)
            {
                // Cache-clearing failures are reported and swallowed, so the restart at the splash
                // view still happens.
                NavigationService.ClearStackAndContinueWith(async () =>
                                                            {
                                                                await this.GetService<IZaldeniaApplication>().ClearCacheData()
                                                                                     .ContinueWith(t =>
                                                                                                   {
                                                                                                       if (t.IsFaulted)
                                                                                                       {
                                                                                                           Modules.AppCenter?.TrackError(t.Exception);
                                                                                                       }
                                                                                                   });

                                                                // https://github.com/xamarin/Xamarin.Forms/issues/7174#issuecomment-521994881
                                                                var context = Platform.CurrentActivity.ApplicationContext;
                                                                // Looks up the view registered for the application's
                                                                // splash view model type and starts it from the
                                                                // application context as a new task that clears the
                                                                // activities above it.
                                                                var viewType = Mvx.IoCProvider.Resolve<IMvxViewsContainer>().GetViewType(this.GetService<IZaldeniaApplication>().GetSplashVmType());
                                                                var intent = new Intent(context, viewType);
                                                                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                                                                context.StartActivity(intent);
                                                            });
                return;
            }

            base.ViewAppearing();

            // Only views that finished their first load are reloaded; the first appearance relies
            // on the load task started in ViewCreated.
            if (IsLoaded)
                Reload();
        }
        #endregion

        #region load/reload
        /// <summary>
        /// This method gets called when the view is created.
        /// It is used to load informations about the current object.
        /// </summary>
        protected virtual Task Load()
        {
            // The default does nothing. Faults from an override turn LoadTask's result to false.
            return Task.CompletedTask;
        }

        public virtual Task PostLoad()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// This method gets called when the view model is reopened from stack.
        /// </summary>
        public virtual Task Reload()
        {
            return Task.CompletedTask;
        }
        #endregion
        
        #region logging
        /// <summary>
        /// Any exception from CreateSections or from the conversion is reported with the type name
        /// and passed to OnCreateSectionsFailed, and Sections keeps its previous value. A null list
        /// from CreateSections sets Sections to null.
        /// </summary>
        protected virtual void DoCreateSections(ISectionViewModel svm)
        {
            try
            {
                svm.Sections = ToObservableCollection(svm.CreateSections());
            }
            catch (Exception e)
            {
                Modules.AppCenter?.TrackError(e, new Dictionary<string, string>() { { "VmName",  GetType().Name} });
                OnCreateSectionsFailed(e);
            }
        }

        protected virtual void OnCreateSectionsFailed(Exception ex)
        {

        }
        
        /// <summary>
        /// Every exception raised while building the key or logging is swallowed. A null key from
        /// GenerateNeedsDisplayKey throws inside LogNeedsDisplay and is caught here, so nothing is
        /// logged.
        /// </summary>
        public override void ViewAppeared()
        {
            base.ViewAppeared();

            try
            {
                var key = GenerateNeedsDisplayKey();
                var tabAttribute = GetType().GetTabViewModelAttribute();
                if (tabAttribute == null)
                {
                    LogNeedsDisplay(key);
                }
                else
                {
                    // A view model tagged as a tab is logged only when it is the selected tab of a
                    // matching container that is itself displayed.
                    var needsLogging = CheckIfTabViewModelNeedsLogging(tabAttribute, this);

                    if (needsLogging)
                    {
                        LogNeedsDisplay(key);
                    }
                }
            }
            catch
            {
                // nothing to do
            }
        }

        /// <summary>
        /// Example: an instance of Zaldenia.Core.ViewModels.Orders.OrderDetailViewModel whose
        /// CurrentItem is an IListItem of type Order with Id 5 gives "Orders.OrderDetailViewModel -
        /// Order_5", which becomes "Orders_OrderDetailViewModel - Order_5" after the dot
        /// replacement. Any exception returns null.
        /// </summary>
        protected virtual string GenerateNeedsDisplayKey()
        {
            try
            {
                var typeName = GetType().FullName;
                var key = typeName.Substring(typeName.IndexOf(ViewModels) + ViewModels.Length + 1);

                if (this is IDetailViewModel detailViewModel)
                {
                    // CurrentItem is found by property name through reflection; when there is no
                    // such property or its value is null, the key stays the bare type path.
                    var currentItem = detailViewModel.GetType().GetProperties()
                                                     .FirstOrDefault(i => i.Name == "CurrentItem")?
                                                     .GetValue(detailViewModel);

                    if (currentItem is IListItem listItem)
                    {
                        key = key + " - " + listItem.GetType().Name + "_" + listItem.Id;
                        if (currentItem is IEntity entity)
                        {
                            key = key + " (internal: " + TryGetEntityKey(entity) + ")";
                        }
                    }
                    else if (currentItem is IEntity itemEntity)
                    {
                        key = key + " - " + itemEntity.GetType().Name + "_" + TryGetEntityKey(itemEntity);
                    }
                }

                // Dots are replaced after the item parts are appended, so dots inside ids and
                // entity keys are replaced as well.
                key = key.Replace(".", "_");
                return key;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Takes the readable and writable property whose lowercase name contains "id", preferring
        /// the shortest name and then alphabetical order. For an entity with Id, OrderId and Width,
        /// "Id" (two letters) wins over "Width" (five) and "OrderId" (seven). It returns null when
        /// no property matches or the value is null.
        /// </summary>
        protected string TryGetEntityKey(IEntity entity)
        {
            return entity.GetType().GetProperties()
                         .Where(i => i.CanRead && i.CanWrite && i.Name.ToLower().Contains("id"))
                         .OrderBy(i => i.Name.Length)
                         .ThenBy(i => i.Name)
                         .FirstOrDefault()?
                         .GetValue(entity)?
                         .ToString();
        }

        protected virtual void LogNeedsDisplay(string key)
        {
            // "ViewModel" is removed after the dots are replaced, so "Orders_OrderDetailViewModel"
            // is logged as "Orders_OrderDetail".
            LogController.Log(this, key.Replace("ViewModel", ""), null, LogType.NeedsDisplay);
        }

        /// <summary>
        /// Searches the main stack, the tab list and every tab stack for a tab view model in the
        /// same group whose selected tab is this exact instance. If that container is tagged as a
        /// tab too, it recurses with the container's attribute. The result is true only when the
        /// chain ends at an untagged container, and false as soon as one level has no selecting
        /// container.
        /// </summary>
        protected virtual bool CheckIfTabViewModelNeedsLogging(TabViewModelAttribute tabAttribute, IMvxViewModel viewModel)
        {
            var navigationService = Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>();
            var tabViewModel = navigationService.Stack
                                                .Concat<IMvxViewModel>(navigationService.TabList)
                                                .Concat(navigationService.TabStacks.SelectMany(q => q.Value))
                                                .FirstOrDefault(q => q is ITabViewModel tvm
                                                                     && tvm.GroupName == tabAttribute.GroupName
                                                                     && ReferenceEquals(tvm.SelectedTab, viewModel));

            var parentTabAttribute = tabViewModel != null ? tabViewModel.GetType().GetTabViewModelAttribute() : null;
            if (parentTabAttribute != null)
                return CheckIfTabViewModelNeedsLogging(parentTabAttribute, tabViewModel);

            return tabViewModel != null;
        }

        /// <summary>
        /// Null passes through as null instead of becoming an empty collection.
        /// </summary>
        protected virtual ObservableCollection<IListItem> ToObservableCollection(IEnumerable<IListItem> items)
        {
            if (items == null)
                return null;

            return Extensions.ToObservableCollection(items);
        }
        #endregion

        #region commands
        [Translate("Common_Close")]
        public string T_Close { get; private set; }

        private ZaldeniaCommand c_Close;
        /// <summary>
        /// Created on first read with the Text that T_Close holds at that moment; later changes to
        /// T_Close do not reach an existing command. A derived class can replace it through the
        /// protected setter.
        /// </summary>
        public ZaldeniaCommand C_Close
        {
            get => c_Close ?? (C_Close = new ZaldeniaCommand((p) => { GoBack(); }) { Text = T_Close });
            protected set => c_Close = value;
        }

        protected virtual void CreateCommands()
        {
        }
        #endregion
        
        #region navigation
        private string _title;
        public string Title
        {
            get => _title;
            protected set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }
        
        protected internal virtual bool SupportsBackStack()
        {
            return true;
        }
        
        protected internal virtual bool CanClose()
        {
            return true;
        }

        /// <summary>
        /// Blocks the calling thread until the navigation task completes. The other typed and tab
        /// navigation helpers below block the same way.
        /// </summary>
        protected void Navigate<TViewModelType>() where TViewModelType : IMvxViewModel
        {
            NavigationService.Navigate<TViewModelType>().Wait();
        }

        protected void Navigate<TViewModelType, TParameterType>(TParameterType parameter) where TViewModelType : IMvxViewModel<TParameterType>
        {
            NavigationService.Navigate<TViewModelType, TParameterType>(parameter).Wait();
        }
        
        /// <summary>
        /// Passes this view model as the source, so the navigation service can resolve the tab
        /// context it belongs to.
        /// </summary>
        protected void NavigateInTab(IMvxViewModel viewModel)
            => NavigationService.Navigate(this, viewModel).Wait();
        
        protected void NavigateInTab<TParameterType>(IMvxViewModel<TParameterType> viewModel, TParameterType parameter)
            => NavigationService.Navigate(this, viewModel, parameter).Wait();

        protected void Navigate(Type vmType)
        {
            Navigate(vmType, null);
        }

        /// <summary>
        /// Without a parameter it uses untyped navigation and waits. With one, it gets the generic
        /// navigation method through reflection and invokes it with the parameter followed by two
        /// nulls; the returned value is discarded, so this branch does not wait.
        /// </summary>
        protected void Navigate(Type vmType, object parameter)
        {
            if (parameter == null)
                NavigationService.Navigate(vmType).Wait();
            else
            {
                MethodInfo mi = NavigationService.GetNavigationMethodInfoWithParameter(vmType, parameter);
                mi.Invoke(NavigationService, new object[] { parameter, null, null });
            }
        }

        protected virtual void GoBack()
        {
            // Closes this instance; the generic overload below closes by view model type instead.
            NavigationService.Close(this);
        }
        
        protected virtual void GoBack<TViewModel>() where TViewModel : Zaldenia.Core.Common.Contracts.IViewModel, IMvxViewModel
        {
            Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>().Close<TViewModel>();
        }
        
        #endregion

        #region dialogs
        protected void RaiseDialog(string title, string body, params ZaldeniaCommand[] commands)
        {
            RaiseDialog(title, body, ButtonOrientation.Horizontal, commands);
        }

        /// <summary>
        /// Chooses the dialog constructor by command count: zero shows the close command alone (its
        /// getter creates it, so it is never null), one and two use the dedicated constructors, and
        /// more than two force vertical buttons whatever orientation was passed. For example, three
        /// pick sources plus Cancel make four commands and a vertical dialog.
        /// </summary>
        protected void RaiseDialog(string title, string body, ButtonOrientation buttonOrientation = ButtonOrientation.Horizontal, params ZaldeniaCommand[] commands)
        {
            if (commands.Length == 0 && C_Close != null)
            {
                NavigationService.Navigate(new DialogViewModel(title, body, buttonOrientation, C_Close)).Wait();
            }
            else if (commands.Length == 1)
            {
                NavigationService.Navigate(new DialogViewModel(title, body, buttonOrientation, commands.First())).Wait();
            }
            else if (commands.Length == 2)
            {
                NavigationService.Navigate(new DialogViewModel(title, body, buttonOrientation, commands.First(), commands.Last())).Wait();
            }
            else if (commands.Length > 2)
            {
                NavigationService.Navigate(new DialogViewModel(title, body, ButtonOrientation.Vertical, commands)).Wait();
            }
        }

        protected void RaiseDialog(object customDialogType, ViewModel viewModel)
        {
            NavigationService.Navigate(viewModel).Wait();
        }

        /// <summary>
        /// Image needs the camera. Video needs storage on Android below 13 and photo access on iOS
        /// below 14. Service needs storage on Android below 13. Example: Image with Video on
        /// Android 12 yields Camera and WriteExternalStorage, while on Android 13 it yields Camera
        /// alone.
        /// </summary>
        protected virtual PermissionType CheckNeededPermissions(MediaPickType allowedTypes)
        {
            var types = PermissionType.None;

            if (allowedTypes.HasFlag(MediaPickType.Image))
                types |= PermissionType.Camera;
            if (allowedTypes.HasFlag(MediaPickType.Video))
            {
                if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major < 13)
                    types |= PermissionType.WriteExternalStorage;

                if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Version.Major < 14)
                    types |= PermissionType.Photos;
            }

            if (allowedTypes.HasFlag(MediaPickType.Service) && (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major < 13))
                types |= PermissionType.WriteExternalStorage;

            return types;
        }

        /// <summary>
        /// Maps granted permissions back to usable sources. Video is usable without permission on
        /// Android 13+ or iOS 14+. Service is accepted on Android 11 and above without storage
        /// permission, and always on iOS. Because &amp;&amp; binds tighter than ||, each platform
        /// clause is a separate alternative.
        /// </summary>
        protected virtual MediaPickType CheckGivenPermissions(MediaPickType allowedTypes, PermissionType givenPermissions)
        {
            var types = MediaPickType.None;

            if (allowedTypes.HasFlag(MediaPickType.Image) && givenPermissions.HasFlag(PermissionType.Camera))
            {
                types |= MediaPickType.Image;
            }

            if (allowedTypes.HasFlag(MediaPickType.Video))
            {
                if (DeviceInfo.Platform == DevicePlatform.Android && (DeviceInfo.Version.Major >= 13 || givenPermissions.HasFlag(PermissionType.WriteExternalStorage)) ||
                    DeviceInfo.Platform == DevicePlatform.iOS && (DeviceInfo.Version.Major >= 14 || givenPermissions.HasFlag(PermissionType.Photos)))
                {
                    types |= MediaPickType.Video;
                }
            }

            if (allowedTypes.HasFlag(MediaPickType.Service) && (DeviceInfo.Platform == DevicePlatform.Android && (DeviceInfo.Version.Major >= 11 || givenPermissions.HasFlag(PermissionType.WriteExternalStorage)) ||
                                                                DeviceInfo.Platform == DevicePlatform.iOS))
                types |= MediaPickType.Service;

            return types;
        }

        /// <summary>
        /// When nothing needs requesting, the callback runs at once; otherwise the interactions
        /// service requests the permissions and later calls ReceivedPermission with the granted
        /// set. If no source is usable, a dialog offers Close and Open Settings; if any is,
        /// PickMedia is called with only those sources.
        /// </summary>
        public void PickMediaWithPermission(
            string title, string body, string[] mimeTypes, MediaPickType allowedTypes,
            Action<MediaInteractionPickedEventArgs> onSuccess,
            bool showCancelButton = true, bool useFrontCamera = false,
            Action onReRequestPermission = null, int selectionLimit = 1, Action<Exception> onFailed = null)
        {
            var permissionTypes = CheckNeededPermissions(allowedTypes);

            if (permissionTypes == PermissionType.None)
                ReceivedPermission(permissionTypes);
            else
                Modules.DependencyResolver.Resolve<IInteractionsService>().RequestPermission(this, new RequestPermissionEventArgs()
                                                                                            {
                                                                                                Callback = ReceivedPermission,
                                                                                                OnReRequestPermission = onReRequestPermission,
                                                                                                PermissionTypes = permissionTypes
                                                                                            });

            return;

            void ReceivedPermission(PermissionType type)
            {
                var givenPermissionTypes = CheckGivenPermissions(allowedTypes, type);
                if (givenPermissionTypes == MediaPickType.None)
                {
                    RaiseDialog(Extensions.Translate("Common_MediaPickPermissionRequired_Title"), Extensions.Translate("Common_MediaPickPermissionRequired_Body"),
                                new DialogCancelCommand(null) {Text = Extensions.Translate("Common_Close")},
                                new ZaldeniaCommand(p => { PlatformService.OpenAppSettings(); }) {Text = Extensions.Translate("Common_OpenSettings")});
                }
                else
                    PickMedia(title, body, mimeTypes, givenPermissionTypes, onSuccess, showCancelButton: showCancelButton,
                              useFrontCamera: useFrontCamera, selectionLimit: selectionLimit, onFailed: onFailed);
            }
        }
        
        /// <summary>
        /// Cancel buttons are built as dialog cancel commands, the rest as plain commands;
        /// overrides can vary them by source type.
        /// </summary>
        protected virtual ZaldeniaCommand GetPickMediaCommand(MediaPickType type, Action<object> execute, string text, bool isCancelCommand = false)
        {
            return isCancelCommand
                       ? new DialogCancelCommand(execute) {Text = text}
                       : new ZaldeniaCommand(execute) {Text = text};
        }

        /// <summary>
        /// Builds one command per allowed source, each of which asks the interactions service to
        /// pick from that single source with the same options.
        /// </summary>
        public void PickMedia(string title, string body, string[] mimeTypes, MediaPickType allowedTypes,
                              Action<MediaInteractionPickedEventArgs> onSuccess,
                              bool showCancelButton = true, bool useFrontCamera = false, int selectionLimit = 1,
                              Action<Exception> onFailed = null)
        {
            var allowPhoto = allowedTypes.HasFlag(MediaPickType.Image);
            var allowVideo = allowedTypes.HasFlag(MediaPickType.Video);
            var allowFile = allowedTypes.HasFlag(MediaPickType.Service);

            var commands = new List<ZaldeniaCommand>();
            if (allowPhoto)
            {
                commands.Add(GetPickMediaCommand(MediaPickType.Image, arg => Modules.DependencyResolver.Resolve<IInteractionsService>().PickMedia(this, title, body, mimeTypes, MediaPickType.Image, onSuccess, showCancelButton, useFrontCamera, selectionLimit, onFailed), Extensions.Translate("Common_Camera")));
            }

            if (allowVideo)
            {
                commands.Add(GetPickMediaCommand(MediaPickType.Video, arg => Modules.DependencyResolver.Resolve<IInteractionsService>().PickMedia(this, title, body, mimeTypes, MediaPickType.Video, onSuccess, showCancelButton, useFrontCamera, selectionLimit, onFailed), Extensions.Translate("Common_Library")));
            }

            if (allowFile)
            {
                commands.Add(GetPickMediaCommand(MediaPickType.Service, arg => Modules.DependencyResolver.Resolve<IInteractionsService>().PickMedia(this, title, body, mimeTypes, MediaPickType.Service, onSuccess, showCancelButton, useFrontCamera, selectionLimit, onFailed), Extensions.Translate("Common_Service")));
            }

            // A single source runs at once with no dialog. Zero or several sources fall through to
            // a dialog to which Cancel is added; with no sources that dialog shows Cancel only.
            if (commands.Count == 1)
                commands.First().Execute();
            else
            {
                commands.Add(GetPickMediaCommand(MediaPickType.None, null, Extensions.Translate("Common_Cancel"), isCancelCommand: true));
                commands = OrderPickMediaCommands(commands);
                RaiseDialog(title, body, ButtonOrientation.Vertical, commands.ToArray());
            }
        }

        protected virtual List<ZaldeniaCommand> OrderPickMediaCommands(List<ZaldeniaCommand> dialogCommands)
        {
            // The default keeps the build order: camera, library, service, then cancel.
            return dialogCommands;
        }
        #endregion
    }
}
