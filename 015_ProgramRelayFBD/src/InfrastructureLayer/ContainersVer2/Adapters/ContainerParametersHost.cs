/*
 * Serves as the exported container-parameters module host over the application's services. Message
 * calls pass straight to the messenger, and template and link-file lookups prefer a sibling file
 * with ".tmp" appended when it exists. Container store models live in the device instance's
 * ContainerDifferences list. Links between container parameters and project variables are added,
 * renamed or removed through the variable manager, and each such change, like each store-model
 * save that changes the list, ends with SetModifiedProject. Variable selection builds a
 * specification filter, wraps it in a FilterDataGridBehaviorFactory and hands one RAM variables
 * page to the select-variable service.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Nevron.UI.WinForm.Controls;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Series200;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.Properties;
using DomainTemplates.Specifications;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2.Adapters
{
    [Export(typeof(IModuleHost))]
    public sealed class ContainerParametersHost: IParametersContainerModuleHost
    {
        private readonly IShowingMessage _messenger;
        private readonly DeviceDescription _deviceDescription;
        private readonly ISelectVariableService _selectVariableService;
        private readonly IVariablePageFactory _variablesPageFactory;
        private readonly IVariableManager _variableManager;
        private readonly IProjectModifier _projectModifier;
        /// <summary>
        /// Device instance whose ContainerDifferences list holds the store models and whose
        /// UniqueId is stamped into every reference this host creates.
        /// </summary>
        private readonly IDeviceInstance _containersAdjustment;
        private readonly IContainerInstanceNameGenerator _containerNameGenerator;
        private readonly IContainerInstanceParameterPathGenerator _containerParameterPathGenerator;
 
        public ContainerParametersHost(IShowingMessage messenger,
            DeviceDescription description,
            ISelectVariableService selectVariableService,
            IVariablePageFactory variablesPageFactory,
            IVariableManager variableManager,
            IProjectModifier projectModifier,
            IDeviceInstance containersAdjustment,
            IContainerInstanceNameGenerator containerNameGenerator,
            IContainerInstanceParameterPathGenerator containerPathGenerator
            )
        {
            _messenger = messenger;
            _deviceDescription = description;
            _selectVariableService = selectVariableService;
            _variablesPageFactory = variablesPageFactory;
            // variableManager must be non-null, otherwise construction fails with
            // ArgumentNullException; the other dependencies are stored as given.
            _variableManager = variableManager ?? throw new ArgumentNullException(nameof(variableManager));
            _projectModifier = projectModifier;
            _containerNameGenerator = containerNameGenerator;
            _containerParameterPathGenerator = containerPathGenerator;
            _containersAdjustment = containersAdjustment;
        }

        public System.Windows.Forms.DialogResult ShowMessage(
            string text,
            System.Windows.Forms.MessageBoxButtons buttons,
            Image image,
            System.Windows.Forms.IWin32Window owner)
        {
            return _messenger.ShowMessage(text, buttons, image, owner);
        }

        public System.Windows.Forms.DialogResult ShowMessage(
            string text,
            System.Windows.Forms.MessageBoxButtons buttons,
            Image image)
        {
            return _messenger.ShowMessage(text, buttons, image);
        }

        public void ShowNotification(string title, string message, Image image)
        {
            _messenger.ShowNotification(title, message, image);
        }

        public void ShowErrorMessageWithDetails(Exception exception, System.Windows.Forms.IWin32Window owner)
        {
            _messenger.ShowErrorMessageWithDetails(exception, owner);
        }

        public DeviceDescription GetDeviceDescription()
        {
            return _deviceDescription;
        }

        /// <summary>
        /// Runs lazily, so the cast to ContainersVer2System is only checked when enumeration
        /// starts. Each name is replaced by its ".tmp" sibling if that file exists, e.g. "a.tpl"
        /// yields "a.tpl.tmp" when present and "a.tpl" otherwise.
        /// </summary>
        public IEnumerable<string> GetSupportedContainerTemplateFileNames()
        {
            var model = (ContainersVer2System) _deviceDescription.DeviceFamily;
            foreach (string template in model.GetSupportedContainerTemplateFileNames(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath))
            {
                string newer = template + ".tmp";
                yield return File.Exists(newer)
                           ? newer 
                           : template;
            }
        }

        public NCommand[] GetContextCommands(TreeNodeEx ownerNode)
        {
            throw new NotImplementedException();
        }

        public uint GetFreeSlotNumber()
        {
            throw new NotImplementedException();
        }

        public NTreeNode GetSelectedTreeNode()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Joins the bin device folder with the family's LinkFileName, then, as with templates,
        /// returns the path with ".tmp" appended when that file exists.
        /// </summary>
        public string GetLinkFileName()
        {
            var info = (ContainersVer2System) _deviceDescription.DeviceFamily;
            var dllName = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, info.LinkFileName);
            var tempPath = dllName + ".tmp";
            return File.Exists(tempPath)
                       ? tempPath
                       : dllName;
        }

        /// <summary>
        /// Comparison is order-sensitive and uses each element's Equals, and it looks only at
        /// IContainerStoreModel entries on both sides. If these already match, the method returns
        /// without marking the project modified. A null storeModels throws ArgumentNullException
        /// from ToList.
        /// </summary>
        public void SaveContainerStoreModels(IEnumerable<IModelInfo> storeModels)
        {
            var items = storeModels.ToList();
            var differences = _containersAdjustment.ContainerDifferences;
            if (differences
                .OfType<IContainerStoreModel>()
                .SequenceEqual(items.OfType<IContainerStoreModel>()))
            {
                return;
            }
            // The ToList snapshot keeps removal from invalidating the enumeration over the same
            // list. Differences of other kinds stay in place.
            foreach (var store in differences.OfType<IContainerStoreModel>().ToList())
            {
                differences.Remove(store);
            }
            // Every incoming item is appended, including any that are not IContainerStoreModel,
            // although the equality check above ignored those.
            differences.AddRange(items);
            _projectModifier.SetModifiedProject();
        }

        /// <summary>
        /// Deferred query over the live list, so it reflects whatever the last save put there at
        /// the time it is enumerated.
        /// </summary>
        public IEnumerable<IModelInfo> LoadStoreModels()
        {
            return _containersAdjustment.ContainerDifferences
                .OfType<IContainerStoreModel>()
                .Select(item => (IModelInfo) item);
        }

        public IVariableDescriptor SelectVariableForOutputParameter(VariableType variableType, IVariableDescriptor currentVariable)
        {
            // A null current variable is rejected here even though SelectVariable could map it to
            // EmptyVariableInfo.
            if (currentVariable == null)
            {
                throw new ArgumentNullException(nameof(currentVariable));
            }
            // The current variable always passes through its UniqueId, so it stays selectable.
            // Every other variable must match the requested type cast, satisfy
            // NotRetainVariableSpecification and satisfy VariableWithoutExternalReferences.
            var filter = new OrSpecification<BaseVariableInfo>(
                new VariableUniqueIdSpecification(currentVariable.UniqueId),
                   new AndSpecification<BaseVariableInfo>(
                       new VariableTypeCastSpecification(variableType),
                       NotRetainVariableSpecification.Instance,
                       new VariableWithoutExternalReferences()
                       ));
            return SelectVariable(variableType, currentVariable, filter);
        }

        public IVariableDescriptor SelectVariableForInputParameter(VariableType variableType, IVariableDescriptor currentVariable)
        {
            if (currentVariable == null)
            {
                throw new ArgumentNullException(nameof(currentVariable));
            }
            // Differs from the output filter only in the last condition: a variable is excluded
            // when WritingExternalReferenceFromSimpleContainer matches it, not merely for having
            // external references.
            var filter = new OrSpecification<BaseVariableInfo>(
                new VariableUniqueIdSpecification(currentVariable.UniqueId),
                new AndSpecification<BaseVariableInfo>(
                    new VariableTypeCastSpecification(variableType),
                    NotRetainVariableSpecification.Instance,
                    new NotSpecification<BaseVariableInfo>(
                        new WritingExternalReferenceFromSimpleContainer()
                    )));
            return SelectVariable(variableType, currentVariable, filter);
        }

        public void AddReadingReferenceToVariable(
            Guid variableDescriptorUniqueId,
            string containerName,
            string pathFromCatalogNames,
            int parameterUniqueId,
            string parameterDisplayName)
        {
            // Builds a Read reference keyed by this device instance and the parameter's unique id
            // before looking up the variable. An unknown id then throws InvalidOperationException
            // with the VariableNotFound text, and nothing is added or marked modified.
            var reference = new VariableReferenceFromContainerParameter(
                new ParameterThatLinkedWithVariable(
                    new ParameterPath(parameterDisplayName, containerName, pathFromCatalogNames),
                    parameterUniqueId), 
                _containersAdjustment.UniqueId, 
                ReferenceAction.Read, 
                _containerNameGenerator, 
                _containerParameterPathGenerator);
            var variable = _variableManager.GetVariableDescriptor(variableDescriptorUniqueId) 
                ?? throw new InvalidOperationException(Resources.VariableNotFound);
            variable.AddVariableReference(reference);
            _projectModifier.SetModifiedProject();
        }

        public void AddWritingReferenceToVariable(
            Guid variableDescriptorUniqueId,
            string containerName,
            string pathFromCatalogNames,
            int parameterUniqueId,
            string parameterDisplayName)
        {
            // Same steps as AddReadingReferenceToVariable, but the reference carries
            // ReferenceAction.Change.
            var reference = new VariableReferenceFromContainerParameter(
                new ParameterThatLinkedWithVariable(
                    new ParameterPath(parameterDisplayName, containerName, pathFromCatalogNames),
                    parameterUniqueId),
                _containersAdjustment.UniqueId,
                ReferenceAction.Change,
                _containerNameGenerator, 
                _containerParameterPathGenerator);
            var variable = _variableManager.GetVariableDescriptor(variableDescriptorUniqueId) 
                ?? throw new InvalidOperationException(Resources.VariableNotFound);
            variable.AddVariableReference(reference);
            _projectModifier.SetModifiedProject();
        }

        public void RemoveVariableReference(Guid variableDescriptorUniqueId, int parameterUniqueId)
        {
            // Two lookups can fail with InvalidOperationException: an unknown variable id, and no
            // reference on that variable for this parameter id. In both cases the project is not
            // marked modified.
            var variableDescriptor = _variableManager.GetVariableDescriptor(variableDescriptorUniqueId)
                 ?? throw new InvalidOperationException(Resources.VariableNotFound);
            var reference = GetReferenceByParameterId(parameterUniqueId, variableDescriptor);
            variableDescriptor.RemoveVariableReference(reference);
            _projectModifier.SetModifiedProject();
        }

        public void ChangeLinkedParameterName(string parameterName, Guid variableDescriptorUniqueId, int parameterUniqueId)
        {
            var variableDescriptor = _variableManager.GetVariableDescriptor(variableDescriptorUniqueId)
                 ?? throw new InvalidOperationException(Resources.VariableNotFound);
            var reference = GetReferenceByParameterId(parameterUniqueId, variableDescriptor);
            // The rename happens on the reference object held by the variable, so no re-add is
            // needed.
            reference.ChangeParameterName(parameterName);
            _projectModifier.SetModifiedProject();
        }

        /// <summary>
        /// Answers from the current variable references. Returns null for a parameter with no linked
        /// variable.
        /// </summary>
        public IVariableDescriptor GetLinkedVariableByParameterId(int parameterId)
        {
            // Returns the first variable, in GetVariables order, that holds any
            // container-parameter reference with this parameter id. Only the parameter id is
            // compared, not the device instance id.
            return _variableManager.GetVariables()
                .FirstOrDefault(variable => variable.GetReferences()
                    .OfType<VariableReferenceFromContainerParameter>()
                    .Any(reference => Equals(parameterId, reference.Parameter.ParameterUniqueId)));
        }

        /// <summary>
        /// Yields exactly one page, the RAM variables page in CreateOnly mode, whose grid behavior
        /// comes from the filtering factory passed in.
        /// </summary>
        private IEnumerable<IVariablesTablePage> CreatePages(IDataGridBehaviorFactory dataGridBehaviorFactory)
        {
            yield return _variablesPageFactory.CreateRamVariablesPage(
                dataGridBehaviorFactory.CreateRamVariablesPageBehavior(),
                VariablePageMode.CreateOnly);
        }

        private IVariableDescriptor SelectVariable(VariableType variableType, IVariableDescriptor current, ISpecification<BaseVariableInfo> specification)
        {
            // The factory carries both the requested type and the specification, so the page shows
            // only variables the filter accepts.
            var selectVariableFactory = new FilterDataGridBehaviorFactory(variableType, specification);
            // A current value that is not a BaseVariableInfo is passed as
            // EmptyVariableInfo.Instance. A null result or null InfoVariable also becomes
            // EmptyVariableInfo.Instance, so callers get that value rather than null when nothing
            // is chosen.
            return _selectVariableService
                .SelectVariableFromProjectDocument(
                    CreatePages(selectVariableFactory),
                    (current as BaseVariableInfo) ?? EmptyVariableInfo.Instance,
                    string.Empty)
                ?.InfoVariable ?? EmptyVariableInfo.Instance;
        }
        
        private VariableReferenceFromContainerParameter GetReferenceByParameterId(
            int parameterUniqueId, 
            IVariableDescriptor variableDescriptor)
        {
            var variableUniqueId = variableDescriptor.UniqueId;
            // A reference must match both the owning variable's UniqueId and the parameter id. If
            // none matches, InvalidOperationException is thrown without a message.
            return variableDescriptor
                .GetReferences()
                .OfType<VariableReferenceFromContainerParameter>()
                .FirstOrDefault(item => 
                    Equals(item.BindingVariableUniqueId, variableUniqueId) &&
                    Equals(parameterUniqueId, item.Parameter.ParameterUniqueId)
                ) ?? throw new InvalidOperationException();
        }
    }
}
