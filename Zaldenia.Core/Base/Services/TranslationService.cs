/*
 * Finds the app's ITranslation implementation by reflection and uses the static Instance field of
 * TranslationController<T> for that type as the controller. Every translation call then delegates
 * to that controller. If the lookup fails, the error is logged and Controller stays null.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Controllers;
using Zaldenia.Core.Services;
using Zaldenia.Core.ViewModels;
using Mvx = MvvmCross.Mvx;

namespace Zaldenia.Core.Base.Services
{
    public class TranslationService : BaseService, ITranslationService
    {
        public ITranslationController Controller { get; }

        public TranslationService()
        {
            try
            {
                // The first type whose interfaces include ITranslation is chosen. With several
                // such types, the pick depends on the order in which the assemblies and types are
                // enumerated.
                var TranslateType = GetAllTypes().FirstOrDefault(i => i.ImplementedInterfaces.Any(q => q == typeof(ITranslation)))?.AsType();

                // Only a static field named Instance is found this way, not a property. If the
                // type is found but the field is not, Controller is null and no message is logged.
                var field = TranslateType == null ? null : typeof(TranslationController<>).MakeGenericType(TranslateType).GetTypeInfo().DeclaredFields.FirstOrDefault(i => i.IsStatic && i.Name == "Instance");

                Controller = field?.GetValue(null) as ITranslationController;
                if (TranslateType == null)
                    ZaldeniaCore.Log($"[ZaldeniaCore] -> Could not load translationController, Translate Type not found");
            }
            catch (Exception ex)
            {
                Modules.AppCenter?.TrackError(ex);
                ZaldeniaCore.Log($"[{nameof(TranslationService)}] -> Could not load translations {ex}");
            }
        }

        bool ITranslationService.IsInitialized => Controller.IsInitialized;

        event EventHandler<string> ITranslationService.OnUnknownTranslateFound
        {
            add { Controller.OnUnknownTranslateFound += value; }
            remove { Controller.OnUnknownTranslateFound -= value; }
        }

        public event EventHandler OnInitialized
        {
            add { Controller.OnInitialized += value; }
            remove { Controller.OnInitialized -= value; }
        }

        ITranslation[] ITranslationService.GetTranslations() => Controller.GetTranslations();
        Task ITranslationService.LoadLocalTranslations(string resourceName) => Controller.LoadLocalTranslations(resourceName);
        Task ITranslationService.LoadLocalTranslationsOnly(string resourceName) => Controller.LoadLocalTranslationsOnly(resourceName);
        /// <summary>
        /// Translate is the only member that tolerates a null Controller, returning the key itself.
        /// The other members throw NullReferenceException when it is null.
        /// </summary>
        string ITranslationService.Translate(string key, string languageCode) => Controller?.Translate(key, languageCode) ?? key;

        public void Reset() => Controller.Reset();

        public Task LoadLocalTranslationsOnly(ITranslation[] translates) => Controller.LoadLocalTranslationsOnly(translates);
    }
}
