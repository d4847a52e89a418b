/*
 * Flattens a bound list for MvvmCross binding: each top-level item is kept, and when it is a
 * BaseListSection whose ListItems is not null, its children follow it directly. Null entries from
 * either level are dropped, and a null input gives null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.BL.List;
using static Zaldenia.Core.Extensions;
using MvvmCross.Converters;

namespace Zaldenia.Android.Base.Mvx.Converters;

public class FlattenListConverter : MvxValueConverter<ObservableCollection<IListItem>, ObservableCollection<IListItem>>
{
    protected override ObservableCollection<IListItem>? Convert
    (
        ObservableCollection<IListItem>? value,
        Type targetType,
        object parameter,
        CultureInfo culture
    )
    {
        if (value == null)
        {
            return default;
        }

        var listItems = new List<IListItem?>();

        foreach (var item in value)
        {
            listItems.Add(item);

            // Example: [sectionA(x, y), z] becomes [sectionA, x, y, z]. Only one level is opened,
            // so a section inside ListItems is added but its own children are not.
            if (item is BaseListSection { ListItems: not null } listItem)
            {
                listItems.AddRange(listItem.ListItems);
            }
        }

        return listItems.Where(i => i is not null).ToObservableCollection()!;
    }
}
