/*
 * A command that navigates to a fixed view model type through the MvvmCross navigation service. It
 * passes the execution parameter or, when that is null, the default given at construction.
 */
using Zaldenia.Core.Common;
using Zaldenia.Core.ViewModels;
using MvvmCross;
using MvvmCross.Navigation;

namespace Zaldenia.Core.Commands
{
    public class NavigateCommand<TViewModel> : ZaldeniaCommand where TViewModel : ViewModel
    {
        public object DefaultParam { get; }

        public NavigateCommand(object param = null) : base(null)
        {
            DefaultParam = param;
            _Execute = _DoExecute;
        }

        protected virtual void _DoExecute(object param)
        {
            if (param == null)
            {
                param = DefaultParam;
            }

            var navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
            if (param == null)
            {
                _ = navigationService.Navigate<TViewModel>();
            }
            else
            {
                // The generic Navigate overload is picked by reflection using the parameter's
                // runtime type; its two trailing arguments are passed as null.
                _ = navigationService.GetNavigationMethodInfoWithParameter(typeof(TViewModel), param).Invoke(navigationService, new[] { param, null, null });
            }
        }
    }
}
