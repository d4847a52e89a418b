// Stand-in for MvvmCross's view lookup (MvvmCross.Views): which view type shows which view model type.
using MvvmCross.ViewModels;

namespace MvvmCross.Views
{
    public interface IMvxView
    {
        IMvxViewModel ViewModel { get; set; }
    }

    public interface IMvxViewsContainer
    {
        void Add(Type viewModelType, Type viewType);
        Type GetViewType(Type viewModelType);
    }

    public class MvxViewsContainer : IMvxViewsContainer
    {
        private readonly Dictionary<Type, Type> _bindingMap = new();

        public void Add(Type viewModelType, Type viewType)
        {
            lock (_bindingMap)
                _bindingMap[viewModelType] = viewType;
        }

        /// <summary>
        /// Only the map filled by Add is searched here, and a missing view model type throws at
        /// once; MvvmCross's own container also tries generic mappings and its view finders before
        /// throwing.
        /// </summary>
        public Type GetViewType(Type viewModelType)
        {
            lock (_bindingMap)
                return _bindingMap.TryGetValue(viewModelType, out var viewType)
                    ? viewType
                    : throw new KeyNotFoundException("Could not find view for " + viewModelType);
        }
    }
}
