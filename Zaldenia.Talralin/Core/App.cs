/*
 * Configures the Talralin app on the shared Zaldenia base. The attributes on App set the language
 * source, the SignalR hub address, GraphQL options with caching off, Firebase Analytics and
 * AppCenter, and GetModuleTypes names the four modules to load. RegisterSingletons puts the app's
 * APIs and services in the MvvmCross container, most of them lazily, and SplashViewModel is the
 * start view model. The three attribute classes defined here read their values from Settings or
 * LoginService through the lambdas and expressions they hold.
 */
using System.Globalization;
using System.Reflection;
using MvvmCross;
using Zaldenia.Core.AppCenter;
using Zaldenia.Core.AppCenter.Attributes;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.Firebase.Analytics;
using Zaldenia.Core.Firebase.Analytics.Attributes;
using Zaldenia.Core.GraphQl;
using Zaldenia.Core.GraphQl.Attributes;
using Zaldenia.Core.GraphQl.Common;
using Zaldenia.Core.GraphQl.SAL;
using Zaldenia.Core.SignalR;
using Zaldenia.Core.SignalR.Attributes;
using Zaldenia.Talralin.Core.DAL;
using Zaldenia.Talralin.Core.SAL;
using Zaldenia.Talralin.Core.SAL.Implementations;
using Zaldenia.Talralin.Core.Services;
using Zaldenia.Talralin.Core.Services.Contracts;
using Zaldenia.Talralin.Core.ViewModels;
using Zaldenia.Talralin.Server.Common;

namespace Zaldenia.Talralin.Core;

/// <summary>Talralin: its modules, services and APIs, and the splash that loads the signed-in member and connects to the hub.</summary>
[TalralinConfiguration]
[TalralinSignalRConfiguration(AttachLifeCycleEvents = true)]
[GraphQlConfiguration(JsonStyle = JsonStyle.CamelCase, IsCacheEnabled = false, AllowFileCache = false)]
[FirebaseAnalyticsConfiguration]
[TalralinAppcenterConfiguration]
public class App : Zaldenia.Core.BaseApplication<SplashViewModel, Translation>
{
    protected override Type[] GetModuleTypes() => [typeof(ZaldeniaAppCenter), typeof(GraphQl), typeof(ZaldeniaSignalR), typeof(ZaldeniaFirebaseAnalytics)];

    protected override Assembly GetCoreAssembly() => typeof(App).Assembly;

    public override bool ShouldLoadLocalTranslations => true;

    public override string DefaultLanguageCode => "en";

    protected override void RegisterSingletons()
    {
        // ServerUrl is joined directly to "graphql" here and to "hub" for SignalR, so it is
        // expected to end with a slash.
        RegisterLazy<IGraphQLClient>(() => new GraphQLClient(Settings.ServerUrl + "graphql"));
        RegisterLazy<IRidesApi, RidesApi>();
        // Strava and RWGPS share LinkedAccountApi; the LinkedAccountType passed in chooses the
        // account the server queries.
        RegisterLazy<IStravaApi>(() => new LinkedAccountApi(GetService<IGraphQLClient>(), LinkedAccountType.Strava));
        RegisterLazy<IRWGPSApi>(() => new LinkedAccountApi(GetService<IGraphQLClient>(), LinkedAccountType.RWGPS));

        Register<LoginService>();
        // LoginService is registered first, so that same instance also serves as
        // IAccountDataContainer.
        Register<IAccountDataContainer>(GetService<LoginService>());
        // CultureInfo is registered through a factory, so each resolve uses the language code
        // LoginService holds at that moment.
        Mvx.IoCProvider.RegisterType(() => CultureInfo.GetCultureInfo(GetService<LoginService>().LanguageCode));
        RegisterLazy<AppData>();
        RegisterLazy<ViewService>();
        RegisterLazy<RideService>();
        RegisterLazy<WelcomeService>();
        RegisterLazy<FirebaseService>();
        RegisterLazy<SignalRService>();
        RegisterLazy<ParticipateService>();
    }
}

/// <summary>Texts are in the signed-in member's language (LoginService.LanguageCode).</summary>
public class TalralinConfigurationAttribute : CoreConfigurationAttribute
{
    public TalralinConfigurationAttribute() => LanguageIdRetriever = () => Mvx.IoCProvider.Resolve<LoginService>().LanguageCode;
}

/// <summary>AppCenter's app secret is in the app's settings.</summary>
public class TalralinAppcenterConfigurationAttribute : AppcenterConfigurationAttribute
{
    public TalralinAppcenterConfigurationAttribute() => KeyFunc = () => Settings.AppCenterKey;
}

/// <summary>The hub is at the server's address in the app's settings.</summary>
public class TalralinSignalRConfigurationAttribute() : SignalRConfigurationAttribute(Settings.ServerUrl + "hub");
