using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ProgramRelayFBD.Properties;
using Jalmenex.General;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    /// <summary>
    /// Ячейка со значением-изображением для столбца, содержащего тип  компонента.
    /// </summary>
    public class DataGridViewComponentTypeCell : DataGridViewImageCell
    {
        /// <summary>
        /// Связывает тип компонента с некоторым изображением.
        /// </summary>
        public static Dictionary<ComponentTypesEnum, Image> ImageDictionary;

        /// <summary>
        /// Статический конструктор.
        /// </summary>
        static DataGridViewComponentTypeCell()
        {
            ImageDictionary = new Dictionary<ComponentTypesEnum, Image>();
            // FB has no image on purpose, so FB rows show an empty image cell.
            ImageDictionary.Add(ComponentTypesEnum.FB, null);
            ImageDictionary.Add(ComponentTypesEnum.Macro, Resources.Macro_16);
            ImageDictionary.Add(ComponentTypesEnum.DeviceTemplate, Resources.DeviceTemplate_16);
            // Fails at type initialization if a new enum member is added without an image entry.
            // Only the count is compared, not the keys themselves.
            if (ImageDictionary.Keys.Count != Enum.GetNames(typeof (ComponentTypesEnum)).Length)
                throw new KeyNotFoundException("ImageDictionary");
        }

        public override Type ValueType
        {
            get { return typeof(ComponentTypesEnum); }
            set
            {
                // The value type is fixed. Assigning any other type throws FormatException.
                if (value != typeof(ComponentTypesEnum))
                    throw new FormatException();
            }
        }

        /// <summary>
        /// Форматирует значение типа ComponentTypesEnum в соот.  изображение.
        /// </summary>
        protected override object GetFormattedValue(object value, int  rowIndex,
            ref DataGridViewCellStyle cellStyle, 
            System.ComponentModel.TypeConverter valueTypeConverter,
            System.ComponentModel.TypeConverter formattedValueTypeConverter, 
            DataGridViewDataErrorContexts context)
        {
            // A null value gives no image. A non-enum value would throw when it is cast.
            if (value == null)
                return null;
            
            return ImageDictionary[ (ComponentTypesEnum)value ];
        }
    }

    /// <summary>
    /// Столбец, содержащий тип компонента. Используется для
    /// компонентов в панели компонентов и файл в менеджере файлов.
    /// </summary>
    internal sealed class DataGridViewComponentTypeColumn : DataGridViewImageColumn
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public DataGridViewComponentTypeColumn()
        {
            CellTemplate = new DataGridViewComponentTypeCell();
            SortMode = DataGridViewColumnSortMode.Automatic;
            AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            // A fixed 30 px width is enough for a 16 px icon.
            Width = 30;
        }
    }
}
