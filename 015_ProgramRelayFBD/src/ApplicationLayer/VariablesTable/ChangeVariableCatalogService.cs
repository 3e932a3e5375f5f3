/*
 * Moves a variable from one catalog section to another and keeps the views and the rest of the
 * program in step. ChangeSection checks the descriptor and, when the variable is an array,
 * collects its element ids so they move with it. It then unlinks everything from the section that
 * holds it now, links it to the target, raises events and asks the presenter to refresh. A section
 * that is null or has an empty id counts as the root, which holds no links, so moving to or from
 * it skips only the unlink or the link step.
 */
using System;
using DomainTemplates;
using Jalmenex.ExternalInterfaces.DomainEvents;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    internal class ChangeVariableCatalogService
    {
        private readonly IVariableManager _variableManager;
        private readonly IVariablesCatalog _variablesCatalog;
        /// <summary>
        /// Created once in the constructor and reused by IsNetworkVariable on every call.
        /// </summary>
        private readonly ISpecification<BaseVariableInfo> _networkVariableSpecification;

        public ChangeVariableCatalogService(IVariableManager variableManager, IVariablesCatalog variablesCatalog)
        {
            _variableManager = variableManager;
            _variablesCatalog = variablesCatalog;
            _networkVariableSpecification = new VariableOfTypeSpecification<NetworkVariableInfo>();
        }
        public void ChangeSection(VariableCatalogSection newSection, Guid variableUniqueId, IVariablesCatalogPresenter variablesCatalogPresenter)
        {
            // Array elements are skipped because they move together with their parent array; a
            // missing or empty descriptor has nothing to move.
            if (IsVariableArrayElement(variableUniqueId) || IsEmptyVariable(variableUniqueId))
                return;

            var arrayElementIds = GetArrayElementIds(variableUniqueId);

            // SingleOrDefault throws when the variable is linked to more than one section, and
            // gives null when it is in none, which IsNotRootSection then treats as the root.
            var currentSection = GetCurrentVariableCatalog(variableUniqueId);
            // Unlinking comes before linking, so choosing the section the variable is already in
            // removes and re-adds the same links.
            if (IsNotRootSection(currentSection))
                DetachVariableFromOldSection(currentSection, variableUniqueId, arrayElementIds);

            if (IsNotRootSection(newSection))
                AttachVariableToNewSection(newSection, variableUniqueId, arrayElementIds);
            else
                variablesCatalogPresenter.UpdateRootView();
            

            if(IsNetworkVariable(variableUniqueId))
                NotifyNetworkVariableChangedCatalog(variableUniqueId);

            // Both the source and the target counts are refreshed, and either one may be null or
            // the root section.
            variablesCatalogPresenter.UpdateCatalogVariablesCount(currentSection);
            variablesCatalogPresenter.UpdateCatalogVariablesCount(newSection);
            variablesCatalogPresenter.UpdateVariableTable();
            // Raised last, after the catalog and every view reflect the move.
            NotifyProjectWasModified();
        }

        private bool IsVariableArrayElement(Guid variableUniqueId)
        {
            return _variableManager.GetVariableDescriptor(variableUniqueId) is IArrayElementVariableInfo;
        }

        private bool IsEmptyVariable(Guid variableUniqueId)
        {
            IVariableDescriptor variable =  _variableManager.GetVariableDescriptor(variableUniqueId);
            return variable == null || variable.IsEmpty;
        }
        private bool IsVariableArray(Guid variableUniqueId)
        {
            return _variableManager.GetVariableDescriptor(variableUniqueId) is IArrayVariableInfo;
        }

        /// <summary>
        /// For an array with elements e1 and e2 this returns their two ids; for any other variable
        /// it returns an empty array, so the loops in the detach and attach steps do nothing.
        /// </summary>
        private Guid[] GetArrayElementIds(Guid variableUniqueId)
        {
            if (!IsVariableArray(variableUniqueId))
                return Array.Empty<Guid>();

            return _variableManager.GetVariables(
    variable => variable is IArrayElementVariableInfo arrayElement && arrayElement.ParentUniqueId == variableUniqueId)
    .Select(variable => variable.UniqueId)
    .ToArray();
        }

       
        private VariableCatalogSection GetCurrentVariableCatalog(Guid variableUniqueId)
        {
            return _variablesCatalog.GetSections(null).SingleOrDefault(section => section.VariableIds.Contains(variableUniqueId));
        }

        private void DetachVariableFromOldSection(VariableCatalogSection oldSection, Guid variableUniqueId, Guid[] arrayElementIds)
        {
            _variablesCatalog.VariableRemoveLink(oldSection, variableUniqueId);

            foreach (var elementId in arrayElementIds)
                _variablesCatalog.VariableRemoveLink(oldSection, elementId);
        }

        private void AttachVariableToNewSection(VariableCatalogSection newSection, Guid variableUniqueId, Guid[] arrayElementIds)
        {
            _variablesCatalog.VariableCreateLink(newSection, variableUniqueId);
            
            foreach (var elementId in arrayElementIds)
            {
                _variablesCatalog.VariableCreateLink(newSection, elementId);
            }
        }

        private static bool IsNotRootSection(VariableCatalogSection section)
        {
            // Guid.Empty marks the root section, which this class never links to variables.
            return section != null && section.UniqueId != Guid.Empty;
        }

        private static void NotifyProjectWasModified()
        {
            DomainEvents.Raise(new ProjectModifiedEvent());
        }
        private bool IsNetworkVariable(Guid variableUniqueId)
        {
            // The as-cast gives null when the descriptor is not a BaseVariableInfo, and the result
            // then depends on how the specification handles null.
            var descriptor = _variableManager.GetVariableDescriptor(variableUniqueId) as BaseVariableInfo;
            return _networkVariableSpecification.IsSatisfied(descriptor);
        }

        private static void NotifyNetworkVariableChangedCatalog(Guid variableUniqueId)
        {
           DomainEvents.Raise(new NetworkVariableChangedCatalogEvent(variableUniqueId));
        }
        
        
    }
}
