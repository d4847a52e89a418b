using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.Base.Attributes;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.BL.List;
using Zaldenia.Core.BL.Sections;
using Zaldenia.Core.BL.Sections.Contracts;
using Zaldenia.Core.Commands;
using Zaldenia.Core.Common;
using MoreLinq;
using Newtonsoft.Json;

namespace Zaldenia.Core.Base.BL.Sections.Extensions
{
    /// <summary>
    /// Generates sections from an object
    /// </summary>
    public static class SectionGenerator
    {
        /// <summary>
        /// Converts an object of type T into a section
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data">data</param>
        public static Section ToSection<T>(this T data) where T : class
        {
            // Only read-write properties with SectionItemAttribute become items. The tuple keeps
            // only an attribute of exactly that type, so a derived attribute leaves it null and
            // the catch below skips the item.
            var propItems = data.GetType()
                                .GetProperties()
                                .Where(i => i.CanRead && i.CanWrite)
                                .Where(i => i.GetCustomAttribute<SectionItemAttribute>() != null)
                                .Select(p => new Tuple<PropertyInfo, SectionItemAttribute>(p, p.GetCustomAttributes().FirstOrDefault(a => a.GetType() == typeof(SectionItemAttribute)) as SectionItemAttribute))
                                .ToArray();

            // Class-level attribute, which may be null. It supplies the section title and the
            // fallback for per-property settings.
            var globalAttribute = data.GetType().GetCustomAttribute<SectionItemAttribute>();

            var items = propItems.Select(i =>
                    {
                        (var prop, var attribute) = i;

                        Debug.WriteLine($"Creating section item for property {prop.Name}");

                        // A failure in one property is logged and that property is left out, so
                        // the rest of the section is still built.
                        try
                        {
                            var sectionItem = GetSectionItem(attribute.Type, prop);
                            if (sectionItem == null)
                                return null;

                            SetBaseData(sectionItem, data, prop, globalAttribute, attribute);
                            SetExtensionData(sectionItem, globalAttribute, attribute);

                            return sectionItem;
                        }
                        catch (Exception e)
                        {
                            Debug.WriteLine($"Error creating SectionItem for {prop.Name}:\n{e}");
                        }

                        return null;

                    })
                    .Where(i => i != null).ToArray();

            // The Id is the type's full name, so sections built from two instances of one type
            // share it.
            var section = new Section
            {
                Id = data.GetType().FullName,
                Title =  globalAttribute?.Title?.Translate(),
                IsVisible = true,
                ListItems =  items.Cast<IListItem>().ToObservableCollection()
            };

            return section;
        }

        /// <summary>
        /// Sets base data of a sectionItem - many values of the generated sectionItem can be overwritten with a custom SectionItemAttribute
        /// </summary>
        /// <param name="sectionItem">SectionItem to override data to</param>
        /// <param name="data">instance of data - passed through for validation and saving functions</param>
        /// <param name="prop">property from which the data will overriden</param>
        /// <param name="globalAttribute">global attribute of the class (type)</param>
        /// <param name="attribute">specific attribute of the class (type)</param>
        private static void SetBaseData(BaseSectionItem sectionItem, object data, PropertyInfo prop, SectionItemAttribute globalAttribute, SectionItemAttribute attribute)
        {
            //base data
            sectionItem.Title = attribute.Title?.Translate() ?? GetTranslate(TranslateType.Title, data, prop) ?? prop.Name;
            // Texts resolve in this order: the explicit attribute text, then GetTranslate's
            // conventions, then the bare property name.
            sectionItem.ErrorText = attribute.ErrorText?.Translate() ?? GetTranslate(TranslateType.Error_Text, data, prop) ?? prop.Name;

            // Property-level settings take precedence over class-level ones, then fall back to the
            // default.
            sectionItem.AutoValidate = attribute?.AutoValidate ?? globalAttribute?.AutoValidate ?? false;
            sectionItem.AutoValidateAfter = attribute?.AutoValidateAfter ?? globalAttribute?.AutoValidateAfter ?? TimeSpan.Zero;
            sectionItem.Inverted = attribute?.Inverted ?? globalAttribute?.Inverted ?? false;

            // Every item from one object gets that object's Id, or null when the object isn't an
            // IListItem.
            sectionItem.Id = (data as IListItem)?.Id;
            sectionItem.IsRequired = attribute?.IsRequired ?? globalAttribute?.IsRequired ?? false;
            sectionItem.IsEnabled = attribute?.IsEnabled ?? globalAttribute?.IsEnabled ?? false;
            sectionItem.Placeholder = attribute.Placeholder?.Translate() ?? GetTranslate(TranslateType.Placeholder, data, prop) ?? prop.Name;

            // This overwrites any default ValidateFunction set by the item's constructor. Without
            // a matching ...Validation method, the result is always true.
            sectionItem.ValidateFunction = GetValidateFunction(data, prop);
            sectionItem.OnSave = GetSaveFunction(data, prop);

            GetCommand(sectionItem, data, prop);

            // Enums become BaseListItem choices. The current value is matched by its integer as a
            // string, so the enum needs an int underlying type or the cast throws.
            if (prop.PropertyType.IsEnum)
            {
                var listItems = CoreUtils.ConvertEnumToListItems(prop.PropertyType);
                sectionItem.SetDefaultValue(listItems.FirstOrDefault(i => i.Id == ((int)prop.GetValue(data)).ToString()));

                // Only matches SelectSectionItem<BaseListItem>, the type GetSectionItem creates
                // for enums.
                if (sectionItem is SelectSectionItem<BaseListItem> ssi)
                    ssi.ListItems = listItems;
            }
            else if (sectionItem.GetType().IsGenericType && sectionItem.GetType().GetGenericTypeDefinition() == typeof(SelectSectionItem<>))
            {
                // A select item built for another element type gets no default value and no list.
                if (sectionItem.GetType().GenericTypeArguments.First() != prop.PropertyType)
                    return;

                // Any failure here is swallowed, including a missing fetch method. The default
                // value set first stays, and no list is assigned.
                try
                {
                    sectionItem.SetDefaultValue(prop.GetValue(data));

                    //task returning an IEnumerable
                    var fetchMethod = "Fetch" + prop.Name + "s";
                    // The fetch method must be a non-public, parameterless instance method
                    // returning a Task whose Result is enumerable. For example, property Category
                    // needs FetchCategorys.
                    Debug.WriteLine("Fetching data with method " + fetchMethod + " on " + data.GetType().Name);

                    //follows the following naming convention: Fetch + Prop Name (Plural) - e.g. FetchCategorys
                    var fetchTask = (data.GetType().GetMethod(fetchMethod, BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(data, Array.Empty<object>()) as Task);

                    // SetListData is looked up by name, so renaming it silently stops list
                    // loading. Reflection supplies the element type at runtime.
                    typeof(SectionGenerator).GetMethod("SetListData", BindingFlags.Static | BindingFlags.NonPublic)
                        ?.MakeGenericMethod(prop.PropertyType)
                        .Invoke(null, new object[] { sectionItem, fetchTask });
                }
                catch (Exception)
                {
                }
            }
            else
                sectionItem.SetDefaultValue(prop.GetValue(data));
        }

        private static void GetCommand(BaseSectionItem sectionItem, object data, PropertyInfo prop)
        {
            //naming convention of command: [PropertyName]sTapped
            var tapMethod = $"{prop.Name}sTapped";
            // The tap convention is [PropertyName]sTapped, e.g. CategorysTapped. It may have any
            // visibility and must take exactly one argument. An overloaded name makes GetMethod
            // throw, which drops the item.
            Debug.WriteLine("Fetching tap command with method " + tapMethod + " on " + data.GetType().Name);

            var commandMethod =
                data.GetType()
                    .GetMethod(tapMethod, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

            if (commandMethod == null)
                return;

            sectionItem.Command = new ZaldeniaCommand(o =>
            {
                commandMethod?.Invoke(data, new[] { o });
            });
        }

        /// <summary>
        /// Sets the list date of select section items
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sectionItem">section item to set the data to</param>
        /// <param name="FetchTask">task to fetch data from the server</param>
        private static void SetListData<T>(SelectSectionItem<T> sectionItem, Task FetchTask)
        {
            // Runs only after a successful fetch, so a faulted or cancelled task leaves ListItems
            // untouched. ExecuteSynchronously runs it on the completing thread, which may not be
            // the UI thread.
            FetchTask.ContinueWith(t =>
            {
                // Result is read by reflection because the task is typed only as Task. OfType
                // drops elements that are not of type T.
                var data = FetchTask.GetType().GetProperty("Result").GetValue(FetchTask) as IEnumerable;

                sectionItem.ListItems = data.OfType<T>().ToArray();
            }, TaskContinuationOptions.OnlyOnRanToCompletion | TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// Sets the extension data contained in the attribute
        /// </summary>
        /// <param name="sectionItem">sectionItem to set the data to</param>
        /// <param name="globalAttribute">global attribute of the class (type) - should not be null</param>
        /// <param name="attribute">specific attribute of the class (type) - not necessarily null</param>
        private static void SetExtensionData(BaseSectionItem sectionItem, SectionItemAttribute globalAttribute, SectionItemAttribute attribute)
        {
            // Class-level extensions are applied first, so property-level entries with the same
            // key overwrite them.
            DoSetExtensionData(sectionItem, globalAttribute);
            DoSetExtensionData(sectionItem, attribute);
        }

        private static void DoSetExtensionData(BaseSectionItem sectionItem, SectionItemAttribute attribute)
        {
            attribute?.ExtensionData
                     ?.ForEach(kv =>
                     {
                         try
                         {
                             // Keys must name a public property of the concrete item type. Unknown
                             // keys are ignored, and a value that fails to parse skips only that
                             // key.
                             var pi = sectionItem.GetType().GetProperty(kv.Key);
                             if (pi == null)
                                 return;

                             // Enums parse by member name, and int and double use the current
                             // culture. Any other type except object and interfaces is read as
                             // JSON.
                             if (pi.PropertyType.IsEnum)
                                 pi.SetValue(sectionItem, Enum.Parse(pi.PropertyType, kv.Value));
                             else if (pi.PropertyType == typeof(int))
                                 pi.SetValue(sectionItem, int.Parse(kv.Value));
                             else if (pi.PropertyType == typeof(double))
                                 pi.SetValue(sectionItem, double.Parse(kv.Value));
                             else if (pi.PropertyType == typeof(string))
                                 pi.SetValue(sectionItem, kv.Value);
                             else if (pi.PropertyType == typeof(bool))
                                 pi.SetValue(sectionItem, bool.Parse(kv.Value));
                             else if (pi.PropertyType.IsSubclassOf(typeof(object)))
                                 pi.SetValue(sectionItem, JsonConvert.DeserializeObject(kv.Value, pi.PropertyType));
                         }
                         catch (Exception e)
                         {
                             Debug.WriteLine($"Error setting extension for {kv.Key}:\n{e}");
                         }
                     });
        }

        /// <summary>
        /// Returns the save function specific to the property
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data">Data which will be updated with the new value (due to C# limitations the </param>
        /// <param name="prop">Property from which the save function will be generated</param>
        /// <returns></returns>
        private static Action<BaseSectionItem, object> GetSaveFunction<T>(T data, PropertyInfo prop) where T : class
        {
            // Writes the item's current value back to the same property of data. Failures are
            // logged and rethrown to the caller.
            return (s, o) =>
            {
                try
                {
                    prop.SetValue(data, s.GetValue());
                }
                catch (Exception e)
                {
                    Debug.WriteLine($"Could not save property {prop.Name}:\n{e}");
                    throw;
                }
            };
        }

        /// <summary>
        /// Returns the validation function specific to the property
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data">Data included in the title of the validation method (lowercase)</param>
        /// <param name="prop">Property from which the data will be generated</param>
        /// <returns></returns>
        private static Func<BaseSectionItem, bool> GetValidateFunction<T>(T data, PropertyInfo prop) where T : class
        {
            // Validation convention: [PropertyName]Validation returning bool, with two parameters,
            // one of them accepting BaseSectionItem, e.g. NameValidation(BaseSectionItem item,
            // string name). The method is looked up once here, not on each call.
            var Methods = data.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(i => !i.IsStatic && i.ReturnType == typeof(bool)).ToArray();

            //name convention: e.g.: NameValidation(SectionItem item, Name name)
            var validationMethod =
                Methods.FirstOrDefault(m =>
                                           m.Name == prop.Name + "Validation" &&
                                           m.GetParameters().Length == 2 &&
                                           m.GetParameters().Any(i => typeof(BaseSectionItem).IsAssignableFrom(i.ParameterType)));

            // The BaseSectionItem parameter receives the item and the other receives its current
            // value. With no such method, every value validates.
            return si =>
            {
                var response = true;
                //only if there is specific validation method
                if (validationMethod != null)
                    response = (bool)validationMethod.Invoke(data, validationMethod.GetParameters().Select(i => typeof(BaseSectionItem).IsAssignableFrom(i.ParameterType) ? si : si.GetValue()).ToArray());

                return response;
            };
        }

        /// <summary>
        /// Returns a section item type for a given type with a given initial value
        /// </summary>
        /// <param name="type">Type of the section item</param>
        /// <param name="prop">Property info representing the type for the section item</param>
        /// <returns></returns>
        private static BaseSectionItem GetSectionItem(SectionItemType type, PropertyInfo prop)
        {
            // Picks the first concrete BaseSectionItem subclass in this assembly that lists the
            // type and has a parameterless constructor. With several, DefinedTypes order decides.
            // With none, the null result throws and the property is skipped.
            Type item = typeof(SectionGenerator).Assembly.DefinedTypes.FirstOrDefault(i =>
                                                                                         i.IsClass && !i.IsAbstract && i.IsSubclassOf(typeof(BaseSectionItem)) &&
                                                                                         i.GetCustomAttribute<SectionItemConfigurationAttribute>()?.Types.Contains(type) == true &&
                                                                                         i.GetConstructors().Any(c => !c.GetParameters().Any()));

            // Open generic items are closed over the property type, or over BaseListItem for enums
            // to match SetBaseData. For example, an int property gets int as the generic argument.
            if (item.ContainsGenericParameters)
            {
                Type valueType = null;

                if (prop.PropertyType.IsEnum)
                    valueType = typeof(BaseListItem);
                else
                    valueType = prop.PropertyType;

                item = item.MakeGenericType(valueType);
            }

            return Activator.CreateInstance(item) as BaseSectionItem;
        }

        /// <summary>
        /// Gets the translate of a certain type (title, error text or placeholder) of a certain property
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="translateType">Type of the translation (title, error text or placeholder)</param>
        /// <param name="data">data class</param>
        /// <param name="prop">Property to match</param>
        private static string GetTranslate<T>(TranslateType translateType, T data, PropertyInfo prop) where T : class
        {
            // Example for property Name and TranslateType.Title: a non-null T_Name or DisplayName
            // property, then Name_Title() or NameTitle(), then TranslateTitle(prop), then the key
            // "Name_Title" translated.
            string value = null;

            /* Variants to get the translation:
             * --------------------------------
             * 1. Check of class has property equal to name ("T_Prop.Name") or "Display[Name]"
             * 2. Class has a method "[Prop.Name]_[translateType]" e.g. "Name_ErrorText" - method must not need a parameter
             * 3. Class has method with return parameter "TranslateType" with one parameter
             * -------------------------------- */

            var bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            var allProperties = data.GetType().GetProperties(bindingFlags);

            //1.
            if (translateType == TranslateType.Title)
            {
                var transTitle = allProperties.FirstOrDefault(i => i.Name == "T_" + prop.Name || i.Name == "Display" + prop.Name);
                if (transTitle != null)
                {
                    value = transTitle.GetValue(data)?.ToString();
                    if (value != null)
                        return value;
                }
            }

            var allMethods = data.GetType().GetMethods(bindingFlags).Where(i => !i.IsStatic && i.ReturnType == typeof(string)).ToArray();

            //2.
            var method = allMethods.FirstOrDefault(i =>
                                                       i.GetParameters().Length == 0 &&
                                                       (i.Name == $"{prop.Name}_{translateType}" || i.Name == $"{prop.Name}{translateType}"));
            if (method != null)
            {
                value = method?.Invoke(data, Array.Empty<object>())?.ToString();
                if (value != null)
                    return value;
            }

            // This method receives the PropertyInfo, so one method can translate every property.
            var selMethod = allMethods.FirstOrDefault(i => i.GetParameters().Length == 1 && i.Name == $"Translate{translateType}");
            if (selMethod != null)
            {
                value = selMethod?.Invoke(data, new object[] { prop })?.ToString();
                if (value != null)
                    return value;
            }

            return $"{prop.Name}_{translateType}".Translate();
        }
    }

}
