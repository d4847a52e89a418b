/*
 * Maps pairs of view holder type and data type to integer view type ids for the recycler adapter.
 * Ids are handed out at registration: the default template takes 0, and each other template takes
 * the current maximum plus one. An item is resolved either through ValueSelector, when one was
 * given, or by matching its runtime type against the registered data types. An id is resolved back
 * to its template by searching the values.
 */
using MvvmCross.DroidX.RecyclerView.ItemTemplates;

namespace Zaldenia.Android.Lists.Mvx.Helpers;

    public class BaseTemplateSelector : IMvxTemplateSelector
    {
        /// <summary>
        /// ItemTemplate is a record, so keys compare by their two types, and the checked add
        /// methods never add the same pair twice.
        /// </summary>
        private Dictionary<ItemTemplate, int> _mapping;
        public Func<object, int> ValueSelector { get; private set; } = null;

        public void AddDefaultTemplate(Type viewHolder, Type dataType)
        {
            var templ = new ItemTemplate(viewHolder, dataType);
            if(!_mapping.ContainsKey(templ))
                _mapping.Add(templ, 0);
        }

        public void AddTemplate(Type viewHolder, Type dataType)
        {
            var key = new ItemTemplate(viewHolder, dataType);
            if (!_mapping.ContainsKey(key))
                _mapping.Add(key, _mapping.Values.DefaultIfEmpty().Max() + 1);
        }
        
        /// <summary>
        /// Removes the first entry with the same data type, whatever its view holder, and re-adds
        /// the pair under a fresh id, so the old id no longer resolves to it.
        /// </summary>
        public void OverrideTemplate(Type viewHolder, Type dataType)
        {
            var found = _mapping.FirstOrDefault(i => i.Key.DataType == dataType);
            if (found.Key != null)
                _mapping.Remove(found.Key);

            AddTemplate(viewHolder, dataType);
        }

        /// <summary>
        /// The enum's value becomes the id only when TEnum is an enum and a ValueSelector exists,
        /// so ValueSelector can return those values directly. Otherwise the next sequential id is
        /// used.
        /// </summary>
        public void AddTemplate<TEnum>(TEnum enumValue, Type viewHolder, Type dataType) where TEnum : struct
        {
            if (typeof(TEnum).IsEnum && ValueSelector != null)
            {
                var key = new ItemTemplate(viewHolder, dataType);
                _mapping.Add(key, Convert.ToInt32(enumValue));
            }
            else
            {
                AddTemplate(viewHolder, dataType);
            }
        }

        public BaseTemplateSelector()
        {
            this._mapping = new Dictionary<ItemTemplate, int>();
        }
		
        public BaseTemplateSelector(Func<object, int> valueSelector)
            : this()
        {
            this.ValueSelector = valueSelector;
        }

        public BaseTemplateSelector(Type viewHolder, Type dataType) : this()
        {
            AddTemplate(viewHolder, dataType);
        }

        /// <summary>
        /// Search order is the ValueSelector result, then an exact type match, then a registered
        /// base class, then an implemented interface. Within each step the first dictionary entry
        /// wins, and an item matching nothing throws.
        /// </summary>
        public int GetItemViewType(object forItemObject)
        {
            if (ValueSelector != null)
                return this.ValueSelector(forItemObject);

            var containsClass = _mapping.Keys.FirstOrDefault(i => i.DataType == forItemObject.GetType());
            if (containsClass != null)
                return _mapping.FirstOrDefault(i => i.Key == containsClass).Value;
			
            var containsSubClass = _mapping.Keys.FirstOrDefault(i => forItemObject.GetType().IsSubclassOf(i.DataType));
            if (containsSubClass != null)
                return _mapping.FirstOrDefault(i => i.Key == containsSubClass).Value;
			
            var containsInterface = _mapping.Keys.FirstOrDefault(i => forItemObject.GetType().GetInterfaces().Contains(i.DataType));
            if (containsInterface != null)
                return _mapping.FirstOrDefault(i => i.Key == containsInterface).Value;

            throw new NotImplementedException("BaseTemplateSelector : Cannot find view for object typ '" + forItemObject.GetType().FullName + "'");
        }

        /// <summary>
        /// An unknown id falls back to the template registered under 0 by AddDefaultTemplate.
        /// </summary>
        public Type? GetViewHolderType(int fromViewType)
        {
            foreach (var (templ, value) in _mapping)
            {
                if (value == fromViewType)
                    return templ.ViewHolder;
            }
            return _mapping.FirstOrDefault(i => i.Value == 0).Key.ViewHolder;
        }
        
        public ItemTemplate GetViewTemplate(int fromViewType)
        {
            foreach (var (templ, value) in _mapping)
            {
                if (value == fromViewType)
                    return templ;
            }
            
            // Returns null when the id is unknown and no default template exists.
            return _mapping.FirstOrDefault(i => i.Value == 0).Key;
        }


        /// <summary>
        /// The id is returned as is, since BaseRecyclerAdapter creates rows from the template
        /// rather than from a layout resource.
        /// </summary>
        public int GetItemLayoutId(int fromViewType)
        {
            return fromViewType;
        }

        public int ItemTemplateId { get; set; }
    }

    public record ItemTemplate
    {
        public Type DataType;
        public Type ViewHolder;

        public ItemTemplate(Type viewHolder, Type dataType)
        {
            ViewHolder = viewHolder;
            DataType = dataType;
        }
    }
