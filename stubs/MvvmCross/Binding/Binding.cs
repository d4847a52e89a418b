// Stand-in for MvvmCross data binding (MvvmCross.Binding, MvvmCross.Converters): fluent binding sets whose bindings follow a
// property path on the data context (through INotifyPropertyChanged), convert the value and set it on the target through a
// target binding (a registered custom one, or the target's property); two-way bindings write target changes back.
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.Exceptions;

namespace MvvmCross.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        /// <summary>
        /// A value that is not a TFrom reaches the typed Convert as its default value in this stub,
        /// and any exception it throws, such as the NotImplementedException below, propagates.
        /// MvvmCross instead casts the value and returns MvxBindingConstant.UnsetValue when the
        /// cast or the conversion throws.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Convert(value is TFrom from ? from : default, targetType, parameter, culture);
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => ConvertBack(value is TTo to ? to : default, targetType, parameter, culture);

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}

namespace MvvmCross.Binding
{
    public enum MvxBindingMode { Default, TwoWay, OneWay, OneTime, OneWayToSource }
}

namespace MvvmCross.Binding.Extensions
{
    public static class MvxEnumerableExtensions
    {
        public static int Count(this System.Collections.IEnumerable source) => Enumerable.Count(source.Cast<object>());
    }
}

namespace MvvmCross.Binding.Attributes
{
    /// <summary>Marks a property that a binding clears when the bound view goes away.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class MvxSetToNullAfterBindingAttribute : Attribute { }
}

namespace MvvmCross.Binding.Bindings.Target
{
    public class MvxTargetChangedEventArgs(object value) : EventArgs
    {
        public object Value { get; } = value;
    }

    public interface IMvxTargetBinding : IDisposable
    {
        Type TargetValueType { get; }
        MvxBindingMode DefaultMode { get; }
        void SetValue(object value);
        void SubscribeToEvents();
        event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
    }

    public abstract class MvxTargetBinding(object target) : IMvxTargetBinding
    {
        protected object Target { get; } = target;
        public abstract Type TargetValueType { get; }
        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        public abstract void SetValue(object value);
        public virtual void SubscribeToEvents() { }
        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

        protected void FireValueChanged(object newValue) => ValueChanged?.Invoke(this, new MvxTargetChangedEventArgs(newValue));

        public void Dispose() => Dispose(true);
        protected virtual void Dispose(bool isDisposing) { }
    }

    public abstract class MvxTargetBinding<TTarget, TValue>(TTarget target) : MvxTargetBinding(target) where TTarget : class
    {
        protected new TTarget Target => (TTarget)base.Target;
        public override Type TargetValueType => typeof(TValue);
        public override void SetValue(object value) => SetValue(value is TValue typed ? typed : default);
        protected abstract void SetValue(TValue value);
    }

    /// <summary>Sets a property of the target; two-way when the target tells of its changes (INotifyPropertyChanged).</summary>
    public class MvxPropertyInfoTargetBinding(object target, PropertyInfo property) : MvxTargetBinding(target)
    {
        public override Type TargetValueType => property.PropertyType;

        public override void SetValue(object value) => property.SetValue(Target, value);

        public override void SubscribeToEvents()
        {
            if (Target is INotifyPropertyChanged notifying)
                notifying.PropertyChanged += OnTargetChanged;
        }

        private void OnTargetChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == property.Name)
                FireValueChanged(property.GetValue(Target));
        }

        protected override void Dispose(bool isDisposing)
        {
            if (Target is INotifyPropertyChanged notifying)
                notifying.PropertyChanged -= OnTargetChanged;
        }
    }

    /// <summary>Runs a bound command when the target raises its event (a view's Click); enabled while the command can run.</summary>
    public class MvxEventCommandTargetBinding(object target, EventInfo eventInfo) : MvxTargetBinding(target)
    {
        private ICommand _command;
        private Delegate _handler;

        public override Type TargetValueType => typeof(ICommand);

        public override void SetValue(object value)
        {
            if (_command != null)
                _command.CanExecuteChanged -= OnCanExecuteChanged;
            _command = value as ICommand;
            if (_command != null)
                _command.CanExecuteChanged += OnCanExecuteChanged;
            if (_handler == null)
            {
                _handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, typeof(MvxEventCommandTargetBinding).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance)!);
                eventInfo.AddEventHandler(Target, _handler);
            }
            OnCanExecuteChanged(null, EventArgs.Empty);
        }

        private void OnEvent(object sender, EventArgs e)
        {
            if (_command?.CanExecute(null) == true)
                _command.Execute(null);
        }

        private void OnCanExecuteChanged(object sender, EventArgs e) =>
            Target.GetType().GetProperty("Enabled")?.SetValue(Target, _command?.CanExecute(null) ?? false);

        protected override void Dispose(bool isDisposing)
        {
            if (_handler != null)
                eventInfo.RemoveEventHandler(Target, _handler);
            if (_command != null)
                _command.CanExecuteChanged -= OnCanExecuteChanged;
        }
    }
}

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public interface IMvxTargetBindingFactoryRegistry
    {
        void RegisterFactory(Type targetType, string targetName, Func<object, IMvxTargetBinding> factory);
        IMvxTargetBinding CreateBinding(object target, string targetName);
    }

    /// <summary>Finds the target binding for a target and a name: a custom factory, else the target's property, else its event.</summary>
    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        private readonly List<(Type Type, string Name, Func<object, IMvxTargetBinding> Factory)> _factories = [];

        public void RegisterFactory(Type targetType, string targetName, Func<object, IMvxTargetBinding> factory) => _factories.Add((targetType, targetName, factory));

        public IMvxTargetBinding CreateBinding(object target, string targetName)
        {
            var custom = _factories.LastOrDefault(f => f.Name == targetName && f.Type.IsInstanceOfType(target));
            if (custom.Factory != null)
                return custom.Factory(target);
            if (target.GetType().GetProperty(targetName) is { CanWrite: true } property)
                return new MvxPropertyInfoTargetBinding(target, property);
            if (target.GetType().GetEvent(targetName) is { } eventInfo)
                return new MvxEventCommandTargetBinding(target, eventInfo);
            // A target with no matching factory, writable property or event makes this stub throw.
            // MvvmCross instead logs a warning that it failed to create the target binding and
            // leaves that binding without a target.
            throw new MvxException("Target {0} has no bindable {1}", target.GetType().Name, targetName);
        }
    }

    public static class MvxTargetBindingFactoryRegistryExtensions
    {
        public static void RegisterCustomBindingFactory<TView>(this IMvxTargetBindingFactoryRegistry registry, string customName, Func<TView, IMvxTargetBinding> creator) where TView : class =>
            registry.RegisterFactory(typeof(TView), customName, target => creator((TView)target));
    }
}

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext
    {
        object DataContext { get; set; }
        event EventHandler DataContextChanged;
        void DelayBind(Action action);
        void RegisterBinding(object target, IMvxUpdateableBinding binding);
        void UnregisterBinding(IMvxUpdateableBinding binding);
        void ClearAllBindings();
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    public interface IMvxUpdateableBinding : IDisposable
    {
        object DataContext { set; }
    }

    public class MvxBindingContext(object dataContext = null) : IMvxBindingContext
    {
        private readonly List<IMvxUpdateableBinding> _bindings = [];
        private readonly List<Action> _delayed = [];
        private object _dataContext = dataContext;

        public event EventHandler DataContextChanged;

        /// <summary>Setting the data context moves every binding onto it and runs the bindings that waited for one.</summary>
        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                foreach (var binding in _bindings.ToArray())
                    binding.DataContext = value;
                DataContextChanged?.Invoke(this, EventArgs.Empty);
                if (value != null)
                    RunDelayed();
            }
        }

        public void DelayBind(Action action)
        {
            _delayed.Add(action);
            if (_dataContext != null)
                RunDelayed();
        }

        public void RegisterBinding(object target, IMvxUpdateableBinding binding)
        {
            _bindings.Add(binding);
            binding.DataContext = _dataContext;
        }

        public void UnregisterBinding(IMvxUpdateableBinding binding)
        {
            if (_bindings.Remove(binding))
                binding.Dispose();
        }

        public void ClearAllBindings()
        {
            foreach (var binding in _bindings.ToArray())
                UnregisterBinding(binding);
        }

        private void RunDelayed()
        {
            var actions = _delayed.ToArray();
            _delayed.Clear();
            foreach (var action in actions)
                action();
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static void CreateBindingContext(this IMvxBindingContextOwner view, object dataContext = null) => view.BindingContext = new MvxBindingContext(dataContext);

        public static MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>(this TTarget target) where TTarget : class, IMvxBindingContextOwner => new(target);

        public static void DelayBind(this IMvxBindingContextOwner view, Action bindingAction) => view.BindingContext.DelayBind(bindingAction);

        public static void ClearAllBindings(this IMvxBindingContextOwner view) => view.BindingContext?.ClearAllBindings();
    }

    /// <summary>The bindings one owner describes; Apply starts them on the owner's binding context, Dispose ends them.</summary>
    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource>(TOwningTarget owner) : IDisposable where TOwningTarget : class, IMvxBindingContextOwner
    {
        private readonly List<Func<IMvxUpdateableBinding>> _descriptions = [];
        private readonly List<IMvxUpdateableBinding> _applied = [];

        public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget) where TChildTarget : class
        {
            var description = new MvxFluentBindingDescription<TChildTarget, TSource>(childTarget);
            _descriptions.Add(description.CreateBinding);
            return description;
        }

        public MvxFluentBindingDescription<TOwningTarget, TSource> Bind() => Bind(owner);

        public void Apply()
        {
            foreach (var description in _descriptions)
            {
                var binding = description();
                _applied.Add(binding);
                owner.BindingContext.RegisterBinding(owner, binding);
            }
            _descriptions.Clear();
        }

        public void Dispose()
        {
            foreach (var binding in _applied)
                owner.BindingContext?.UnregisterBinding(binding);
            _applied.Clear();
        }
    }

    public class MvxFluentBindingDescription<TTarget, TSource>(TTarget target) where TTarget : class
    {
        private string _targetName, _sourcePath = "";
        private IMvxValueConverter _converter;
        private object _converterParameter;
        private MvxBindingMode _mode = MvxBindingMode.Default;

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName) { _targetName = targetPropertyName; return this; }
        public MvxFluentBindingDescription<TTarget, TSource> For<TTargetProperty>(Expression<Func<TTarget, TTargetProperty>> targetProperty) => For(Path(targetProperty.Body));
        public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePath) { _sourcePath = sourcePath ?? ""; return this; }
        public MvxFluentBindingDescription<TTarget, TSource> To<TSourceProperty>(Expression<Func<TSource, TSourceProperty>> sourceProperty) => To(Path(sourceProperty.Body));
        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(IMvxValueConverter converter, object converterParameter = null) { (_converter, _converterParameter) = (converter, converterParameter); return this; }
        public MvxFluentBindingDescription<TTarget, TSource> WithConversion<TConverter>(object converterParameter = null) where TConverter : IMvxValueConverter, new() => WithConversion(new TConverter(), converterParameter);
        public MvxFluentBindingDescription<TTarget, TSource> Mode(MvxBindingMode mode) { _mode = mode; return this; }
        public MvxFluentBindingDescription<TTarget, TSource> OneWay() => Mode(MvxBindingMode.OneWay);
        public MvxFluentBindingDescription<TTarget, TSource> TwoWay() => Mode(MvxBindingMode.TwoWay);
        public MvxFluentBindingDescription<TTarget, TSource> OneTime() => Mode(MvxBindingMode.OneTime);

        internal IMvxUpdateableBinding CreateBinding()
        {
            var registry = Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve<IMvxTargetBindingFactoryRegistry>(out var registered) ? registered : new MvxTargetBindingFactoryRegistry();
            // A description with no For call throws in this stub. MvvmCross instead falls back to
            // the default binding name registered for the target's type, such as Text on a
            // TextView.
            var targetBinding = registry.CreateBinding(target, _targetName ?? throw new MvxException("Binding on {0} names no target property", typeof(TTarget).Name));
            return new MvxFullBinding(_sourcePath, targetBinding, _converter, _converterParameter, _mode == MvxBindingMode.Default ? targetBinding.DefaultMode : _mode);
        }

        private static string Path(Expression expression)
        {
            var parts = new List<string>();
            for (var e = expression; e != null && e is not ParameterExpression;)
            {
                if (e is UnaryExpression unary)
                    e = unary.Operand;
                else if (e is MemberExpression member)
                {
                    parts.Insert(0, member.Member.Name);
                    e = member.Expression;
                }
                else
                    throw new MvxException("Binding expressions must be property paths: {0}", expression);
            }
            return string.Join(".", parts);
        }
    }

    /// <summary>One binding: follows the source path on the data context and keeps the target up to date.</summary>
    internal class MvxFullBinding : IMvxUpdateableBinding
    {
        private readonly string[] _path;
        private readonly IMvxTargetBinding _target;
        private readonly IMvxValueConverter _converter;
        private readonly object _parameter;
        private readonly MvxBindingMode _mode;
        private readonly List<INotifyPropertyChanged> _observed = [];
        private object _dataContext;

        public MvxFullBinding(string path, IMvxTargetBinding target, IMvxValueConverter converter, object parameter, MvxBindingMode mode)
        {
            (_path, _target, _converter, _parameter, _mode) = (path.Split('.', StringSplitOptions.RemoveEmptyEntries), target, converter, parameter, mode);
            if (mode is MvxBindingMode.TwoWay or MvxBindingMode.OneWayToSource)
            {
                _target.ValueChanged += OnTargetChanged;
                _target.SubscribeToEvents();
            }
        }

        public object DataContext
        {
            set
            {
                _dataContext = value;
                Observe();
                if (_mode != MvxBindingMode.OneWayToSource)
                    UpdateTarget();
            }
        }

        private void Observe()
        {
            foreach (var observed in _observed)
                observed.PropertyChanged -= OnSourceChanged;
            _observed.Clear();
            if (_mode == MvxBindingMode.OneTime)
                return;
            var current = _dataContext;
            foreach (var part in _path)
            {
                if (current is INotifyPropertyChanged notifying)
                {
                    notifying.PropertyChanged += OnSourceChanged;
                    _observed.Add(notifying);
                }
                current = current?.GetType().GetProperty(part)?.GetValue(current);
            }
        }

        private void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            var index = _observed.IndexOf((INotifyPropertyChanged)sender);
            if (index < 0 || !string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != _path[index])
                return;
            Observe();
            UpdateTarget();
        }

        private void UpdateTarget()
        {
            object value = _dataContext;
            foreach (var part in _path)
                value = value?.GetType().GetProperty(part)?.GetValue(value);
            if (_converter != null)
                value = _converter.Convert(value, _target.TargetValueType, _parameter, CultureInfo.CurrentUICulture);
            _target.SetValue(value);
        }

        private void OnTargetChanged(object sender, MvxTargetChangedEventArgs e)
        {
            object owner = _dataContext;
            foreach (var part in _path.SkipLast(1))
                owner = owner?.GetType().GetProperty(part)?.GetValue(owner);
            var property = _path.Length > 0 ? owner?.GetType().GetProperty(_path[^1]) : null;
            if (property is { CanWrite: true })
                property.SetValue(owner, _converter != null ? _converter.ConvertBack(e.Value, property.PropertyType, _parameter, CultureInfo.CurrentUICulture) : e.Value);
        }

        public void Dispose()
        {
            _dataContext = null;
            Observe();
            _target.ValueChanged -= OnTargetChanged;
            _target.Dispose();
        }
    }
}
