/*
 * An ICommand whose action runs only when its optional predicate allows it. Its Text label raises
 * PropertyChanged for bindings, and it carries accessibility data along.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Zaldenia.Core.Commands
{
    /// <summary>A command with a label: runs its action when it can execute.</summary>
    public class ZaldeniaCommand : ICommand, INotifyPropertyChanged
    {
        protected Action<object> _Execute;
        protected Func<object, bool> _CanExecute;

        public event EventHandler CanExecuteChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public ZaldeniaCommand(Action<object> execute) : this(null, execute)
        {
        }

        public ZaldeniaCommand(Func<object, bool> canExecute, Action<object> execute)
        {
            _CanExecute = canExecute;
            _Execute = execute;
        }

        private string _text;
        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                // Every set raises PropertyChanged, even when the value is unchanged.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Text)));
            }
        }

        public AccessibilityType AccessibilityType { get; set; }
        public string AccessibilityText { get; set; }
        public string AccessibilityRole { get; set; }

        /// <summary>
        /// With no predicate the command is always executable.
        /// </summary>
        public bool CanExecute(object parameter) => _CanExecute?.Invoke(parameter) ?? true;

        public void Execute(object parameter)
        {
            // Execute checks CanExecute itself, so a direct call while disabled does nothing.
            if (CanExecute(parameter))
                _Execute?.Invoke(parameter);
        }

        public void Execute() => Execute(null);

        /// <summary>
        /// Call this when the predicate's outcome may have changed, so bound controls ask
        /// CanExecute again.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
