/*
 * Creates user function blocks and standard function blocks from FunctionBlockData. Add rejects an
 * id already in the function block repository, stamps the new block with the provider's current
 * time, stores it and raises a project-modified event. AddStandardFunctionBlock writes to the
 * separate system repository instead.
 */
using ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;
using ProgramRelayFBD.DomainLayer.ST;
using DomainTemplates;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    internal sealed class AddFunctionBlockService : IAddFunctionBlockService
    {
        private readonly IFunctionBlockRepository _functionBlockRepo;

        private readonly ISystemFunctionBlockRepository _systemFunctionBlockRepo;

        private readonly IDateTimeProvider _dateProvider;

        public AddFunctionBlockService(IFunctionBlockRepository functionBlockRepo, ISystemFunctionBlockRepository systemFunctionBlockRepo, IDateTimeProvider dateProvider)
        {
            _functionBlockRepo = functionBlockRepo;
            _dateProvider = dateProvider;
            _systemFunctionBlockRepo = systemFunctionBlockRepo;
        }

        public void Add(FunctionBlockData data)
        {
            // Duplicate ids are refused before anything is built, so an existing block is never
            // overwritten and no event is raised on failure.
            if (_functionBlockRepo.Contains(data.FunctionBlockUId))
            {
                throw new InvalidOperationException();
            }

            var functionBlock = new FunctionBlock(data.FunctionBlockUId,
                                                  data.Name,
                                                  data.SourceCode,
                                                  data.Inputs,
                                                  data.Outputs,
                                                  data.Variables,
                                                  data.Password,
                                                  _dateProvider.GetCurrentDateTime());
            _functionBlockRepo.Store(functionBlock);

            DomainEvents.Raise(new Jalmenex.ExternalInterfaces.DomainEvents.ProjectModifiedEvent());
        }

        /// <summary>
        /// Keeps only the name, variables and id. Unlike Add, it does no duplicate-id check and
        /// raises no project-modified event.
        /// </summary>
        public void AddStandardFunctionBlock(FunctionBlockData data)
        {
            _systemFunctionBlockRepo.Store(new StandardFunctionBlock(data.Name, data.Variables, data.FunctionBlockUId));
        }
    }
}
