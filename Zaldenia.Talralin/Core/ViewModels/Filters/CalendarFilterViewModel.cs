/*
 * A dialog that picks a date, starts from the date passed to Prepare and returns the selected date
 * as its result. Its two subclasses change only the title key.
 */
using MvvmCross.ViewModels;
using Zaldenia.Core;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.Commands;

namespace Zaldenia.Talralin.Core.ViewModels.Filters;

/// <summary>Picks a month of a calendar (its parameter the month shown); apply hands it back and closes.</summary>
public abstract class CalendarFilterViewModel : AppViewModel<DateTime>, IMvxViewModelResult<DateTime>
{
    /// <summary>
    /// Today is the value until Prepare overwrites it.
    /// </summary>
    private DateTime _selectedDate = DateTime.Today;

    /// <summary>
    /// The title is translated once, at construction, from the key the subclass passes.
    /// </summary>
    protected CalendarFilterViewModel(string titleKey)
    {
        Title = titleKey.Translate();
        FooterCommands = [new ZaldeniaCommand(p => Apply()) { Text = T_Apply }];
    }

    public DateTime SelectedDate
    {
        get => _selectedDate;
        set
        {
            _selectedDate = value;
            RaisePropertyChanged();
        }
    }

    public ZaldeniaCommand[] FooterCommands { get; }

    public TaskCompletionSource<object> CloseCompletionSource { get; set; }

    public override void Prepare(DateTime parameter) => SelectedDate = parameter;

    /// <summary>
    /// The result is set before the dialog closes, so whatever awaits the result has it by the time
    /// the close happens. TrySetResult does nothing on a repeat tap, and a null source means the
    /// dialog only closes.
    /// </summary>
    private async void Apply()
    {
        CloseCompletionSource?.TrySetResult(SelectedDate);
        await NavigationService.Close(this);
    }

    [Translate("Filter_Apply")]
    public string T_Apply { get; private set; }
}

public class PoiCalendarFilterViewModel() : CalendarFilterViewModel("Poi_CalendarFilter_Title");

public class RideCalendarFilterViewModel() : CalendarFilterViewModel("Rides_CalendarFilter_Title");
