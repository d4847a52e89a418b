/*
 * Starts a bare Zaldenia app under MvvmCross for tests. TestSetup builds TestApp with the chosen
 * modules and TestPresenter, runs the app start, and waits until TestSplashViewModel has navigated
 * on. TestPresenter performs the view lifecycle calls itself instead of showing views, and
 * RecordingAppCenter collects the errors and events it is handed. Static fields carry test state
 * into objects the framework creates, and the assembly runs tests one at a time, so no two tests
 * set them at once.
 */
using System.Reflection;
using MvvmCross.Core;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Zaldenia.Core;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.ViewModels;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Zaldenia.Tests;

/// <summary>
/// The translation record type TestApp is built with: one text per key and language code.
/// </summary>
public class Translation : IEntity, ITranslation
{
    public string Key { get; set; }
    public string LanguageCode { get; set; }
    public string Value { get; set; }
}

public class TestCoreConfigurationAttribute : CoreConfigurationAttribute
{
    /// <summary>
    /// Read each time through LanguageIdRetriever, so a test can change the language after the
    /// attribute exists; it defaults to "nl".
    /// </summary>
    public static string Language = "nl";
    public TestCoreConfigurationAttribute() => LanguageIdRetriever = () => Language;
}

/// <summary>An app as Talralin builds it: a splash view model, translations and the modules it lists.</summary>
[TestCoreConfiguration]
public class TestApp : BaseApplication<TestSplashViewModel, Translation>
{
    /// <summary>
    /// Set by TestSetup.Start before the setup is created, because GetModuleTypes reads it when the
    /// app loads its modules.
    /// </summary>
    public static Type[] ModuleTypes = [];
    protected override Type[] GetModuleTypes() => ModuleTypes;
    protected override Assembly GetCoreAssembly() => typeof(TestApp).Assembly;
    public override bool ShouldLoadLocalTranslations => true;
}

public class TestSplashViewModel : SplashViewModel
{
    /// <summary>
    /// Replaced at each start. TrySetResult keeps a second navigation from throwing, and the result
    /// records whether the modules had loaded successfully by then.
    /// </summary>
    public static TaskCompletionSource<bool> Navigated = new();
    protected override void DoNavigate() => Navigated.TrySetResult(GetService<IZaldeniaApplication>().ModulesTask.IsCompletedSuccessfully);
}

/// <summary>Plays the views: a shown view model is created, appears and is kept until it is closed.</summary>
public class TestPresenter : MvxViewPresenter
{
    public List<IMvxViewModel> Shown { get; } = [];

    /// <summary>
    /// Handles instance requests only; any other request kind throws an InvalidCastException. The
    /// view model is kept in Shown, then gets created, appearing and appeared, in that order.
    /// </summary>
    public override Task<bool> Show(MvxViewModelRequest request)
    {
        var viewModel = ((MvxViewModelInstanceRequest)request).ViewModelInstance;
        Shown.Add(viewModel);
        viewModel.ViewCreated();
        viewModel.ViewAppearing();
        viewModel.ViewAppeared();
        return Task.FromResult(true);
    }

    /// <summary>
    /// Returns false for a view model that was never shown or is already closed.
    /// </summary>
    public override Task<bool> Close(IMvxViewModel viewModel)
    {
        viewModel.ViewDestroy();
        return Task.FromResult(Shown.Remove(viewModel));
    }
}

public class TestSetup : MvxSetup
{
    public TestPresenter Presenter { get; } = new();
    protected override IMvxApplication CreateApp() => new TestApp();
    protected override IMvxViewPresenter CreateViewPresenter() => Presenter;

    /// <summary>Starts the app as the platform does and waits until the splash view model has navigated on.</summary>
    public static async Task<TestSetup> Start(params Type[] modules)
    {
        // Both statics must be set before Initialize, which creates the app and, through it, the
        // splash view model.
        TestApp.ModuleTypes = modules;
        TestSplashViewModel.Navigated = new();
        var setup = new TestSetup();
        setup.Initialize();
        await MvvmCross.Mvx.IoCProvider.Resolve<IMvxAppStart>().StartAsync();
        // Fails when the modules did not load successfully, and throws TimeoutException if the
        // splash has not navigated within 10 seconds.
        Xunit.Assert.True(await TestSplashViewModel.Navigated.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        return setup;
    }
}

/// <summary>A module in the AppCenter role that records what it is handed.</summary>
public class RecordingAppCenter : Zaldenia.Core.DL.Contracts.IAppCenterModule
{
    public List<Exception> Errors { get; } = [];
    public List<string> Events { get; } = [];

    /// <summary>
    /// Loading and unloading succeed at once without doing anything.
    /// </summary>
    public Task<bool> TryLoad(Assembly coreAssembly, Zaldenia.Core.Controllers.Contracts.IDependencyResolver dependencyResolver) => Task.FromResult(true);
    public Task<bool> TryUnload() => Task.FromResult(true);
    /// <summary>
    /// Every tracking overload records only the exception or the event name; level, properties and
    /// attachments are dropped.
    /// </summary>
    public void TrackError(Exception exception, IDictionary<string, string> properties = null, params object[] attachments) => Errors.Add(exception);
    public void TrackEvent(string eventName, IDictionary<string, string> properties = null, params object[] attachments) => Events.Add(eventName);
    public void TrackError(Exception exception, Zaldenia.Core.Common.LogLevel logLevel, IDictionary<string, string> properties = null, params object[] attachments) => Errors.Add(exception);
    public void TrackEvent(string eventName, Zaldenia.Core.Common.LogLevel logLevel, IDictionary<string, string> properties = null, params object[] attachments) => Events.Add(eventName);
}
