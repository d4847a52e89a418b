/*
 * Android entry for Talralin: the application class, its MvvmCross setup and a launcher splash
 * activity for SplashViewModel that shows a plain text label.
 */
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Zaldenia.Android.Base.Mvx.Lifecycle;
using Modules = Zaldenia.Core.Modules;
using Zaldenia.Talralin.Core;
using Zaldenia.Talralin.Core.ViewModels;

namespace Zaldenia.Talralin.Android;

/// <summary>
/// Label gives the name Android shows for the application.
/// </summary>
[Application(Label = "Talralin")]
public class MainApplication(IntPtr javaReference, JniHandleOwnership transfer) : BaseApplication<Setup, App>(javaReference, transfer)
{
    public override void OnCreate()
    {
        base.OnCreate();
        // the app's core assembly, not this one, holds its configuration, hub messages and templates
        Modules.DependencyResolver.SetCoreAssembly(typeof(App).Assembly);
    }

    /// <summary>Talralin uses no platform modules.</summary>
    public override Task LoadModules() => Task.CompletedTask;
}

/// <summary>
/// Adds nothing to BaseSetup&lt;App&gt;; the type argument names the core App.
/// </summary>
public class Setup : BaseSetup<App>;

/// <summary>
/// MainLauncher makes this the activity Android starts from the launcher.
/// </summary>
[Activity(MainLauncher = true)]
public class SplashActivity : BaseSplash<SplashViewModel>
{
    /// <summary>
    /// Returns null, so no view is handed over as the insets layout.
    /// </summary>
    protected override View InsetsLayout => null;

    /// <summary>
    /// The whole splash UI is a single TextView, built in code with no layout resource.
    /// </summary>
    protected override void CreateUi() => SetContentView(new TextView(this) { Text = "Talralin" });
}
