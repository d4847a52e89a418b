using MvvmCross.ViewModels;
using Zaldenia.Core.ViewModels;

namespace Zaldenia.Talralin.Core.ViewModels;

/// <summary>Base of Talralin's view models.</summary>
public abstract class AppViewModel : ViewModel;

/// <summary>A Talralin view model opened with a parameter.</summary>
public abstract class AppViewModel<TParameter> : AppViewModel, IMvxViewModel<TParameter>
{
    /// <summary>
    /// Does nothing by default; override it to keep the parameter.
    /// </summary>
    public virtual void Prepare(TParameter parameter)
    {
    }
}
