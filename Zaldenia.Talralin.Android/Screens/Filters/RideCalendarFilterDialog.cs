/*
 * Declares the ride calendar filter dialog, which shares the month-picker dialog but uses a ride
 * view model.
 */
using Zaldenia.Talralin.Core.ViewModels.Filters;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Zaldenia.Talralin.Android.Screens.Filters
{
	[MvxDialogFragmentPresentation]
    public class RideCalendarFilterDialog : CalendarFilterDialog<RideCalendarFilterViewModel>
    {
    }
}
