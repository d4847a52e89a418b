/*
 * Connects an IZaldeniaCommandBinding to its current Command. It subscribes the target's handlers
 * to the command's CanExecuteChanged and PropertyChanged events and, when the target is an Android
 * View, to its Click event; a null Command leaves everything untouched.
 */
using Android.Views;
using Zaldenia.Android.Base.Mvx.Contracts;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;

namespace Zaldenia.Android.Base.Mvx.Bindings
{
    public static class BindingExtension
    {
        public static void BindCommand(this IZaldeniaCommandBinding bindableObject)
        {
            if (bindableObject.Command == null)
                return;

            // Each handler is removed before being added, so calling BindCommand twice for the
            // same command attaches nothing twice.
            bindableObject.Command.CanExecuteChanged -= bindableObject.OnExecuteChanged;
            bindableObject.Command.CanExecuteChanged += bindableObject.OnExecuteChanged;
            bindableObject.Command.PropertyChanged -= bindableObject.OnPropertyChanged;
            bindableObject.Command.PropertyChanged += bindableObject.OnPropertyChanged;
            if (bindableObject is View view)
            {
                view.Click -= bindableObject.OnClick;
                view.Click += bindableObject.OnClick;
            }
        }
    }
}
