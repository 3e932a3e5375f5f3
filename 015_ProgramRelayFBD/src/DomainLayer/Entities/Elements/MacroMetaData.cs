/*
 * Metadata for a macro component: a password flag, input and output lists, plus the preview image,
 * tags, dates and descriptive fields from the base class. It reports its type as Macro, builds a
 * MacroDetailsView filled from itself, and exposes the base snapshot. CreateWithScreenshot and
 * CreateWithoutScreenshot both go through one private Copy that carries the same set of fields and
 * differs only in the image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.PresentationLayer.Views;

namespace ProgramRelayFBD.DomainLayer.Macroes
{
    [Serializable]
    public class MacroMetaData : ComponentMetaDataBase
    {
        private bool _password;

        /// <summary>
        /// The field reference never changes, but Inputs returns this list itself, so callers can
        /// edit its contents.
        /// </summary>
        private readonly List<MacroMetaDataInput> _inputs;

        private readonly List<MacroMetaDataOutput> _outputs;

        // Нужно ли вводить пароль для проекта, в котором используется макрос.
        public bool Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
            }
        }

        //  Входы макроса.
        public List<MacroMetaDataInput> Inputs
        {
            get
            {
                return _inputs;
            }
        }

        // Выходы макроса.
        public List<MacroMetaDataOutput> Outputs
        {
            get
            {
                return _outputs;
            }
        }

        public override ComponentTypesEnum Type
        {
            get { return ComponentTypesEnum.Macro; }
        }

        public override System.Windows.Forms.Control CreateMetaDataView()
        {
            // Each call creates a new view and fills it from this instance.
            var view = new MacroDetailsView
            {
                Dock = System.Windows.Forms.DockStyle.Top
            };
            view.DisplayMetaData(this);
            return view;
        }

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        public MacroMetaData() : base(null, null, new DateTime(), new DateTime())
        {
            // The base receives a null image, null tags and DateTime.MinValue for both dates, and
            // both lists start empty.
            _inputs = new List<MacroMetaDataInput>();
            _outputs = new List<MacroMetaDataOutput>();
        }

        public  MacroMetaData(
            Image previewImage, 
            IEnumerable<string> tags,
            DateTime creationDateTime,
            DateTime modificationDateTime,
            IEnumerable<MacroMetaDataInput> inputs, 
            IEnumerable<MacroMetaDataOutput> outputs) 
            : base(previewImage, tags, creationDateTime, modificationDateTime)
        {
            // ToList gives this object its own lists. A null inputs or outputs sequence throws.
            _inputs = inputs.ToList();
            _outputs = outputs.ToList();
        }

        public ComponentMetaDataSnapshot CreateSnapshot()
        {
            // Public wrapper over the base CreateMetaDataSnapshot.
            return CreateMetaDataSnapshot();
        }

        /// <summary>
        /// Copy of the metadata with the given picture, as a library entry keeps it.
        /// </summary>
        public static MacroMetaData CreateWithScreenshot(Image screenshot, MacroMetaData metaData)
        {
            return Copy(metaData, screenshot);
        }

        /// <summary>
        /// Copy of the metadata without a picture, as the project keeps it.
        /// </summary>
        public static MacroMetaData CreateWithoutScreenshot(MacroMetaData metaData)
        {
            return Copy(metaData, null);
        }

        private static MacroMetaData Copy(MacroMetaData metaData, Image image)
        {
            // Inputs and Outputs pass through the constructor's ToList, so the copy gets new lists
            // holding the same item objects. The object initializer sets the descriptive fields
            // after the constructor runs.
            return new MacroMetaData(image, metaData.Tags, metaData.CreationDateTime, metaData.ModificationDateTime,
                metaData.Inputs, metaData.Outputs)
            {
                Name = metaData.Name,
                UniqueId = metaData.UniqueId,
                ModificationId = metaData.ModificationId,
                GroupName = metaData.GroupName,
                Author = metaData.Author,
                Description = metaData.Description,
                Password = metaData.Password
            };
        }
    }
}
