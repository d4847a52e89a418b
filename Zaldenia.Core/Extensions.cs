using System.Collections.ObjectModel;
using System.Reflection;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.BL.List;
using Zaldenia.Core.Controllers;
using Zaldenia.Core.Services.Contracts;

namespace Zaldenia.Core
{
    public static class Extensions
    {
        /// <summary>The text of the key in the given language, or the current one; the key itself when there is none.</summary>
        public static string Translate(this string key, string languageCode = null) =>
            TranslationControllerWrapper.HasController ? TranslationControllerWrapper.Instance.Translate(key, languageCode) : key;

        /// <summary>
        /// A plain overload for callers that do not use the extension form. It always uses the
        /// current language.
        /// </summary>
        public static string Translate(string key) => Translate(key, null);

        /// <summary>Fills every [Translate("Key")] property of the object with the key's text.</summary>
        public static void SetTranslations(this ITranslatable translatable)
        {
            foreach (var property in translatable.GetType().GetTypeInfo().GetAllProperties())
            {
                var attribute = property.GetCustomAttribute<TranslateAttribute>();
                // Read-only properties are skipped. An overridden property is listed for each type
                // declaring it, so it may be set more than once.
                if (attribute != null && property.CanWrite)
                    property.SetValue(translatable, attribute.Key.Translate());
            }
        }

        /// <summary>
        /// Copies the items at once, so later changes to the source are not reflected.
        /// </summary>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items) => new(items);

        /// <summary>One list item per enum value: Id is the number, Title the translated [Display] key or the name.</summary>
        public static BaseListItem[] ConvertEnumToListItems(this Type enumType) =>
            enumType.GetFields(BindingFlags.Public | BindingFlags.Static)
                    .Select(f => new BaseListItem
                    {
                        Id = Convert.ToInt32(f.GetValue(null)).ToString(),
                        Title = (f.GetCustomAttribute<DisplayAttribute>()?.Key ?? f.Name).Translate()
                    })
                    .ToArray();

        /// <summary>The properties declared on the type and all its base types, private ones included.</summary>
        public static IEnumerable<PropertyInfo> GetAllProperties(this TypeInfo type) =>
            type == null ? [] : type.DeclaredProperties.Concat(type.BaseType?.GetTypeInfo().GetAllProperties() ?? []);

        /// <summary>The methods declared on the type and all its base types, private ones included.</summary>
        public static IEnumerable<MethodInfo> GetAllMethods(this TypeInfo type) =>
            type == null ? [] : type.DeclaredMethods.Concat(type.BaseType?.GetTypeInfo().GetAllMethods() ?? []);
    }
}
