/*
 * Creates user functions and standard functions from FunctionData. Add guards against a duplicate
 * id, builds a Function stamped with the current time from the injected provider, stores it and
 * signals that the project changed. AddStandardFunction stores a SystemFunction in its own
 * repository.
 */
using ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;
using ProgramRelayFBD.DomainLayer.ST;
using DomainTemplates;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    internal sealed class AddFunctionService : IAddFunctionService
    {
        private readonly IFunctionRepository _functionRepo;

        private readonly IDateTimeProvider _dateTimeProvider;

        private readonly ISystemFuntionRepository _standardFuntionRepo;

        public AddFunctionService(IFunctionRepository functionRepo, IDateTimeProvider dateTimeProvider, ISystemFuntionRepository standardFuntionRepo)
        {
            _functionRepo = functionRepo;
            _dateTimeProvider = dateTimeProvider;
            _standardFuntionRepo = standardFuntionRepo;
        }

        public void Add(FunctionData functionData)
        {
            // A repeated FunctionUniqueId throws before construction, leaving the repository and
            // project state untouched.
            if (_functionRepo.Contains(functionData.FunctionUniqueId))
            {
                throw new InvalidOperationException();
            }

            var function = new Function(functionData.FunctionUniqueId,
                                        functionData.Inputs,
                                        functionData.Output,
                                        functionData.Name,
                                        functionData.SourceCode,
                                        functionData.Password,
                                        _dateTimeProvider.GetCurrentDateTime());

            _functionRepo.Store(function);

            // Raised only after Store returns, so listeners see the function already present.
            DomainEvents.Raise(new Jalmenex.ExternalInterfaces.DomainEvents.ProjectModifiedEvent());
        }

        /// <summary>
        /// Only the name and id are kept. There is no duplicate check and no project-modified event
        /// here, unlike Add.
        /// </summary>
        public void AddStandardFunction(FunctionData functionData)
        {
            _standardFuntionRepo.Store(new SystemFunction(functionData.Name, functionData.FunctionUniqueId));
        }
    }
}
