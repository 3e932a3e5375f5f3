/*
 * TestHost plays the program's side of the module over plain lists. It keeps interfaces, puts
 * devices into their parent's children, records every shown message and answers questions through
 * settable switches. TestVariable plays a project variable that keeps a list of the references
 * made to it. The assembly attribute runs these tests one at a time, since DomainEvents handlers
 * are registered through static calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.General.Interfaces;
using Jalmenex.InterfaceLora.Domain;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using Nevron.UI.WinForm.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jalmenex.InterfaceLora.Tests
{
    /// <summary>
    /// The program's side of the module: it keeps the interfaces, devices and variables the module
    /// hands it, and records the messages it is asked to show.
    /// </summary>
    internal sealed class TestHost : IModuleInterfaceHost, IVariableCollectionController
    {
        /// <summary>
        /// Only top-level interfaces go here; devices are added to their parent interface by
        /// AddDeviceInfo.
        /// </summary>
        public List<IModelInfo> Interfaces { get; } = new List<IModelInfo>();

        /// <summary>
        /// ShowMessage, ShowNotification and ShowErrorMessageWithDetails append here in call order,
        /// and tests compare the whole list.
        /// </summary>
        public List<string> Messages { get; } = new List<string>();

        /// <summary>
        /// The answer CanChangeTypeVariable gives for every variable and type.
        /// </summary>
        public bool AllowTypeChange { get; set; } = true;

        /// <summary>
        /// When false, RemoveVariable fails and leaves the device unchanged.
        /// </summary>
        public bool AllowRemove { get; set; } = true;

        /// <summary>
        /// Returned by SelectVariableDescriptor whatever types or current variable are passed; null
        /// models a cancelled selection.
        /// </summary>
        public IVariableDescriptor SelectedVariable { get; set; }

        public DeviceDescription DeviceDescription { get; set; }

        public IVariableCollectionController GetVariableCollectionController() => this;

        public DeviceDescription GetDeviceDescription() => DeviceDescription;

        /// <summary>
        /// Always slot 2, which the module test expects on the created interface.
        /// </summary>
        public Result<uint> GetFreeSlotNumber() => Result<uint>.Success(2);

        public IVariableDescriptor SelectVariableDescriptor(IEnumerable<VariableType> variableTypes, IVariableDescriptor current) =>
            SelectedVariable;

        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window owner = null,
            IHyperLinkProcessor hyperLinkProcessor = null, string footer = null)
        {
            Messages.Add(text);
            // Every message is answered with OK, whatever buttons were requested.
            return DialogResult.OK;
        }

        public void ShowNotification(string title, string message, Image image) => Messages.Add(message);

        public NCommand[] GetContextCommands(TreeNodeEx ownerNode) => Array.Empty<NCommand>();

        public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner = null) => Messages.Add(exception.Message);

        public void AddInterfaceInfo(IModelInfo interfaceModel) => Interfaces.Add(interfaceModel);

        public void RemoveInterfaceInfo(IModelInfo interfaceModel) => Interfaces.Remove(interfaceModel);

        /// <summary>
        /// Needs deviceModel.ParentModelInfo set, as the device constructor's interface argument
        /// provides.
        /// </summary>
        public void AddDeviceInfo(IModelInfo deviceModel) => deviceModel.ParentModelInfo.GetModelChildren().Add(deviceModel);

        /// <summary>
        /// Adds the variable to the device and returns no descriptor. The cast means only a
        /// LoraDeviceModel is accepted.
        /// </summary>
        public IVariableDescriptor AddVariableDescriptorFromModel(IModbusDevice deviceInfo, IModbusDeviceVariable variableModel)
        {
            ((LoraDeviceModel)deviceInfo).AddVariableModel(variableModel);
            return null;
        }

        public bool CanChangeTypeVariable(Guid variableId, VariableType newType) => AllowTypeChange;

        public Result RemoveVariable(IModbusDeviceVariable variableModel)
        {
            if (!AllowRemove)
                return Result.Failure();

            ((LoraDeviceModel)((LoraVariableModel)variableModel).DeviceModelInfo).RemoveVariableModel(variableModel);
            return Result.Success();
        }
    }

    /// <summary>
    /// A project variable that records the links made to it.
    /// </summary>
    internal sealed class TestVariable : IVariableDescriptor
    {
        /// <summary>
        /// A new identifier per instance, so two test variables never compare as the same project
        /// variable.
        /// </summary>
        public Guid UniqueId { get; } = Guid.NewGuid();

        public string NameVariable { get; set; } = "Status";

        public bool IsEmpty => false;

        public List<BaseReferenceToVariableDescriptor> References { get; } = new List<BaseReferenceToVariableDescriptor>();

        public void RemoveVariableReferenceByPropertyName(object target, string propertyName) =>
            References.RemoveAll(item => item.EqualsTarget(target) && ((BaseVariableReferenceFromProperty)item).PropertyName == propertyName);

        public void AddVariableReference(BaseReferenceToVariableDescriptor referenceToVariableDescriptor) =>
            References.Add(referenceToVariableDescriptor);

        public VariableType TypeVariable => VariableType.Bool;

        public IRealVariable GetVariable(ProgramCode program) => null;

        public IEnumerable<BaseReferenceToVariableDescriptor> GetReferences() => References;

        public void RemoveVariableReference(BaseReferenceToVariableDescriptor reference) => References.Remove(reference);

        public void RemoveAllVariableReferences(object target) => References.RemoveAll(item => item.EqualsTarget(target));

        /// <summary>
        /// Returns how many external references to the target were removed.
        /// </summary>
        public int RemoveExternalReference(object target) => References.RemoveAll(item => item.IsExternal() && item.EqualsTarget(target));
    }
}
