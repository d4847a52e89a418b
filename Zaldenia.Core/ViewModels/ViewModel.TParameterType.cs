/*
 * Generic view model taking a navigation parameter of TParameterType; Prepare does nothing unless
 * overridden.
 */
using MvvmCross.ViewModels;
using Zaldenia.Core.ViewModels.Contracts;

namespace Zaldenia.Core.ViewModels
{
    public class ViewModel<TParameterType> : ViewModel, IMvxViewModel<TParameterType>
    {
        public ViewModel()
        {
        }

        public virtual void Prepare(TParameterType parameter)
        {
        }
    }
}
