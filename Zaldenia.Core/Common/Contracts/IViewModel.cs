using System.Threading.Tasks;
using System;
using System.ComponentModel;

namespace Zaldenia.Core.Common.Contracts
{
    #region IViewModel

    /// <summary>
    ///     Opis interfejsa IViewModel
    /// </summary>
    public interface IViewModel
    {
        #region Properties

        /// <summary>
        ///     Indicate if viewModel is loading
        /// </summary>
        bool IsLoading { get; set; }

        /// <summary>
        /// Exposed as a task so callers can await loading; the meaning of the bool result is left
        /// to implementers.
        /// </summary>
        Task<bool> LoadTask { get; }

        /// <summary>
        ///     Name of viewModel
        /// </summary>
        string Title { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Declared here so code holding only an IViewModel can subscribe to property changes. An
        /// implementation of INotifyPropertyChanged satisfies this member.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Prepare view and then navigate to it
        /// </summary>
        /// <typeparam name="TViewType">View Type</typeparam>
        /// <typeparam name="TViewModelType">ViewModel type</typeparam>
        /// <param name="Parameter">Navigation parameter</param>
        /// <param name="SourceType">if we want to make navigation queue</param>
        /// <param name="NavigationActions">Delegate executed after navigation</param>
        void Navigate<TViewType, TViewModelType>(object Parameter = null, object SourceType = null,
            object NavigationActions = null) where TViewModelType : IViewModel, new();

        /// <summary>
        ///     Load data from API
        /// </summary>
        Task PostLoad();

        /// <summary>
        ///     Reload data from API
        /// </summary>
        Task Reload();

        #endregion
    }

    #endregion
}
