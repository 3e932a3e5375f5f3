/*
 * Compiles the generator's program through the ST command processor and appends one new program
 * per compiled network. The generator must hold exactly one program beforehand, and UsedCountFB is
 * passed in the compile command. Networks are handled in ProgramNetIndex order, and each index
 * must equal the generator's program count at that step. Every network is translated, stored in
 * the given repository, and its PCode is written into a newly created program. A ContractException
 * is rethrown as a CompilerException.
 */
using CommandProcessor;

using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;

using ProgramRelayFBD.DomainLayer.ST;

using STContext.Messages.Commands;

using System;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public sealed class CompileProgramService : ICompileProgramService
    {
        private readonly ICommandProcessor _stContextProcessor;

        public CompileProgramService(ICommandProcessor stContextProcessor)
        {
            _stContextProcessor = stContextProcessor;
        }

        public void Compile(Generator generator, ICompiledProgramNetworkRepository compiledProgramNetworkRepo)
        {
            // The single existing program is the base that the first network's index is checked
            // against.
            if (generator.GetPrograms().Count() != 1)
            {
                throw new InvalidOperationException();
            }

            try
            {
                var compileProgramResult = _stContextProcessor.Handle(
                    new CompileProgramCommand(generator.UsedCountFB))
                .ThrowIfCommandExecutedWithException()
                .As<STContext.Messages.CommandResults.CompileProgramResult>();

                foreach (var network in compileProgramResult.Networks.OrderBy(item => item.ProgramNetIndex))
                {
                    // Index 0 is rejected outright, so the lowest network must start at 1 or
                    // above.
                    if (network.ProgramNetIndex == 0)
                    {
                        throw new InvalidOperationException();
                    }

                    // Example: with one program, the first network must have index 1. Each later
                    // network is checked against the count as it stands after the previous
                    // CreateProgram call.
                    if (generator.GetPrograms().Count() != network.ProgramNetIndex)
                    {
                        throw new InvalidOperationException();
                    }

					var compiledProgramNetwork = StContextTranslator.From(network);
                    compiledProgramNetworkRepo.Store(compiledProgramNetwork);

                    // The network's PCode goes into a freshly created program, not into the
                    // existing one.
                    var programCode = generator.CreateProgram();
                    programCode.AddDataToCode(compiledProgramNetwork.PCode);
                }
            }
            catch (ContractException e)
            {
                // Only ContractException is converted; it is rethrown as a CompilerError carrying
                // the innermost exception's message, and every other exception type passes through
                // unchanged.
                throw new CompilerException(e.GetBaseException().Message, ClassError.CompilerError);
            }
        }
    }
}
