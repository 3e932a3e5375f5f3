/*
 * Image cell that shows an icon for a component type value instead of text. The static map gives
 * each enum member its image, or null for types shown without one. The static constructor refuses
 * to initialise the class unless the map has one key per distinct enum value.
 */
using Jalmenex.General;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer
{
    public class DataGridViewComponentTypeCell : DataGridViewImageCell
    {
        public static Dictionary<ComponentTypesEnum, Image> ImageDictionary =
            new Dictionary<ComponentTypesEnum, Image>
            {
                { ComponentTypesEnum.Undefined, null },
                { ComponentTypesEnum.Macro, Resources.Macro_16 },
                { ComponentTypesEnum.ProgrammabelRelay, Resources.DeviceTemplate_16 },
                { ComponentTypesEnum.StandardFunction, Resources.FunctionSt_16 },
                { ComponentTypesEnum.StandardFunctionBlock, Resources.FunctionBlockSt_16 },
                { ComponentTypesEnum.VisualizationStyle, null }
            };

        public override Type ValueType
        {
            get => typeof(ComponentTypesEnum);
            set
            {
                // Any value type other than the enum is rejected with FormatException; assigning
                // the enum type itself is accepted and changes nothing.
                if (value != typeof(ComponentTypesEnum))
                {
                    throw new FormatException();
                }
            }
        }

        static DataGridViewComponentTypeCell()
        {
            // Distinct counts enum values, so members sharing a number count once. An enum member
            // added without a map entry makes the type initializer throw on first use of the
            // class.
            if (ImageDictionary.Keys.Count != Enum.GetValues(typeof(ComponentTypesEnum)).Cast<ComponentTypesEnum>().Distinct().Count())
            {
                throw new KeyNotFoundException(nameof(ImageDictionary));
            }
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
            TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // A null value shows no image; any other value is cast to the enum and looked up in
            // the map.
            if (value is null)
            {
                return null;
            }

            return ImageDictionary[(ComponentTypesEnum)value];
        }
    }
}
