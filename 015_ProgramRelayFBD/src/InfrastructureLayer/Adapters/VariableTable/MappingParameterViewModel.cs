/*
 * Adapts one variable's mapping parameter to a property grid. Each editable property keeps its
 * value in a ValueWithDefault and forwards every change, keyed by VariableUId, to the
 * IMappingParameterComponent that owns the model. The component can answer through the
 * IRefreshMappingParameterViewModel methods, which write back through the same setters. The
 * ICustomTypeDescriptor members hide properties whose DependentBrowsable conditions fail, and the
 * private ShouldSerialize methods tell the grid which values differ from their defaults. The
 * presenter creates instances either from model data or as an empty placeholder with Guid.Empty
 * and EmptyMappingParameterComponent.Instance.
 */
using System.ComponentModel;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation;
using Jalmenex.ExternalInterfaces;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System;
using System.Linq;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    public sealed class MappingParameterViewModel : MVP.BaseViewModelWithDataAnnotation, IRefreshMappingParameterViewModel, ICustomTypeDescriptor
    {
        /// <summary>
        /// Each field pairs the current value with its default. ChangeValue's result replaces the
        /// field, so the default survives every edit and the ShouldSerialize methods can compare
        /// against it.
        /// </summary>
        private ValueWithDefault<string> _name;
        private ValueWithDefault<string> _minimum;
        private ValueWithDefault<string> _maximum;
        private ValueWithDefault<Visibility> _visible;
        private ValueWithDefault<Editable> _editableByNetwork;
        private ValueWithDefault<bool> _archivable;
        private ValueWithDefault<MappingType> _mappingType;
        private ValueWithDefault<string> _path;
        /// <summary>
        /// The setter stores the caller's list as given; only the constructor makes its own copy.
        /// </summary>
        private List<(ushort Order, string Value)> _enumValues;
        private readonly IMappingParameterComponent _component;
        /// <summary>
        /// There is one formatter per view model. It is handed to the component with minimum,
        /// maximum, mapping type and enum changes so the component can parse text for the
        /// variable's type.
        /// </summary>
        private readonly VariableTypeFormatter _formatter;

        /// <summary>
        /// Hidden from the grid. It identifies the variable in every component call, and the
        /// presenter compares it to skip updates meant for another variable.
        /// </summary>
        [Browsable(false)]
        public Guid VariableUId
        {
            get;
        }

        /// <summary>
        /// Hidden. MappingTypeEnumConverter reads it to fill the MappingType drop-down, and the
        /// presenter replaces it when the variable type changes.
        /// </summary>
        [Browsable(false)]
        public MappingType[] SupportedMappingTypes { get; set; }

        /// <summary>
        /// Hidden. These are the path hints the presenter returns from GetAll and carries into each
        /// rebuilt view model.
        /// </summary>
        [Browsable(false)]
        public string[] Paths { get; }

        [MyDisplayName(nameof(Resources.VariableTable_ParameterName))]
        [Required(AllowEmptyStrings = false, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.StringValueContainsSpace))]
        [StringLength(200, MinimumLength = 1, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.VariableTable_NameLengthRange))]
        [MyDescription(nameof(Resources.VariableTable_MappingParameterNameDescription))]
        [MappingParameterNameValidator]
        public string Name
        {
            get
            {
                return _name.Value;
            }
            set
            {
                // Only a name for which Validate returns true reaches the component. The typed
                // text is stored and announced either way, so an invalid name stays in the grid
                // while the component is not told of it.
                if (Validate(value, nameof(Name)))
                    _component.ChangeName(value, VariableUId);

                _name = _name.ChangeValue(value);
                OnPropertyChanged(nameof(Name));
            }
        }

        [MyDisplayName(nameof(Resources.VariableTable_MinimumValue))]
        [MyDescription(nameof(Resources.VariableTable_MappingParameterMinimumDescription))]
        [DependentReadOnly(NameProperty = nameof(MappingType), Value = MappingType.Enum)]
        public string Minimum
        {
            get
            {
                return _minimum.Value;
            }
            set
            {
                // The field is updated before the component call, so if the component throws on
                // text it cannot use, the field already holds that text. Exceptions from either
                // step are left to the chained handlers under the Minimum property name. Maximum
                // follows the same order.
                CatchExceptions(() =>
                {
                    _minimum = _minimum.ChangeValue(value);
                    _component.ChangeMinimum(value, VariableUId, _formatter);
                }, nameof(Minimum)).
                HandleException<ApplicationException>().
                HandleUnhandledException();

                OnPropertyChanged(nameof(Minimum));
            }
        }

        [MyDisplayName(nameof(Resources.VariableTable_MaximumValue))]
        [MyDescription(nameof(Resources.VariableTable_MappingParameterMaximumDescription))]
        [DependentReadOnly(NameProperty = nameof(MappingType), Value = MappingType.Enum)]
        public string Maximum
        {
            get
            {
                return _maximum.Value;
            }
            set
            {
                CatchExceptions(() =>
                {
                    _maximum = _maximum.ChangeValue(value);
                    _component.ChangeMaximum(value, VariableUId, _formatter);
                }, nameof(Maximum)).
                HandleException<ApplicationException>().
                HandleUnhandledException();

                OnPropertyChanged(nameof(Maximum));
            }
        }

        [MyDisplayName(nameof(Resources.VariableTable_Visibility))]
        [TypeConverter(typeof(EnumTypeConverter))]
        [MyDescription(nameof(Resources.VariableTable_MappingParameterVisibleDescription))]
        public Visibility Visible
        {
            get
            {
                return _visible.Value;
            }
            set
            {
                _visible = _visible.ChangeValue(value);
                _component.ChangeVisible(value, VariableUId);
                OnPropertyChanged(nameof(Visible));
            }
        }

        [MyDisplayName(nameof(Resources.VariableTable_MappingParameterPath))]
        [MyDescription(nameof(Resources.VariableTable_MappingParameterPathDescription))]
        [StringLength(200, MinimumLength = 0, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.VariableTable_ParameterPathLength))]
        [MappingParameterPathValidator]
        public string Path
        {
            get
            {
                return _path.Value;
            }
            set
            {
                var newPath = value!;
                if (Validate(newPath, nameof(Path)))
                    newPath = _component.ChangePath(value, VariableUId);

                _path = _path.ChangeValue(newPath);
                OnPropertyChanged(nameof(Path));
            }
        }

        /// <summary>
        /// RefreshProperties.All makes the grid re-query every property after a change.
        /// GetProperties then filters again, so EnumValues can appear or disappear.
        /// </summary>
        [MyDisplayName(nameof(Resources.VariableTable_MappingType))]
        [TypeConverter(typeof(MappingTypeEnumConverter))]
        [MyDescription(nameof(Resources.VariableTable_MappingParameterMappingTypeDescription))]
        [RefreshProperties(RefreshProperties.All)]
        public MappingType MappingType
        {
            get
            {
                return _mappingType.Value;
            }
            set
            {
                // The component picks the effective type, which may differ from the one requested.
                // It receives the current enum values, the formatter and this view model, so it
                // can push new limits and enum values back through the refresh methods.
                var newMappingType = MappingParameterTranslator.From(_component.ChangeMappingType(MappingParameterTranslator.To(value), VariableUId, EnumValues, _formatter, this));
                // An unchanged result skips the field update and PropertyChanged, though the
                // component has already been called.
                if (newMappingType == _mappingType.Value)
                    return;

                _mappingType = _mappingType.ChangeValue(newMappingType);
                OnPropertyChanged(nameof(MappingType));
            }
        }

        [MyDisplayName(nameof(Resources.VariableTable_EnumValues))]
        [MyDescription(nameof(Resources.VariableTable_EnumValuesDescription))]
        [TypeConverter(typeof(MappingParameterListStringConverter))]
        [RefreshProperties(RefreshProperties.All)]
        [DependentBrowsable(NameProperty = nameof(MappingType), Value = MappingType.Enum)]
        public List<(ushort Order, string Value)> EnumValues
        {
            get
            {
                return _enumValues;
            }
            set
            {
                // Stored before the component call, so the component reading EnumValues through
                // this view model sees the new list.
                _enumValues = value;
                _component.ChangeEnumValues(value, VariableUId, _formatter, this);
                OnPropertyChanged(nameof(EnumValues));
            }
        }

        [MyDisplayName(nameof(Resources.VariableTable_EditableByNetwork))]
        [TypeConverter(typeof(EnumTypeConverter))]
        [MyDescription(nameof(Resources.VariableTable_MappingParameterEditableDescription))]
        public Editable EditableByNetwork
        {
            get
            {
                return _editableByNetwork.Value;
            }
            set
            {
                _editableByNetwork = _editableByNetwork.ChangeValue(value);
                _component.ChangeEditableByNetwork(value, VariableUId);
                OnPropertyChanged(nameof(EditableByNetwork));
            }
        }

        [MyDisplayName(nameof(Resources.VariableTable_Archivable))]
        [TypeConverter(typeof(BooleanTypeConverter))]
        [MyDescription(nameof(Resources.VariableTable_MappingParameterArchivableDescription))]
        public bool Archivable
        {
            get
            {
                return _archivable.Value;
            }
            set
            {
                _archivable = _archivable.ChangeValue(value);
                _component.ChangeArchivable(value, VariableUId);
                OnPropertyChanged(nameof(Archivable));
            }
        }

        /// <summary>
        /// Callback after a mapping-type change. A blank or whitespace limit keeps its current
        /// value, while the enum list is always replaced. Each assignment runs its setter and so
        /// reaches the component again.
        /// </summary>
        public void RefreshByMappingType(MappingType mappingType, string minimum, string maximum, List<(ushort Order, string Value)> enumValues)
        {
            if (!string.IsNullOrWhiteSpace(minimum))
                Minimum = minimum;

            if (!string.IsNullOrWhiteSpace(maximum))
                Maximum = maximum;

            EnumValues = enumValues;
        }

        /// <summary>
        /// Unlike RefreshByMappingType, both limits are assigned even when blank.
        /// </summary>
        public void RefreshByEnumValues(string minimum, string maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        internal MappingParameterViewModel(
            ValueWithDefault<string> name,
            ValueWithDefault<string> minimum,
            ValueWithDefault<string> maximum,
            ValueWithDefault<Visibility> visible,
            ValueWithDefault<Editable> editableByNetwork,
            ValueWithDefault<bool> archivable,
            ValueWithDefault<MappingType> mappingType,
            ValueWithDefault<string> path,
            IMappingParameterComponent component,
            Guid variableUId,
            IEnumerable<MappingType> supportedMappingTypes,
            IEnumerable<string> paths,
            IEnumerable<(ushort Order, string Value)> enumValues,
            IServiceProvider? serviceProvider = null) : base(serviceProvider)
        {
            VariableUId = variableUId;
            _name = name ?? throw new ArgumentNullException(nameof(name));
            _minimum = minimum ?? throw new ArgumentNullException(nameof(minimum));
            _maximum = maximum ?? throw new ArgumentNullException(nameof(maximum));
            _visible = visible ?? throw new ArgumentNullException(nameof(visible));
            _editableByNetwork = editableByNetwork ?? throw new ArgumentNullException(nameof(editableByNetwork));
            _archivable = archivable ?? throw new ArgumentNullException(nameof(archivable));
            _mappingType = mappingType ?? throw new ArgumentNullException(nameof(mappingType));
            _path = path ?? throw new ArgumentNullException(nameof(path));
            _component = component;
            _formatter = new VariableTypeFormatter();
            // Copied into a new array, so later changes to the caller's sequence do not reach the
            // drop-down.
            SupportedMappingTypes = supportedMappingTypes.ToArray();
            // A null paths argument throws, naming the paths parameter.
            Paths = paths?.ToArray() ?? throw new ArgumentNullException(nameof(paths));
            // Assigned through the EnumValues setter, so construction already calls
            // ChangeEnumValues with a copy of the given values and raises PropertyChanged. This
            // relies on _component and _formatter being set above.
            EnumValues = enumValues?.ToList() ?? throw new ArgumentNullException(nameof(enumValues));
        }

        /// <summary>
        /// Placeholder for when no variable is selected. Guid.Empty marks it for the presenter, no
        /// mapping types are offered, and each value starts as its own default, matching the
        /// defaults CreateViewModel uses.
        /// </summary>
        internal static MappingParameterViewModel AsEmpty(IServiceProvider serviceProvider)
        {
            return new MappingParameterViewModel(
            ValueWithDefault<string>.AsDefault(string.Empty),
            ValueWithDefault<string>.AsDefault(string.Empty),
            ValueWithDefault<string>.AsDefault(string.Empty),
            ValueWithDefault<Visibility>.AsDefault(Visibility.Yes),
            ValueWithDefault<Editable>.AsDefault(Editable.Yes),
            ValueWithDefault<bool>.AsDefault(false),
            ValueWithDefault<MappingType>.AsDefault(MappingType.Decimal),
            ValueWithDefault<string>.AsDefault(string.Empty),
            EmptyMappingParameterComponent.Instance,
            Guid.Empty,
            new MappingType[0],
            Enumerable.Empty<string>(),
            Enumerable.Empty<(ushort Order, string Value)>(),
            serviceProvider);
        }

        /// <summary>
        /// Follows the property grid's ShouldSerialize convention, where true marks a value as
        /// changed from its default. Name is never marked, and Path and EnumValues have no such
        /// method.
        /// </summary>
        private bool ShouldSerializeName() => false;

        private bool ShouldSerializeMinimum() => _minimum.IsNotEqualsDefault();

        private bool ShouldSerializeMaximum() => _maximum.IsNotEqualsDefault();

        private bool ShouldSerializeVisible() => _visible.IsNotEqualsDefault();

        private bool ShouldSerializeEditableByNetwork() => _editableByNetwork.IsNotEqualsDefault();

        private bool ShouldSerializeArchivable() => _archivable.IsNotEqualsDefault();

        private bool ShouldSerializeMappingType() => _mappingType.IsNotEqualsDefault();

        /// <summary>
        /// These members delegate to TypeDescriptor with noCustomTypeDesc set to true, which reads
        /// reflected metadata instead of calling back into this ICustomTypeDescriptor and
        /// recursing.
        /// </summary>
        public AttributeCollection GetAttributes() => TypeDescriptor.GetAttributes(this, true);
        public string? GetClassName() => TypeDescriptor.GetClassName(this, true);
        public string? GetComponentName() => TypeDescriptor.GetComponentName(this, true);
        public TypeConverter? GetConverter() => TypeDescriptor.GetConverter(this, true);
        public EventDescriptor? GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);
        public PropertyDescriptor? GetDefaultProperty() => TypeDescriptor.GetDefaultProperty(this, true);
        public object? GetEditor(Type? editorBaseType) => TypeDescriptor.GetEditor(this, editorBaseType, true);
        public EventDescriptorCollection GetEvents() => TypeDescriptor.GetEvents(this, true);
        public EventDescriptorCollection GetEvents(Attribute[]? attributes) => TypeDescriptor.GetEvents(this, attributes, true);
        /// <summary>
        /// An empty attribute array means no attribute filter applies before the DependentBrowsable
        /// check.
        /// </summary>
        public PropertyDescriptorCollection GetProperties() => GetProperties(Array.Empty<Attribute>());
        public PropertyDescriptorCollection GetProperties(Attribute[]? attributes)
        {
            var properties = new List<PropertyDescriptor>();
            var propertiesDescription = TypeDescriptor.GetProperties(this, attributes, true);

            foreach (PropertyDescriptor item in propertiesDescription)
            {
                // All is true for an empty sequence, so properties without DependentBrowsable are
                // always kept. A property carrying several needs every IsEquals check against this
                // instance to pass. Kept properties are wrapped in SimplePropertyDescriptor.
                var sourcePropertyShownAttributes = item.Attributes.OfType<DependentBrowsableAttribute>();
                if (sourcePropertyShownAttributes.All(attribute => attribute.IsEquals(this)))
                    properties.Add(new SimplePropertyDescriptor(item, this));
            }

            return new PropertyDescriptorCollection(properties.ToArray());
        }

        public object? GetPropertyOwner(PropertyDescriptor? pd) => this;
    }
}
