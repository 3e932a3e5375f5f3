/*
 * Shared base for variable-table controllers. It checks whether a variable is referenced, removes
 * variables from the document and, for network variables, from their device's settings, and
 * decides whether a variable's type may change. Removal runs in two stages, and the device stage
 * runs only after the document stage succeeds. The device stage first has the variable's
 * descriptors drop their references to the device variable, then detaches it from its device
 * model.
 */
using System;
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    public abstract class BaseVariablesController
    {
        /// <summary>
        /// Document-wide variable store shared by derived controllers, used both for lookups by id
        /// and for removal.
        /// </summary>
        protected readonly IVariableManager _documentVariables;

        protected BaseVariablesController(IVariableManager documentVariables)
        {
            _documentVariables = documentVariables;
        }

        /// <summary>
        /// A variable counts as used when its descriptor exists and lists at least one reference;
        /// an unknown id gives false.
        /// </summary>
        protected bool IsUsed(Guid variableId)
        {
            var variableInfo = _documentVariables.GetVariableDescriptor(variableId);
            if (variableInfo == null)
                return false;

            // The references are copied into a list only so they can be counted.
            var referencesToVariable = new List<BaseReferenceToVariableDescriptor>(variableInfo.GetReferences());
            return referencesToVariable.Count > 0;
        }

        /// <summary>
        /// Удаляет переменную
        /// </summary>
        /// <param name="variableInfo"></param>
        public void RemoveVariable(IVariableDescriptor variableInfo)
        {
            // The document entry goes first; a variable still named in numeric lists is kept
            // whole, with its device settings left untouched.
            if (!RemoveVariableFromDocument(variableInfo).IsSuccess)
                return;
            if (variableInfo is INetworkVariableInfo moduleVariableInfo)
            {
                // A null device variable throws here, after the document entry has already been
                // removed.
                var deviceVariable = moduleVariableInfo.VariableModel ?? throw new InvalidOperationException();

                RemoveVariableFromDeviceSettings(deviceVariable);
            }
        }

        #region Helpers

        protected Result RemoveVariableFromDocument(IVariableDescriptor variableDescriptor)
        {
            // Only BaseVariableInfo descriptors can be removed; any other descriptor fails with no
            // message.
            if (!(variableDescriptor is BaseVariableInfo variableInfo))
                return Result.Failure();

            var numericListReferences = variableInfo.GetNumericListReferences();
            if (!string.IsNullOrEmpty(numericListReferences))
            {
                // The failure message joins the formatted resource text and the numeric-list
                // references with an HTML line break.
                return Result.Failure($"{string.Format(Resources.String577, variableInfo.NameVariable)}<br/>{numericListReferences}");
            }

            _documentVariables.Remove(variableInfo);
            return Result.Success();
        }

        protected Result RemoveVariableFromDeviceSettings(IModbusDeviceVariable variableModel)
        {
            var deviceModel = variableModel.DeviceModelInfo;
            if (deviceModel == null)
            {
                return Result.Failure();
            }

            // Descriptors drop their references before the device drops the model, so none of them
            // still refers to it once it leaves the device.
            if (variableModel is IVariableDescriptorContainer variableDescriptorContainer)
            {
                foreach (var descriptor in variableDescriptorContainer.GetVariableDescriptors())
                {
                    descriptor.RemoveAllVariableReferences(variableModel);
                }
            }

            deviceModel.RemoveVariableModel(variableModel);

            return Result.Success();
        }

        #endregion

        #region Код который используется в нескольких контроллерах

        /// <summary>
        /// Проверяет, можно ли переменной variableInfo присвоить тип newType
        /// </summary>
        internal bool CanChangeTypeVariable(BaseVariableInfo variableInfo, VariableType newType)
        {
            //сюда может прийти и EmptyVariableInfo, хотя он унаследован от VariableInfo. В связи с этим бывают трагедии
            if (ReferenceEquals(variableInfo, EmptyVariableInfo.Instance))
            {
                // The shared empty placeholder is refused by reference identity before its own
                // type check is ever consulted.
                return false;
            }
            return variableInfo.CanChangeVariableType(newType);
        }
        #endregion
    }
}
