/*
 * Shows a dialog where the user picks one month from a scrolling picker that covers the current
 * UTC month and the 23 months after it. CreateUI builds a header with title and close icon, a
 * bordered box holding the picker, and a footer. It also fills Dates, the list that both the
 * picker and OnDateSelect index into. Choosing an item writes that month into the view model's
 * SelectedDate. Bind links the title, close icon and footer commands to the view model, and it
 * uses the views that CreateUI creates.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Zaldenia.Android.Base.Mvx.Extensions;
using Zaldenia.Android.UI;
using Zaldenia.Android.Utils;
using Zaldenia.Talralin.Android.Base.Converters;
using Zaldenia.Talralin.Android.Screens.Base;
using Zaldenia.Talralin.Android.UI.Views;
using Zaldenia.Talralin.Core;
using Zaldenia.Talralin.Core.Common;
using Zaldenia.Talralin.Core.UI;
using Zaldenia.Talralin.Core.ViewModels.Filters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System.Globalization;
using PickerTheme = Zaldenia.Talralin.Android.UI.Views.DatePicker.PickerTheme;

namespace Zaldenia.Talralin.Android.Screens.Filters
{
	[MvxDialogFragmentPresentation]
    public class PoiCalendarFilterDialog : CalendarFilterDialog<PoiCalendarFilterViewModel>
    {
    }

    public class CalendarFilterDialog<TViewModel> : BaseDialog<TViewModel> where TViewModel : CalendarFilterViewModel
    {
        TextView _title;
        ImageView _close;
        AppFooterView _footer;

		UI.Views.DatePicker.NumberPicker<DateTime> _scrollItem;
        List<DateTime> Dates { get; set; }

        protected override void CreateUI()
        {
            var header = ViewBuilder.CreateView<LinearLayout>(Context, ViewBuilder.Match, ViewBuilder.Wrap);
            header.SetPadding(Dimensions.Padding);
            header.SetGravity(GravityFlags.CenterVertical | GravityFlags.Left);
            Content.AddView(header);

            _title = ViewBuilder.CreateView<TextView>(Context, 0, ViewBuilder.Wrap);
            _title.SetFont(Fonts.PrimaryFontBlack.ToFont());
            _title.SetTextColor(Colors.Text.ToColor());
            _title.SetSize(Dimensions.FontTitleSize);
            header.AddView(_title);
            // Together with the zero width set above, a weight of 1 lets the title take all the
            // spare width, which pushes the close icon to the right edge.
            _title.SetWeight(1);

            _close = ViewBuilder.CreateView<ImageView>(Context, Dimensions.IconSize);
            _close.SetImageDrawable(Images.IconCloseDialog.ToDrawable());
            header.AddView(_close);

			// The box is 120dp tall, and the highlight band and the picker inside it are sized
			// from that height.
			var box = ViewBuilder.CreateView<RelativeLayout>(Context, ViewBuilder.Match, 120.DpToPx());
			box.SetMargins(16.DpToPx(), 0);
			box.Background = Drawables.Background(Colors.White.ToColor(), Dimensions.CornerRadius, Colors.Border.ToColor(), 3);
			Content.AddView(box);

			// Dates has to be filled before the FindIndex and Items assignments below, because
			// both read it.
			Dates = GetDates();

			// This band is one third of the box height, so 40dp, and it sits centered. It is added
			// before the picker, so the picker draws on top of it.
			var line = ViewBuilder.CreateView<View>(Context, ViewBuilder.Match, 120.DpToPx() / 3);
			box.AddView(line);
            line.CenterInParent();
            line.SetBackgroundColor(Colors.Border.ToColor());

			// The match uses only month and year, so any day in the selected month matches.
			// FindIndex returns -1 when the month is outside the 24-month window.
			var initPosition = Dates.FindIndex(i => i.Month == ViewModel.SelectedDate.Month && i.Year == ViewModel.SelectedDate.Year);
            var culture = ViewModel.GetService<CultureInfo>();
			_scrollItem = ViewBuilder.CreateView<UI.Views.DatePicker.NumberPicker<DateTime>>(Context);
            // Items are labelled with the month name and year in the culture from the view model's
            // services, with the first character upper-cased.
            _scrollItem.Formatter = dt => dt.ToString("MMMM yyyy", culture).FirstCharToUpper();
			_scrollItem.Theme = new PickerTheme()
			{
                DefaultTypeFace = Fonts.PrimaryFont.ToFont(),
				SelectedTypeFace = Fonts.PrimaryFontBold.ToFont(),
                DefaultColor = Colors.Grey.ToColor(),
                SelectedColor = Colors.Black.ToColor()
            };
			_scrollItem.Items = Dates;
			_scrollItem.OnSelect = OnDateSelect;
			_scrollItem.Update(initPosition, animate: false);

			box.AddView(_scrollItem);

            _footer = ViewBuilder.CreateView<AppFooterView>(Context, ViewBuilder.Match, ViewBuilder.Wrap);
            _footer.ShowDivider = false;
            Content.AddView(_footer);
        }

        void OnDateSelect(int position)
        {
			// The position is read back from Dates, so Dates must stay the same list that was
			// given to the picker's Items.
			ViewModel.SelectedDate = Dates[position];
		}

        List<DateTime> GetDates()
        {
            List<DateTime> dates = [];

			// The list starts from the first day of the current UTC month.
			DateTime currentDate = new(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1);

            for (int y = 0; y < 2; y++)
            {
                for (int i = 1; i <= 12; i++)
                {
                    // Offsets run from 0 to 23, which gives 24 consecutive months. For y=1 and
                    // i=12 the offset is 12+12-1=23.
                    dates.Add(currentDate.AddMonths((y * 12) + i - 1));
                }
            }

            return dates;
        }

        protected override void Bind()
        {
            var set = CreateBindingSet();

			set.Bind(_footer).For("FooterCommands").To(x => x.FooterCommands);

            set.Bind(_title).For("Text").To(x => x.Title).WithConversion(new ToUpperConverter());
            set.Bind(_close).For("Click").To(x => x.C_Close);

            set.Apply();
        }
    }
}
