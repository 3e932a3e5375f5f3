/*
 * An async domain event that carries the output of a compilation run along with the services a
 * handler needs. These are the linker description repository, the program code, the raw logic
 * container bytes, the variable list, a builder facade and a parameter-location service. Every
 * value is stored as given except the variables, which are copied into a new list.
 */
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events
{
    /// <summary>
    /// Работа компилятора программы завершилась.
    /// </summary>
    internal sealed class CompilationCompletedEvent : DomainEventAsync
    {
        public ILinkerDescriptionItemRepository LinkerDescriptionItemRepository { get; }
        public ProgramCode Program { get; }
        /// <summary>
        /// The array is kept by reference, so changes the sender makes to it after raising the
        /// event stay visible to handlers.
        /// </summary>
        public byte[] LogicContainerData { get; }
        public List<BaseVariableInfo> Variables { get; }
        public IContainersVer2BuilderFacade BuilderFacade { get; }
        public FindContainerParameterLocationService FindContainerParameterLocation { get; }

        public CompilationCompletedEvent(IEnumerable<BaseVariableInfo> variableInfos, 
            ILinkerDescriptionItemRepository linkerDescriptionItemRepository, 
            ProgramCode program,
            byte[] logicContainerData,
            IContainersVer2BuilderFacade builderFacade,
            FindContainerParameterLocationService findContainerParameterLocation)
        {
            LinkerDescriptionItemRepository = linkerDescriptionItemRepository;
            Program = program;
            LogicContainerData = logicContainerData;
            BuilderFacade = builderFacade;
            FindContainerParameterLocation = findContainerParameterLocation;
            // ToList enumerates the sequence once at construction, so a lazy query is evaluated
            // here, and a null argument throws.
            Variables = variableInfos.ToList();
        }
    }
}
