/*
 * Keeps a flat store of variable catalog sections keyed by id; the tree shape comes only from each
 * section's Parent reference. Create, rename, remove, reorder and link changes first pass their
 * checks through AssertValidationResult. On failure nothing changes, the method returns quietly
 * (TryCreate returns false), and the error goes out through VariablesCatalogValidationErrorFired
 * instead of being thrown. Successful changes raise the matching section event. The batch
 * notifications only fire events and leave any grouping to subscribers.
 */
namespace ProgramRelayFBD.DomainLayer.Helper
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;

    public sealed class VariablesCatalog : IVariablesCatalog
    {
        public event Action<VariableCatalogSection> SectionCreated;
        public event Action<VariableCatalogSection> SectionRemoved;
        public event Action<VariableCatalogSection> SectionRenamed;
        public event Action<VariableCatalogSection> SectionIndexChanged;
        public event Action<VariableCatalogSection, Guid> SectionVariableLinkAdded;
        public event Action<VariableCatalogSection, Guid> SectionVariableLinkRemoved;

        public event Action<ValidationException> VariablesCatalogValidationErrorFired;
        public event Action BatchOperationStarted;
        public event Action BatchOperationEnded;

        /// <summary>
        /// The dictionary's enumeration order also serves as the section order that
        /// ChangeSectionIndex rearranges.
        /// </summary>
        private readonly Dictionary<Guid, VariableCatalogSection> _catalogSectionsDictionary = new Dictionary<Guid, VariableCatalogSection>();

        public bool TryCreate(string name, VariableMetaType variableMetaType, Guid? deviceId, VariableCatalogSection parent, out VariableCatalogSection catalogSection)
        {
            catalogSection = null;

            // The name must not be blank, and a non-null parent must already be in the catalog; a
            // null parent makes a top-level section. Names are checked against siblings only in
            // Rename, not here.
            if (!AssertValidationResult(CheckSectionNameNotEmpty(name).Or(CheckParentSectionExists(parent))))
            {
                return false;
            }

            catalogSection = new VariableCatalogSection(Guid.NewGuid(), name, variableMetaType, deviceId, parent);

            _catalogSectionsDictionary.Add(catalogSection.UniqueId, catalogSection);
            SectionCreated?.Invoke(catalogSection);

            return true;
        }

        public void Rename(VariableCatalogSection catalogSection, string newName)
        {
            if (!AssertValidationResult(CheckSectionNameNotEmpty(newName)
                .Or(CheckSectionExists(catalogSection))
                .Or(CheckSectionNameIntersection(catalogSection, newName))))
            {
                return;
            }

            // The stored name is trimmed, matching how CheckSectionNameIntersection compares
            // names.
            catalogSection.Name = newName.Trim();

            SectionRenamed?.Invoke(catalogSection);
        }

        public IEnumerable<VariableCatalogSection> GetSections(Func<VariableCatalogSection, bool> filter = null)
        {
            var query = _catalogSectionsDictionary.Values.AsEnumerable();
            // A null filter returns every section; ToArray takes a snapshot, so later changes
            // don't show in the returned array.
            if (filter is not null)
            {
                query = query.Where(filter);
            }

            return query.ToArray();
        }

        public IEnumerable<VariableCatalogSection> GetChildren(VariableCatalogSection parent)
        {
            // Passing null lists the top-level sections; only direct children are returned.
            return _catalogSectionsDictionary.Values.Where(t => t.Parent == parent).ToArray();
        }

        public void Remove(VariableCatalogSection catalogSection)
        {
            // A section is removed only if it is in the catalog, has no child sections and links
            // no variables, so a subtree must be emptied from the leaves up.
            if (!AssertValidationResult(CheckSectionExists(catalogSection)
                .Or(CheckSectionContainsChildren(catalogSection)
                .Or(CheckSectionContainsVarLinks(catalogSection)))))
            {
                return;
            }

            _catalogSectionsDictionary.Remove(catalogSection.UniqueId);
            SectionRemoved?.Invoke(catalogSection);
        }

        public void ChangeSectionIndex(VariableCatalogSection sourceSection, int ix1, int ix2)
        {
            if (!AssertValidationResult(CheckSectionExists(sourceSection)))
            {
                return;
            }

            // The position comes from the dictionary's key order; ix1 and ix2 matter only through
            // their difference.
            int idx = _catalogSectionsDictionary.Keys.Cast<Guid>().ToList().IndexOf(sourceSection.UniqueId);
            List<KeyValuePair<Guid, VariableCatalogSection>> sections = _catalogSectionsDictionary.ToList();
            KeyValuePair<Guid, VariableCatalogSection> secIx = sections.ElementAt(idx);

            sections.Remove(secIx);
            // Example: with order A,B,C,D, moving B (idx 1) with ix1 0 and ix2 2 gives to 3; after
            // B is removed the list is A,C,D and B goes last. A target below 0 or past the end
            // makes List.Insert throw ArgumentOutOfRangeException.
            int to = idx + (ix2 - ix1);
            sections.Insert(to, secIx);

            // Clearing and refilling in list order is what makes the new order show when the
            // dictionary is enumerated.
            _catalogSectionsDictionary.Clear();
            sections.ForEach(item => _catalogSectionsDictionary[item.Key] = item.Value);

            SectionIndexChanged?.Invoke(sourceSection);
        }

        public void VariableCreateLink(VariableCatalogSection catalogSection, Guid variableUniqueId)
        {
            // Linking an id the section already holds is rejected, so this method never adds the
            // same variable twice.
            if (!AssertValidationResult(CheckSectionExists(catalogSection).Or(CheckSectionContainsVarLink(catalogSection, variableUniqueId))))
            {
                return;
            }

            catalogSection.VariableIds.Add(variableUniqueId);
            SectionVariableLinkAdded?.Invoke(catalogSection, variableUniqueId);
        }

        public void VariableRemoveLink(VariableCatalogSection catalogSection, Guid variableUniqueId)
        {
            // Unlinking an id the section doesn't hold is reported as an error rather than
            // ignored.
            if (!AssertValidationResult(CheckSectionExists(catalogSection).Or(CheckSectionNotContainsVarLink(catalogSection, variableUniqueId))))
            {
                return;
            }

            catalogSection.VariableIds.Remove(variableUniqueId);
            SectionVariableLinkRemoved?.Invoke(catalogSection, variableUniqueId);
        }

        public void UpdateVariablesOrder(Guid sourceVarId, Guid[] varIdsOrder)
        {
            // SingleOrDefault expects the variable to be linked from at most one section and
            // throws InvalidOperationException if two sections hold it; a section with null
            // VariableIds is skipped.
            VariableCatalogSection containedSection =
                _catalogSectionsDictionary.Values.Cast<VariableCatalogSection>().SingleOrDefault(s => s.VariableIds?.Contains(sourceVarId) ?? false);
            if (containedSection is null)
            {
                // A variable that no section links leaves the catalog untouched.
                return;
            }

            List<Guid> currentVarIdsOrder = containedSection.VariableIds.ToList();

            containedSection.VariableIds.Clear();
            // The new list follows varIdsOrder but keeps only ids already in the section, and ids
            // missing from varIdsOrder are dropped. Example: current a,b,c with order c,x,a gives
            // c,a. No event is raised.
            containedSection.VariableIds.AddRange(
                varIdsOrder.Where(varId => currentVarIdsOrder.Contains(varId)));
        }

        void IVariablesCatalog.AddRange(IEnumerable<VariableCatalogSection> catalogSections)
        {
            foreach (VariableCatalogSection kv in catalogSections)
            {
                // Sections are added or replaced by id with no checks and no events, so this path
                // bypasses the validation and notifications above.
                _catalogSectionsDictionary[kv.UniqueId] = kv;
            }
        }

        #region CheckMethods

        private ValidationResult CheckSectionNameNotEmpty(string name)
        {
            return string.IsNullOrWhiteSpace(name) ? new ValidationResult(Properties.Resources.VariableSectionNameCanNotBeEmpty) : ValidationResult.Success;
        }

        private ValidationResult CheckParentSectionExists(VariableCatalogSection parentSection)
        {
            return parentSection is null || _catalogSectionsDictionary.ContainsKey(parentSection.UniqueId)
                ? ValidationResult.Success
                : new ValidationResult(Properties.Resources.VariableParentSectionNotExists);
        }

        private ValidationResult CheckSectionExists(VariableCatalogSection section)
        {
            return _catalogSectionsDictionary.ContainsKey(section.UniqueId) ? ValidationResult.Success : new ValidationResult(Properties.Resources.VariableSectionNotExists);
        }

        private ValidationResult CheckSectionNameIntersection(VariableCatalogSection section, string newName)
        {
            // A clash needs another section with the same meta type, device id and parent id whose
            // stored name equals the trimmed new name; a section never clashes with itself.
            bool anyInterceptionExits = _catalogSectionsDictionary.Values.Any(
                s =>
                    s.UniqueId != section.UniqueId && s.VariableMetaType == section.VariableMetaType && s.DeviceId == section.DeviceId && s?.Parent?.UniqueId == section?.Parent?.UniqueId
                    && s.Name == newName?.Trim());

            return anyInterceptionExits ? new ValidationResult(string.Format(Properties.Resources.VariableSectionNameIntersection, newName)) : ValidationResult.Success;
        }

        private ValidationResult CheckSectionContainsChildren(VariableCatalogSection section)
        {
            return GetChildren(section).Any() ? new ValidationResult(Properties.Resources.VariableSectionContainsChildren) : ValidationResult.Success;
        }

        private ValidationResult CheckSectionContainsVarLinks(VariableCatalogSection section)
        {
            return section.VariableIds.Any() ? new ValidationResult(Properties.Resources.VariableSectionContainsVarLinks) : ValidationResult.Success;
        }

        private ValidationResult CheckSectionContainsVarLink(VariableCatalogSection section, Guid varId)
        {
            // Passes only when the id is absent, which guards adding a link.
            return !section.VariableIds.Contains(varId) ? ValidationResult.Success : new ValidationResult(Properties.Resources.VariableSectionContainsVarLink);
        }

        private ValidationResult CheckSectionNotContainsVarLink(VariableCatalogSection section, Guid varId)
        {
            // Passes only when the id is present, which guards removing a link.
            return section.VariableIds.Contains(varId) ? ValidationResult.Success : new ValidationResult(Properties.Resources.VariableSectionNotContainsVarLink);
        }

        private bool AssertValidationResult(ValidationResult validationResult)
        {
            // Success is detected by reference, so only the shared ValidationResult.Success
            // instance counts as passing.
            if (ReferenceEquals(validationResult, ValidationResult.Success))
            {
                return true;
            }

            // The error is only reported through the event and never thrown; with no subscriber
            // nothing else sees it.
            ValidationException validationErr = new ValidationException(validationResult, null, null);
            VariablesCatalogValidationErrorFired?.Invoke(validationErr);
            return false;
        }

        #endregion

        public void NotifyBatchOperationStarted()
        {
            BatchOperationStarted?.Invoke();
        }

        public void NotifyBatchOperationEnded()
        {
            BatchOperationEnded?.Invoke();
        }
    }
}
