/*
 * Builds a diagram element for an input array variable from a macro template and lists its
 * editable properties. Create loads ExternalData.dll into a temporary AppDomain, asks it for a
 * macro stream matching the variable type, and sizes the element from that macro. It also stores
 * the macro's serialized form in the caller's dictionary, keyed by the macro's unique id.
 * CreateListProperty then adds the browsable public properties of the nested property object to
 * the element's property list.
 */
namespace ProgramRelayFBD
{
    using Macroes;
    using Nevron.GraphicsCore;
    using Jalmenex.ExternalInterfaces;
    using Jalmenex.MessageBox;
    using Jalmenex.ProgrammableRelay;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;

    [Serializable]
    public class ElementArrayVariableIn : ElementMacro
    {
        private PropertyArrayVariableIn propertyArray;

        public ElementArrayVariableIn()
        {
        }

        /// <summary>
        /// Creates the property object bound to this element. Every element made through Create
        /// gets its properties here.
        /// </summary>
        private ElementArrayVariableIn(Macro macroDocument, NSizeF size)
            : base(macroDocument, size)
        {
            this.propertyArray = new PropertyArrayVariableIn(this);
        }

        internal static ElementArrayVariableIn Create(Dictionary<Guid, TemplateStream> macroes, VariableType type)
        {
            ElementArrayVariableIn element = null;

            // The external assembly is loaded into its own domain so it can be unloaded in the
            // finally block.
            AppDomain newDomain = AppDomain.CreateDomain("Macroes");
            try
            {
                string path = AppDomain.CurrentDomain.BaseDirectory + "ExternalData.dll";
                // The object is created inside the new domain and used through the IMacroes
                // interface.
                IMacroes macroesInterface = (IMacroes)newDomain.CreateInstanceFromAndUnwrap(path, "ExternalData.Macroes");

                // Any variable type not matched below keeps the Connection macro.
                ElementType macroType = ElementType.Connection;
                switch (type)
                {
                    case VariableType.Discrete:
                        macroType = ElementType.Connection;
                        break;
                    case VariableType.INT8:
                    case VariableType.INT16:
                    case VariableType.INT32:
                        macroType = ElementType.Integer;
                        break;
                    case VariableType.Float:
                        macroType = ElementType.Float;
                        break;
                }
                using (Stream macro = macroesInterface.GetMacro(macroType))
                {
                    Macro macroDocument = Macro.LoadMacro(macro);
                    // Height grows with the larger pin count while width stays 24. For example, 3
                    // inputs and 2 outputs give 4 + 3 * 4 = 16.
                    int size = Math.Max(macroDocument.Inputs, macroDocument.Outputs);
                    element = new ElementArrayVariableIn(macroDocument, new NSizeF(24f, (float)(4 + (size * 4))));
                    element.propertyArray.ValueType = type;

                    TemplateStream template;
                    // A template is written only when the dictionary has none for this id or its
                    // IdLastUpdating differs. A matching entry is left as it is.
                    if (!macroes.TryGetValue(macroDocument.UniqueId, out template) || !Object.Equals(template.IdLastUpdating, macroDocument.IdLastUpdating))
                    {
                        template = new TemplateStream(macroDocument.IdLastUpdating, false);
                        macroDocument.SaveMacro(template);

                        macroes[macroDocument.UniqueId] = template;
                    }
                }
            }
            catch (Exception)
            {
                // Every exception is reported as a problem with ExternalData.dll. A failure before
                // construction returns null. A failure after construction, such as in SaveMacro,
                // still returns the built element.
                MessageBoxEx.Show(string.Format(Properties.Resources.String252, "ExternalData.dll"), Properties.Resources.AppTitle,
                    MessageBoxButtons.OK, Nevron.UI.WinForm.NSystemImages.Error);
            }
            finally
            {
                // The domain is unloaded whether or not loading succeeded.
                AppDomain.Unload(newDomain);
            }

            return element;
        }

        protected override void CreateListProperty()
        {
            base.CreateListProperty();

            // DeclaredOnly skips properties inherited from PropertyElement. Only those declared on
            // the nested class are added here, after the base list.
            MemberInfo[] items = this.propertyArray.GetType().GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].MemberType == MemberTypes.Property)
                {
                    PropertyInfo property = (PropertyInfo)items[i];

                    BrowsableAttribute browsable = (BrowsableAttribute)Attribute.GetCustomAttribute(property, typeof(BrowsableAttribute));
                    // A property without a Browsable attribute counts as visible.
                    if (browsable == null || browsable.Browsable)
                    {
                        // Each item captures the property's value at the moment the list is built.
                        this.listPropertyElements.AddProperty(property.Name, new ArrayProperty.PropertyItem(property.Name,
                            property.GetValue(this.propertyArray, null), property.GetCustomAttributes(true), this.propertyArray));
                    }
                }
            }
        }

        [Serializable]
        internal class PropertyArrayVariableIn : PropertyElement
        {
            private ValueProperty arraySize;
            [TypeConverter(typeof(EnumTypeConverter))]
            [MyCategory("String55")]
            [MyDisplayName("String195")]
            public VariableType ValueType
            {
                get { return this.valueType; }
                set { this.valueType = value; }
            }
            /// <summary>
            /// Returning false makes the property grid treat ValueType as unchanged from default,
            /// so it is not persisted by designer serialization.
            /// </summary>
            private bool ShouldSerializeValueType()
            {
                return false;
            }
            private VariableType valueType;
            [MyCategory("String55")]
            [TypeConverter(typeof(ValueTypeConverter))]
            [MyDisplayName("String246")]
            public ValueProperty ArraySize
            {
                get { return this.arraySize; }
                set { this.arraySize = value; }
            }
            /// <summary>
            /// The same rule as ValueType applies to ArraySize.
            /// </summary>
            private bool ShouldSerializeArraySize()
            {
                return false;
            }

            public PropertyArrayVariableIn()
            { }
            internal PropertyArrayVariableIn(Element element)
                : base(element)
            {
                this.ArraySize = new ValueProperty(1, 1, int.MaxValue);
            }

            public override object Clone()
            {
                PropertyArrayVariableIn item = (PropertyArrayVariableIn)base.Clone();
                // ArraySize is replaced with its own clone, so the copy and the original do not
                // share one ArraySize object.
                item.ArraySize = (ValueProperty)this.ArraySize.Clone();
                return item;
            }
        }
    }
}
