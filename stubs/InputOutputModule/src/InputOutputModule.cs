// Stands in for the input/output plug-in of the device's and its extension modules' inputs and
// outputs, which the program composes by MEF (DynamicInOutProxy) under the ModuleName and Company
// that each InOutDescription names. A plain input or output: the element's properties keep its
// comment, saved with the project; it has no device parameters or parameter models of its own.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.BoundaryObjects;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;

namespace InputOutputModule
{
    [Export(typeof(IInputOutputModule))]
    [ExportMetadata("ModuleName", "InputOutput")]
    [ExportMetadata("Company", "Jalmenex-Moscow")]
    public sealed class InputOutputModule : IInputOutputModule, IInOutModelFactory, IModelDeserializable<IModelInfo>
    {
        private IModuleHost _host;

        public void Initialize(IModuleHost host)
        {
            _host = host;
        }

        public IModelInfo CreateModel(IInputOutputDescription description) => new InputOutputModel(null);

        public IModelInfo CreateModel(DeviceInfo deviceInfo) => new InputOutputModel(null);

        public IModelInfo Deserialize(string data) => new InputOutputModel(data);

        public IDynamicElementProperties CreateElementProperties(object element, IModelInfo model) => new InputOutputProperties((InputOutputModel)model);

        public INodeContainer CreateNodeContainer(IModelInfo model = null) => null;

        public string GetTypeName() => "InputOutput";

        public Image GetIcon() => null;
    }

    /// <summary>
    /// The model of one input or output: its comment.
    /// </summary>
    [Serializable]
    public sealed class InputOutputModel : IModelInfo
    {
        public InputOutputModel(string comment)
        {
            Comment = comment ?? string.Empty;
        }

        public string Comment { get; set; }

        public bool IsModified { get; set; }

        public IModelInfo ParentModelInfo => null;

        public INodeContainer CreateNodeContainer(IModuleHost host) => null;

        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory) => Enumerable.Empty<IParameter>();

        public IList<IModelInfo> GetModelChildren() => new List<IModelInfo>();
    }

    /// <summary>
    /// The properties of the element, as the property grid shows them: its comment.
    /// </summary>
    [Serializable]
    public sealed class InputOutputProperties : IDynamicElementProperties, IModelSerializable
    {
        private readonly InputOutputModel _model;

        public InputOutputProperties(InputOutputModel model)
        {
            _model = model;
        }

        [DisplayName("Комментарий")]
        public string Comment
        {
            get => _model.Comment;
            set
            {
                _model.Comment = value ?? string.Empty;
                _model.IsModified = true;
            }
        }

        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory) => _model.GetDeviceParameters(parameterFactory);

        public IEnumerable<IParameterModel> GetParameterModels() => Enumerable.Empty<IParameterModel>();

        public void OnDeserialized(object element)
        {
        }

        public string Serialize() => _model.Comment;
    }
}
