/*
 * A TextView that acts as a button for the ZaldeniaCommand set as its DataContext. It shows the
 * command's Text and is enabled only while the command can execute. Setting DataContext moves the
 * PropertyChanged and CanExecuteChanged handlers from the old command to the new one and refreshes
 * the button at once. A tap runs the command with a null parameter.
 */
using System.ComponentModel;
using Android.Content;
using Android.Widget;
using Zaldenia.Android.Base.Mvx.Extensions;
using Zaldenia.Android.UI;
using Zaldenia.Core.Commands;
using Zaldenia.Talralin.Core.UI;

namespace Zaldenia.Talralin.Android.UI.Elements.Buttons;

/// <summary>A button for the command that is its data context: the command's text; a tap runs it.</summary>
public class AppButton : TextView
{
    private ZaldeniaCommand _command;

    public AppButton(Context context) : base(context)
    {
        this.SetPadding(Dimensions.Padding, Dimensions.Padding16);
        SetTextColor(Colors.Text.ToColor());
        this.SetFont(Fonts.PrimaryFontBold.ToFont());
        Click += (sender, e) => _command?.Execute(null);
    }

    public object DataContext
    {
        get => _command;
        set
        {
            if (_command != null)
            {
                _command.PropertyChanged -= OnCommandChanged;
                _command.CanExecuteChanged -= OnCommandChanged;
            }
            // Any value that is not a ZaldeniaCommand leaves the button without text and disabled.
            _command = value as ZaldeniaCommand;
            if (_command != null)
            {
                _command.PropertyChanged += OnCommandChanged;
                _command.CanExecuteChanged += OnCommandChanged;
            }
            OnCommandChanged(this, EventArgs.Empty);
        }
    }

    private void OnCommandChanged(object sender, EventArgs e)
    {
        Text = _command?.Text;
        Enabled = _command?.CanExecute(null) ?? false;
    }
}
