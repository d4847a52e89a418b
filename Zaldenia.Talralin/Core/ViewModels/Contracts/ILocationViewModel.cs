/*
 * An MvvmCross view model with a void callback for a location permission update.
 */
using MvvmCross.ViewModels;

namespace Zaldenia.Talralin.Core.ViewModels.Contracts;

public interface ILocationViewModel : IMvxViewModel
{
    void OnUpdateLocationPermission();
}
