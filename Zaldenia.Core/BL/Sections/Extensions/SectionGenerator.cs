/*
 * Turns an annotated object into a Section by reflection. ToSection takes each readable and
 * writable property that carries SectionItemAttribute and has GetSectionItem build a matching item
 * type from this assembly. SetBaseData and SetExtensionData then configure the item, with the
 * type-level attribute supplying fallbacks. Texts, validation, tap commands and dropdown lists are
 * found on the data object by naming conventions built from the property name. Each item's save
 * delegate writes back into the same property, and a property whose setup throws is logged and
 * left out.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.BL.List;
using Zaldenia.Core.BL.Sections.Contracts;
using Zaldenia.Core.Commands;
using Zaldenia.Core.Common;
using Newtonsoft.Json;

namespace Zaldenia.Core.BL.Sections.Extensions
{
    public static class SectionGenerator
    {
        public static Section ToSection<T>(this T data)
            where T : class
        {
            var props = data.GetType()
                .GetProperties()
                .Where(i => i.CanRead && i.CanWrite && i.GetCustomAttribute<SectionItemAttribute>() != null)
                .Select(p => new Tuple<PropertyInfo, SectionItemAttribute>(p,
                    p.GetCustomAttributes().FirstOrDefault(a => a.GetType() == typeof(SectionItemAttribute)) as SectionItemAttribute))
                .ToArray();

            var globalAttribute = data.GetType().GetCustomAttribute<SectionItemAttribute>();

            var sectionItems = props
                .Select(i =>
                {
                    var prop = i.Item1;
                    var attribute = i.Item2;

                    Debug.WriteLine($"Creating section item for property {prop.Name}");
                    // An exception while building one item drops only that item; the other
                    // properties are still processed.
                    try
                    {
                        var sectionItem = GetSectionItem(attribute.Type, prop);
                        if (sectionItem == null)
                        {
                            return null;
                        }

                        SetBaseData(sectionItem, data, prop, globalAttribute, attribute);
                        SetExtensionData(sectionItem, globalAttribute, attribute);
                        return sectionItem;
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine($"Error creating SectionItem for {prop.Name}:\n{ex}");
                        return null;
                    }
                })
                .Where(i => i != null)
                .ToArray();

            return new Section
            {
                Id = data.GetType().FullName,
                IsVisible = true,
                ListItems = sectionItems.Cast<IListItem>().ToObservableCollection(),
                Title = globalAttribute?.Title?.Translate()
            };
        }

        /// <summary>
        /// Flags take the property attribute's value, then the type attribute's value, then a fixed
        /// default. Texts instead fall back to GetTranslate and then to the property name.
        /// </summary>
        private static void SetBaseData(BaseSectionItem sectionItem, object data, PropertyInfo prop,
            SectionItemAttribute globalAttribute, SectionItemAttribute attribute)
        {
            sectionItem.Title = attribute.Title?.Translate() ?? GetTranslate(TranslateType.Title, data, prop) ?? prop.Name;
            sectionItem.ErrorText = attribute.ErrorText?.Translate() ?? GetTranslate(TranslateType.Error_Text, data, prop) ?? prop.Name;
            sectionItem.AutoValidate = attribute?.AutoValidate ?? globalAttribute?.AutoValidate ?? false;
            sectionItem.AutoValidateAfter =
                attribute?.AutoValidateAfter ?? globalAttribute?.AutoValidateAfter ?? TimeSpan.Zero;
            sectionItem.Inverted = attribute?.Inverted ?? globalAttribute?.Inverted ?? false;
            // Every item gets the data object's Id when the object is an IListItem, otherwise
            // null, so all items of one section share that Id.
            sectionItem.Id = (data as IListItem)?.Id;
            sectionItem.IsRequired = attribute?.IsRequired ?? globalAttribute?.IsRequired ?? false;
            sectionItem.IsEnabled = attribute?.IsEnabled ?? globalAttribute?.IsEnabled ?? false;
            sectionItem.Placeholder = attribute.Placeholder?.Translate() ?? GetTranslate(TranslateType.Placeholder, data, prop) ?? prop.Name;
            // Without a matching validation method, the item keeps the validator its constructor
            // set, such as InputSectionItem's default.
            sectionItem.ValidateFunction = GetValidateFunction(data, prop) ?? sectionItem.ValidateFunction;
            sectionItem.OnSave = GetSaveFunction(data, prop);

            GetCommand(sectionItem, data, prop);

            // The current enum value is matched by its integer written as text; for example, a
            // value of 2 selects the list item whose Id is "2". The (int) unboxing needs an
            // int-backed enum, otherwise the exception reaches ToSection and the property is
            // dropped.
            if (prop.PropertyType.IsEnum)
            {
                var listItems = prop.PropertyType.ConvertEnumToListItems();
                sectionItem.SetDefaultValue(listItems.FirstOrDefault(i => i.Id == ((int)prop.GetValue(data)).ToString()));

                if (sectionItem is SelectSectionItem<BaseListItem> selectSectionItem)
                {
                    selectSectionItem.ListItems = listItems;
                }
            }
            else if (sectionItem.GetType().IsGenericType && sectionItem.GetType().GetGenericTypeDefinition() == typeof(SelectSectionItem<>))
            {
                // List loading only runs when the dropdown's element type is exactly the property
                // type; otherwise not even a default value is set.
                if (sectionItem.GetType().GenericTypeArguments.First() != prop.PropertyType)
                {
                    return;
                }

                try
                {
                    sectionItem.SetDefaultValue(prop.GetValue(data));

                    // The choices come from a non-public instance method with no parameters that
                    // returns a Task and is named like FetchCountrys for a property Country.
                    var method = "Fetch" + prop.Name + "s";
                    Debug.WriteLine("Fetching data with method " + method + " on " + data.GetType().Name);

                    var res = data.GetType()
                        .GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
                        ?.Invoke(data, new object[] { }) as Task;

                    // SetListData is closed over the property type at run time. If no Fetch method
                    // exists, res is null and the exception is swallowed below, so the default
                    // value stays set but ListItems stays unset.
                    typeof(SectionGenerator)
                        .GetMethod(nameof(SetListData),
                            BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
                        ?.MakeGenericMethod(prop.PropertyType)
                        .Invoke(null, new object[] { sectionItem, res });
                }
                catch (Exception)
                {
                    // ignore - just cant get list
                }
            }
            else
            {
                sectionItem.SetDefaultValue(prop.GetValue(data));
            }
        }

        /// <summary>
        /// Wraps an instance method named like CountrysTapped for a property Country in a command
        /// that passes the command parameter as its single argument. Without such a method, Command
        /// is left as it was.
        /// </summary>
        private static void GetCommand(BaseSectionItem sectionItem, object data, PropertyInfo prop)
        {
            var method = prop.Name + "sTapped";
            Debug.WriteLine("Fetching tap command with method " + method + " on " + data.GetType().Name);

            var res = data.GetType()
                .GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            if(res == null)
            {
                return;
            }

            sectionItem.Command = new ZaldeniaCommand((o) => res?.Invoke(data, new object[]{o} ));
        }

        /// <summary>
        /// Assigns the list only after the task completes successfully, so a faulted or cancelled
        /// fetch leaves ListItems unchanged. Result is read by reflection because its type is
        /// unknown here, and OfType drops elements that are not T.
        /// </summary>
        private static void SetListData<T>(SelectSectionItem<T> sectionItem, Task FetchTask)
        {
            FetchTask.ContinueWith(t =>
            {
                var res = FetchTask.GetType().GetProperty("Result").GetValue(FetchTask) as IEnumerable;
                sectionItem.ListItems = res.OfType<T>().ToArray();
            }, TaskContinuationOptions.OnlyOnRanToCompletion | TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// Type-level entries are applied first, so for a key set in both attributes the property's
        /// value wins.
        /// </summary>
        private static void SetExtensionData(BaseSectionItem sectionItem, SectionItemAttribute globalAttribute,
            SectionItemAttribute attribute)
        {
            DoSetExtensionData(sectionItem, globalAttribute);
            DoSetExtensionData(sectionItem, attribute);
        }

        /// <summary>
        /// Each key names a public property of the item, and its string value is converted to that
        /// property's type. Enums are parsed, int and double are parsed with the current culture,
        /// bool is parsed, strings are taken as they are, and other class or struct types are read
        /// from JSON. For example, "NumberOfLines" with "3" sets 3 on a MultiLineSectionItem.
        /// Unknown keys are skipped, and a failing entry is logged without stopping the rest.
        /// </summary>
        private static void DoSetExtensionData(BaseSectionItem sectionItem, SectionItemAttribute attribute)
        {
            if (attribute?.ExtensionData == null)
            {
                return;
            }

            foreach (var extensionData in attribute.ExtensionData)
                try
                {
                    var info = sectionItem.GetType().GetProperty(extensionData.Key);
                    if (info == null)
                    {
                        continue;
                    }
                    if (info.PropertyType.IsEnum)
                    {
                        info.SetValue(sectionItem, Enum.Parse(info.PropertyType, extensionData.Value));
                    }
                    else if (info.PropertyType == typeof(int))
                    {
                        info.SetValue(sectionItem, int.Parse(extensionData.Value));
                    }
                    else if (info.PropertyType == typeof(double))
                    {
                        info.SetValue(sectionItem, double.Parse(extensionData.Value));
                    }
                    else if (info.PropertyType == typeof(string))
                    {
                        info.SetValue(sectionItem, extensionData.Value);
                    }
                    else if (info.PropertyType == typeof(bool))
                    {
                        info.SetValue(sectionItem, bool.Parse(extensionData.Value));
                    }
                    else if (info.PropertyType.IsSubclassOf(typeof(object)))
                    {
                        info.SetValue(sectionItem, JsonConvert.DeserializeObject(extensionData.Value, info.PropertyType));
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine($"Error setting extension for {extensionData.Key}:\n{ex}");
                }
        }

        /// <summary>
        /// For enum properties, a selected BaseListItem is turned back into the enum from its
        /// integer Id, so Id "2" gives the member with value 2. Other values must already fit the
        /// property type. Errors are rethrown, so BaseSection.Save stops at the failing item.
        /// </summary>
        private static Action<BaseSectionItem, object> GetSaveFunction<T>(T data, PropertyInfo prop)
            where T : class
        {
            return (s, o) =>
            {
                try
                {
                    var value = s.GetValue();
                    prop.SetValue(data, prop.PropertyType.IsEnum && value is BaseListItem item ? Enum.ToObject(prop.PropertyType, int.Parse(item.Id)) : value);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine($"Could not save property {prop.Name}:\n{ex}");
                    throw;
                }
            };
        }

        /// <summary>
        /// Looks for a bool instance method named like EmailValidation with exactly two parameters,
        /// at least one of them typed as BaseSectionItem or a subclass, and returns null if there
        /// is none. Parameters of such a type receive the item, and the other parameter receives
        /// the item's value.
        /// </summary>
        private static Func<BaseSectionItem, bool> GetValidateFunction<T>(T data, PropertyInfo prop) where T : class
        {
            var methods = data.GetType()
                .GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)
                .Where(i => !i.IsStatic && i.ReturnType == typeof(bool))
                .ToArray();

            var validationMethod = methods.FirstOrDefault(m =>
                m.Name == prop.Name + "Validation" && m.GetParameters().Length == 2 &&
                m.GetParameters().Any(i => typeof(BaseSectionItem).IsAssignableFrom(i.ParameterType)));
            if (validationMethod == null)
            {
                return null;
            }

            return si =>
            {
                var result = true;
                if (validationMethod != null)
                {
                    result = (bool)validationMethod.Invoke(data, validationMethod.GetParameters().Select(i => typeof(BaseSectionItem).IsAssignableFrom(i.ParameterType) ? si : si.GetValue()).ToArray());
                }

                return result;
            };
        }

        /// <summary>
        /// Takes the first concrete BaseSectionItem subclass with a public parameterless
        /// constructor whose configuration attribute lists the requested type; for example, both
        /// Input and EmailInput lead to InputSectionItem. If nothing matches, the next access
        /// throws and ToSection drops the property.
        /// </summary>
        private static BaseSectionItem GetSectionItem(SectionItemType type, PropertyInfo prop)
        {
            var typeInfo = typeof(SectionGenerator).Assembly.DefinedTypes.FirstOrDefault(i =>
                i.IsClass && !i.IsAbstract && i.IsSubclassOf(typeof(BaseSectionItem)) &&
                i.GetCustomAttribute<SectionItemConfigurationAttribute>()?.Types.Contains(type) == true &&
                i.GetConstructors().Any(c => !c.GetParameters().Any()));

            Type sectionItemType = typeInfo;
            if (sectionItemType.ContainsGenericParameters)
            {
                Type genericType = null;
                if (prop.PropertyType.IsEnum)
                {
                    genericType = typeof(BaseListItem);
                }
                else
                {
                    genericType = prop.PropertyType;
                }

                sectionItemType = sectionItemType.MakeGenericType(genericType);
            }

            return Activator.CreateInstance(sectionItemType) as BaseSectionItem;
        }

        /// <summary>
        /// Stops at the first non-null text. It tries, for titles only, a property named T_ or
        /// Display plus the property name. For a property Email and Placeholder it then tries
        /// methods Email_Placeholder and EmailPlaceholder, then TranslatePlaceholder given the
        /// PropertyInfo, and finally translates the key Email_Placeholder.
        /// </summary>
        private static string GetTranslate<T>(TranslateType translateType, T data, PropertyInfo prop)
            where T : class
        {
            string res = null;

            var properties = data.GetType()
                .GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            if (translateType == TranslateType.Title)
            {
                var property = properties.FirstOrDefault(i => i.Name == "T_" + prop.Name || i.Name == "Display" + prop.Name);

                if (property != null)
                {
                    res = property.GetValue(data)?.ToString();
                    if (res != null)
                    {
                        return res;
                    }
                }
            }

            var methods = data.GetType()
                .GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)
                .Where(i => !i.IsStatic && i.ReturnType == typeof(string))
                .ToArray();

            var method = methods.FirstOrDefault(i => i.GetParameters().Length == 0 && 
                                                     (i.Name == $"{prop.Name}_{translateType}" ||
                                                      i.Name == $"{prop.Name}{translateType}"));

            if (method != null)
            {
                res = method?.Invoke(data, new object[] { })?.ToString();
                if (res != null)
                {
                    return res;
                }
            }

            var translateMethod = methods.FirstOrDefault(i => i.GetParameters().Length == 1 && (i.Name == $"Translate{translateType}"));

            if (translateMethod != null)
            {
                res = translateMethod?.Invoke(data, new object[] { prop })?.ToString();
                if (res != null)
                {
                    return res;
                }
            }
            return $"{prop.Name}_{translateType}".Translate();
        }
    }
}
