/*
 * Extends the MvvmCross navigation service with the open view model stack, the tab list and
 * per-tab stacks, lookup of open view models by type, navigation that names the sending view
 * model, closing by type or the current one, and stack clearing. TabViewModelAttribute uses
 * TabList and Close to find duplicate tab view models and close them.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zaldenia.Core.Attributes;
using MvvmCross.Navigation;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace Zaldenia.Core.Services
{
    public interface IZaldeniaNavigationService : IMvxNavigationService
    {
        IMvxViewModel[] Stack { get; }
        IMvxViewModel[] TabList { get; }
        Dictionary<string, IMvxViewModel[]> TabStacks { get; }

        IMvxViewModel GetViewModel(Type viewModelType);
        TViewModel GetViewModel<TViewModel>() where TViewModel : class, IMvxViewModel;
        IEnumerable<TViewModel> GetViewModels<TViewModel>() where TViewModel : class, IMvxViewModel;
        IEnumerable<IMvxViewModel> GetViewModels(Type vmType);

        /// <summary>
        /// The sender overloads name which open view model starts the navigation, in addition to
        /// the target and optional presentation bundle.
        /// </summary>
        Task<bool> Navigate(IMvxViewModel sender, IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken));

        Task<bool> Navigate<TParameter>(IMvxViewModel sender, IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken));

        Task<bool> Close<TViewModel>() where TViewModel : IMvxViewModel;

        Task<bool> Close();

        void ClearStack();
        /// <summary>
        /// The tab to clear is identified by its TabViewModelAttribute rather than by a view model
        /// instance.
        /// </summary>
        Task ClearTabStack(TabViewModelAttribute attribute);
        Task ClearStackAndContinueWith(Func<Task> task);
        /// <summary>
        /// Lets callers check by type whether a view model may be closed before calling Close.
        /// </summary>
        bool CanClose(Type vmType);
        bool CanClose<TViewModel>() where TViewModel : IMvxViewModel;
    }
}
