using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable
{
    /// <summary>
    /// Пункт выпадающего списка таблицы: отображаемое имя и значение.
    /// </summary>
    public sealed class ComboBoxItem
    {
        public string Name { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// One item per value of the enumeration whose member is marked browsable (Browsable(true),
        /// BrowsableFloat or BrowsableString) and passes the field filter and whose value the value
        /// filter passes; a value with several names is listed once, under its first name. The item
        /// shows the member's Description, else its name.
        /// </summary>
        public static IEnumerable<ComboBoxItem> GetItems<T>(Func<FieldInfo, bool> fieldFilter, Func<T, bool> valueFilter = null)
            where T : struct, Enum
        {
            return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(field => field.GetCustomAttribute<BrowsableAttribute>()?.Browsable == true
                    || field.IsDefined(typeof(BrowsableFloatAttribute)) || field.IsDefined(typeof(BrowsableStringAttribute)))
                .Where(fieldFilter)
                .Select(field => (Field: field, Value: (T)field.GetValue(null)))
                .Where(item => valueFilter == null || valueFilter(item.Value))
                .GroupBy(item => item.Value)
                .Select(group => group.First())
                .Select(item => new ComboBoxItem
                {
                    Name = item.Field.GetCustomAttribute<DescriptionAttribute>()?.Description ?? item.Field.Name,
                    Value = item.Value
                });
        }
    }
}
