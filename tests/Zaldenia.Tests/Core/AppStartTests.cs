/*
 * Tests app start and core services through TestSetup, which starts the app with the given module
 * types and records what its presenter shows. The small types at the top are app-side pieces: a
 * plain view model, a view model with a parameter, a CMS module whose attribute names the file
 * database, and a view model whose load fails. The tests cover service registration, module and
 * database loading, translations, logging to app center modules, navigation, dialogs and failing
 * loads.
 */
using MvvmCross;
using Zaldenia.Core;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.BL;
using Zaldenia.Core.Commands;
using Zaldenia.Core.Controllers;
using Zaldenia.Core.DL;
using Zaldenia.Core.Services;
using Zaldenia.Core.ViewModels;
using Xunit;

namespace Zaldenia.Tests.Core;

public class PageViewModel : ViewModel;

public class ParameterViewModel : ViewModel<string>
{
    public string Parameter { get; private set; }
    /// <summary>
    /// Navigation calls this with the argument given to Navigate&lt;ParameterViewModel, string&gt;.
    /// </summary>
    public override void Prepare(string parameter) => Parameter = parameter;
}

public class ClubCmsConfigurationAttribute : BaseCmsConfigurationAttribute;

/// <summary>An app's CMS module whose configuration names the file store as its database.</summary>
[ClubCmsConfiguration(DatabaseType = typeof(FileBaseDatabase))]
public class ClubCms : BaseCmsModule<ClubCmsConfigurationAttribute>
{
    /// <summary>
    /// No sync work; only the database choice is under test.
    /// </summary>
    public override Task DoSyncCms() => Task.CompletedTask;
}

public class FailingLoadViewModel : ViewModel
{
    /// <summary>
    /// The failed-load test expects LoadTask to complete with false when Load throws.
    /// </summary>
    protected override Task Load() => throw new InvalidOperationException("rides not loaded");
}

public class AppStartTests
{
    [Fact]
    public async Task App_start_registers_services_loads_modules_and_leaves_the_splash()
    {
        var setup = await TestSetup.Start(typeof(RecordingAppCenter));

        Assert.IsType<InteractionService>(Mvx.IoCProvider.Resolve<IInteractionsService>());
        Assert.Contains(typeof(ZaldeniaCore).Assembly, Modules.LoadedAssemblies);
        Assert.Contains(typeof(RecordingAppCenter).Assembly, Modules.LoadedAssemblies);
        Assert.IsType<TestCoreConfigurationAttribute>(ZaldeniaCore.Configuration);
        // The splash is the first thing shown, so start-up navigation went through the presenter.
        Assert.IsType<TestSplashViewModel>(setup.Presenter.Shown[0]);
    }

    [Fact]
    public async Task A_cms_module_loads_the_database_its_configuration_names()
    {
        await TestSetup.Start(typeof(ClubCms));

        Assert.IsType<FileBaseDatabase>(Modules.Database);
    }

    [Fact]
    public async Task Translations_come_from_the_embedded_file_in_the_current_language()
    {
        var setup = await TestSetup.Start();
        var unknown = new List<string>();
        Mvx.IoCProvider.Resolve<ITranslationService>().OnUnknownTranslateFound += (s, key) => unknown.Add(key);
        // IsDebug is static, so it is reset in finally to keep other tests unaffected.
        Modules.IsDebug = true;
        try
        {
            // Without a language argument the current language's text is used, while "en" selects
            // the English one. A missing key returns itself and is reported exactly once.
            Assert.Equal("Sluiten", "Common_Close".Translate());
            Assert.Equal("Close", "Common_Close".Translate("en"));
            Assert.Equal("Sluiten", ((ViewModel)setup.Presenter.Shown[0]).C_Close.Text);
            Assert.Equal("Missing_Key", "Missing_Key".Translate());
            Assert.Equal(["Missing_Key"], unknown);
        }
        finally
        {
            Modules.IsDebug = false;
        }
    }

    [Fact]
    public async Task Logged_events_and_errors_reach_the_app_center_modules()
    {
        await TestSetup.Start(typeof(RecordingAppCenter));
        var appCenter = Modules.GetModule<RecordingAppCenter>();
        var error = new InvalidOperationException("sync failed");

        // Events sent through LogController and errors sent through Modules.LogService both reach
        // RecordingAppCenter.
        LogController.Log(this, "Ride_Opened", null, LogType.Event);
        Modules.LogService.Log(this, "Sync", error, LogType.Error);

        Assert.Contains("Ride_Opened", appCenter.Events);
        Assert.Same(error, appCenter.Errors.Last());
    }

    [Fact]
    public async Task Navigation_shows_closes_and_clears_the_stack_but_keeps_the_splash()
    {
        var setup = await TestSetup.Start();
        var navigation = Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>();

        Assert.True(await navigation.Navigate<PageViewModel>());
        Assert.True(await navigation.Navigate<ParameterViewModel, string>("ride-7"));
        var page = navigation.GetViewModel<PageViewModel>();
        Assert.Equal("ride-7", navigation.GetViewModel<ParameterViewModel>().Parameter);
        Assert.Contains(page, setup.Presenter.Shown);

        // Closing removes the view model from the stack, so looking it up again gives null.
        Assert.True(await navigation.Close(navigation.GetViewModel<ParameterViewModel>()));
        Assert.Null(navigation.GetViewModel<ParameterViewModel>());

        navigation.ClearStack();
        // ClearStack leaves the splash as the only entry.
        Assert.IsType<TestSplashViewModel>(Assert.Single(navigation.Stack));
    }

    [Fact]
    public async Task A_raised_dialog_is_shown_and_its_commands_run()
    {
        var setup = await TestSetup.Start();
        var ran = false;

        Mvx.IoCProvider.Resolve<IDialogService>().RaiseDialog("Title", "Body", new ZaldeniaCommand(p => ran = true) { Text = "Ok" });

        // The dialog is shown asynchronously, so the test polls for it.
        var dialog = await Wait.For(() => setup.Presenter.Shown.OfType<DialogViewModel>().FirstOrDefault());
        Assert.Equal(("Title", "Body"), (dialog.Title, dialog.Body));
        dialog.Commands.Single().Execute();
        Assert.True(ran);
    }

    [Fact]
    public async Task A_failed_load_gives_a_load_task_that_says_so()
    {
        await TestSetup.Start();
        var navigation = Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>();

        Assert.True(await navigation.Navigate<FailingLoadViewModel>());

        Assert.False(await navigation.GetViewModel<FailingLoadViewModel>().LoadTask);
    }

    [Fact]
    public async Task Navigating_by_path_waits_until_the_open_dialog_is_closed()
    {
        var setup = await TestSetup.Start();
        var navigation = Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>();
        Mvx.IoCProvider.Resolve<IDialogService>().RaiseDialog("Title", "Body");
        var dialog = await Wait.For(() => setup.Presenter.Shown.OfType<DialogViewModel>().FirstOrDefault());

        var navigating = navigation.Navigate("rides/7");
        // The path navigation stays pending while the dialog is open; the 300 ms pause shows it
        // does not finish on its own.
        await Task.Delay(300);
        Assert.False(navigating.IsCompleted);

        await navigation.Close(dialog);
        // Closing the dialog lets the navigation finish; the five-second limit turns a hang into a
        // failure.
        await navigating.WaitAsync(TimeSpan.FromSeconds(5));
    }
}
