using System;
using System.Threading.Tasks;
using Zaldenia.Core.Controllers;

namespace Zaldenia.Core
{
    public interface IZaldeniaApplication
    {
        // Summary:
        //     Determines if the app is currently holding data.
        bool HasData { get; }

        // Summary:
        //     Removes all cached data that app uses during runtimes.
        Task ClearCacheData();

        // Summary:
        //     main task for initlizing modules that run during the application.
        //
        // Remarks:
        //     Enables to wait for all initlized modules, to complete.
        Task ModulesTask { get; }

        // Summary:
        //     Navigates directly to the SplashViewModel
        Task NavigateToSplash();

        /// <summary>
        /// Gives the splash view model as a type, not an instance.
        /// </summary>
        System.Type GetSplashVmType();

        /// <summary>
        /// Single translation controller exposed through the application contract.
        /// </summary>
        ITranslationController TranslationController { get; }
    }
}
