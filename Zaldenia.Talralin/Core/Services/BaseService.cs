using MvvmCross;
using Zaldenia.Core.Services;
using Zaldenia.Core.Services.Contracts;
using Zaldenia.Talralin.Core.DAL;

namespace Zaldenia.Talralin.Core.Services;

/// <summary>Base of Talralin's services: the app's services and data at hand, and a hook for when the texts are there.</summary>
public abstract class BaseService : Zaldenia.Core.Services.BaseService, ITranslatable
{
    protected BaseService()
    {
        // Subscribes first, then calls at once if the texts are there already, so a service made
        // before or after loading gets the call. A derived override runs here, before its own
        // constructor body.
        TranslationService.OnInitialized += (sender, e) => OnTranslationsInitialized();
        if (TranslationService.IsInitialized)
            OnTranslationsInitialized();
    }

    protected T GetService<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

    /// <summary>Called once the app's texts have loaded, and again each time they load anew.</summary>
    protected virtual void OnTranslationsInitialized()
    {
    }

    /// <summary>
    /// Each of these is resolved anew on every read.
    /// </summary>
    protected ITranslationService TranslationService => GetService<ITranslationService>();

    protected ViewService ViewService => GetService<ViewService>();

    protected AppData AppData => GetService<AppData>();

    protected LoginData LoginData => GetService<LoginService>().LoginData;
}
