/*
 * Keeps the mapping-parameter repository in step with domain events about network variables, with
 * one Handle overload per event type, keyed by the variable's unique id. Added parameters are
 * shortened and name-checked before being stored, removals delete the entry, duplicates get a
 * fresh indexed name built from the original's, and catalog changes recompute only the stored
 * path. Name checking goes through ValidateMappingParameterName, which swaps in an indexed default
 * name when the code-page check fails, so every name these handlers store has passed the check or
 * been replaced. The indexed-name service is created here rather than injected, and both the
 * duplicate and the validation paths use it.
 */
using System;
using DomainTemplates;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    /// <summary>
    /// Обработчик событий переменных из домена.
    /// </summary>
    public sealed class NetworkVariableEventsHandler :
        IDomainEventHandler<NetworkVariableAddedEvent>,
        IDomainEventHandler<NetworkVariableRemovedEvent>,
        IDomainEventHandler<NetworkVariableDuplicatedEvent>,
        IDomainEventHandler<NetworkVariableChangedCatalogEvent>
    {
        private readonly IMappingParameterRepository _mappingParameterRepository;
        private readonly IValidateTextByCodePageService _validateTextByCodePage;
        private readonly GetIndexedNameService _getIndexedNameService;
        private readonly VariableParameterPathProvider _variableParameterPathProvider;
        private readonly ITruncateNameToMaxLengthService _truncateNameToMaxLengthService;

        /// <summary>
        /// Every injected dependency is required; a null one throws ArgumentNullException here
        /// rather than failing later inside a handler.
        /// </summary>
        internal NetworkVariableEventsHandler(
            IMappingParameterRepository containerParameterDataRepo,
            IValidateTextByCodePageService validateTextByCodePage,
            VariableParameterPathProvider variableParameterPathProvider,
            ITruncateNameToMaxLengthService truncateNameToMaxLengthService)
        {
            _mappingParameterRepository = containerParameterDataRepo ?? throw new ArgumentNullException(nameof(containerParameterDataRepo));
            _validateTextByCodePage = validateTextByCodePage ?? throw new ArgumentNullException(nameof(validateTextByCodePage));
            _variableParameterPathProvider = variableParameterPathProvider ?? throw new ArgumentNullException(nameof(variableParameterPathProvider));
            _truncateNameToMaxLengthService = truncateNameToMaxLengthService ?? throw new ArgumentNullException(nameof(truncateNameToMaxLengthService));
            _getIndexedNameService = new GetIndexedNameService();
        }

        /// <summary>
        /// Обработчик сообщений о добавлении переменной.
        /// </summary>
        /// <param name="event">Событие о добавлении переменной.</param>
        public void Handle(NetworkVariableAddedEvent @event)
        {
            // An added event with no parameter throws; otherwise the event's own parameter object
            // is changed in place and then stored.
            MappingParameter mappingParameter = @event.Parameter ?? throw new InvalidOperationException();

            mappingParameter.Name = _truncateNameToMaxLengthService.Truncate(mappingParameter.Name);
            if (!string.IsNullOrEmpty(mappingParameter.Path))
            {
                mappingParameter.Path = _truncateNameToMaxLengthService.Truncate(mappingParameter.Path);
            }

            // Validation runs after truncation, so the text that is checked is exactly the text
            // that is stored.
            if (!ValidateMappingParameterName(mappingParameter.Name, out string newName))
            {
                mappingParameter.Name = newName;
            }

            _mappingParameterRepository.Store(@event.VariableId, mappingParameter);
        }

        /// <summary>
        /// Обработчик сообщений об удалении переменной.
        /// </summary>
        /// <param name="event">Событие об удалении переменной.</param>
        public void Handle(NetworkVariableRemovedEvent @event)
        {
            _mappingParameterRepository.RemoveByVariableUniqueId(@event.VariableId);
        }

        /// <summary>
        /// Обработчик сообщений о дублировании переменной.
        /// </summary>
        /// <param name="event">Событие о дублировании переменной.</param>
        public void Handle(NetworkVariableDuplicatedEvent @event)
        {
            // If the original variable has no stored parameter, nothing is stored for the
            // duplicate either.
            var originalParameter = _mappingParameterRepository.LoadByVariableUniqueId(@event.OriginalVariableUId);
            if (originalParameter == null)
            {
                return;
            }

            // The copy's name is indexed against every stored name, with the base shortened so the
            // index survives truncation, then checked.
            // A name that fails the check is replaced by an indexed default.
            var names = _mappingParameterRepository.LoadParameterNames();
            string baseName = originalParameter.Name;
            string indexedName = _getIndexedNameService.Get(names, baseName);
            string newName = _truncateNameToMaxLengthService.Truncate(indexedName);
            // Each pass shortens the base by as many characters as truncation removed, at least
            // one, so that the index suffix stays whole. For example, if indexing gives 40
            // characters and truncation keeps 32, eight characters come off the base and the name
            // is indexed again. The loop stops once truncation leaves the name unchanged or the
            // base is empty.
            while (newName != indexedName && baseName.Length > 0)
            {
                // The outer Math.Max keeps the Substring length from going negative when the cut
                // is longer than the remaining base.
                baseName = baseName.Substring(0, Math.Max(0, baseName.Length - Math.Max(1, indexedName.Length - newName.Length)));
                indexedName = _getIndexedNameService.Get(names, baseName);
                newName = _truncateNameToMaxLengthService.Truncate(indexedName);
            }

            if (!ValidateMappingParameterName(newName, out string validName))
            {
                newName = validName;
            }

            _mappingParameterRepository.Store(@event.DuplicatedVariableUId, MappingParameter.AsDuplicate(originalParameter, newName));
        }

        /// <summary>
        /// Обработчик сообщений об изменении переменной в каталоге.
        /// </summary>
        /// <param name="event">Событие об изменении переменной в каталоге.</param>
        public void Handle(NetworkVariableChangedCatalogEvent @event)
        {
            MappingParameter parameter = _mappingParameterRepository.LoadByVariableUniqueId(@event.VariableId);
            if (parameter == null)
            {
                return;
            }

            // Only the path is refreshed from the provider; the name and the other stored values
            // stay as they were.
            parameter.Path = _variableParameterPathProvider.GetParameterPath(@event.VariableId);
            _mappingParameterRepository.Store(@event.VariableId, parameter);
        }

        /// <summary>
        /// Returns true with a null newName when the name passes the code-page check. When the
        /// check throws FormatException, it returns false with the default variable name, indexed
        /// against the stored names. Any other exception propagates to the caller.
        /// </summary>
        private bool ValidateMappingParameterName(string name, out string newName)
        {
            try
            {
                _validateTextByCodePage.Validate(name);
                newName = null;
                return true;
            }
            catch (FormatException)
            {
                newName = _getIndexedNameService.Get(_mappingParameterRepository.LoadParameterNames(), Resources.VariableDefaultName);
                return false;
            }
        }
    }
}
