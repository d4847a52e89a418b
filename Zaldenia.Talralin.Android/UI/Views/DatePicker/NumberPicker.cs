using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Zaldenia.Android.UI;

namespace Zaldenia.Talralin.Android.UI.Views.DatePicker;

public class PickerTheme
{
    public Typeface DefaultTypeFace { get; set; }
    public Typeface SelectedTypeFace { get; set; }
    public Color DefaultColor { get; set; }
    public Color SelectedColor { get; set; }
}

/// <summary>A wheel of items: the selected one between its neighbours. A drag up or down turns it a row at a time and selects the item it stops at.</summary>
public class NumberPicker<T> : LinearLayout
{
    private readonly TextView[] _rows;
    private int _position;
    private float _downY;

    public NumberPicker(Context context) : base(context)
    {
        Orientation = Orientation.Vertical;
        // Three rows: previous, selected, next.
        _rows = Enumerable.Range(0, 3).Select(i => ViewBuilder.CreateView<TextView>(context, ViewBuilder.Match, ViewBuilder.Wrap, this)).ToArray();
        foreach (var row in _rows)
            row.SetPadding(0, 8.DpToPx());
    }

    public Func<T, string> Formatter { get; set; } = item => item?.ToString();

    public PickerTheme Theme { get; set; } = new();

    public List<T> Items { get; set; } = [];

    public Action<int> OnSelect { get; set; }

    /// <summary>Turns the wheel to the item at the position (it shows the end of a turn at once).</summary>
    public void Update(int position, bool animate)
    {
        _position = position;
        for (var i = 0; i < _rows.Length; i++)
        {
            // Row i shows item position + i - 1. At position 0, the top row is empty.
            var index = position + i - 1;
            var selected = index == position;
            // Indexes outside Items show an empty row.
            _rows[i].Text = index >= 0 && index < Items.Count ? Formatter(Items[index]) : string.Empty;
            _rows[i].SetTypeface(selected ? Theme.SelectedTypeFace : Theme.DefaultTypeFace);
            _rows[i].SetTextColor(selected ? Theme.SelectedColor : Theme.DefaultColor);
        }
    }

    public override bool OnTouchEvent(MotionEvent e)
    {
        // An Up with no items is ignored.
        if (e.ActionMasked == MotionEventActions.Down)
            _downY = e.RawY;
        else if (e.ActionMasked == MotionEventActions.Up && Items.Count > 0)
        {
            // At least 1, so the division works before layout, when Height is 0. This uses integer
            // division.
            var rowHeight = Math.Max(1, Height / _rows.Length);
            // Moving the finger up (RawY falls) turns to later items. For example, with Height 300
            // each row is 100; a 160px drag up gives round(1.6) = 2, so the wheel moves 2 rows.
            // The result is clamped to the items.
            var position = Math.Clamp(_position + (int)Math.Round((_downY - e.RawY) / rowHeight), 0, Items.Count - 1);
            // OnSelect fires only when the row actually changes.
            if (position != _position)
            {
                Update(position, true);
                OnSelect?.Invoke(position);
            }
        }
        // Returning true keeps the Up event coming after the Down.
        return true;
    }
}
