using MvvmCross.ViewModels;

namespace Zaldenia.Core.ViewModels
{
    public class ViewModel<TParameterType> : ViewModel, IMvxViewModel<TParameterType>
    {
        public virtual void Prepare(TParameterType parameter) { }
    }
}
