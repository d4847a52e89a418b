/*
 * Exposes the application's translation controller through ITranslationService, forwarding calls
 * and event subscriptions to it. The controller is fetched once from IZaldeniaApplication in the
 * constructor; if that throws, the error is tracked and logged and Controller stays null.
 */
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Controllers;
using MvvmCross;

namespace Zaldenia.Core.Services
{
    public class TranslationService : BaseService, ITranslationService
    {
        public ITranslationController Controller { get; }
        public TranslationService()
        {
            try 
            {
                Controller = Mvx.IoCProvider.Resolve<IZaldeniaApplication>().TranslationController;
            }
            catch (Exception e) 
            {
                Modules.AppCenter?.TrackError(e);
                ZaldeniaCore.Log($"[{nameof(TranslationService)}] -> Could not load translations {e}");
            }
        }


        /// <summary>
        /// Explicitly implemented members are reachable only through an ITranslationService
        /// reference, while the array overload of LoadLocalTranslationsOnly, Reset and
        /// OnInitialized are also public on the class.
        /// </summary>
        bool ITranslationService.IsInitialized => Controller.IsInitialized;

        ITranslation[] ITranslationService.GetTranslations() => Controller.GetTranslations();
        Task ITranslationService.LoadLocalTranslations(string resourceName) => Controller.LoadLocalTranslations(resourceName);
        Task ITranslationService.LoadLocalTranslationsOnly(string resourceName) => Controller.LoadLocalTranslationsOnly(resourceName);
        public Task LoadLocalTranslationsOnly(ITranslation[] translates) => Controller.LoadLocalTranslationsOnly(translates);

        /// <summary>
        /// Falls back to the key itself when Controller is null or returns null, e.g.
        /// Translate("hello", "de") with no controller gives "hello".
        /// </summary>
        string ITranslationService.Translate(string key, string languageCode) => Controller?.Translate(key, languageCode) ?? key;

        /// <summary>
        /// Handlers are stored on the controller, not on this service, so they stay attached to the
        /// controller.
        /// </summary>
        public event EventHandler OnInitialized
        {
            add => Controller.OnInitialized += value;
            remove => Controller.OnInitialized -= value;
        }

        public void Reset() => Controller.Reset();

        event EventHandler<string> ITranslationService.OnUnknownTranslateFound
        {
            add => Controller.OnUnknownTranslateFound += value;
            remove => Controller.OnUnknownTranslateFound -= value;
        }
    }
}
