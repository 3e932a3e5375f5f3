/*
 * Sets up a code generator with one program, compiles fixed building elements through a small
 * BaseCompiler subclass, and checks that RunAsync writes exactly the program's code to the stream,
 * with a CRC-32 that the program item accepts. It also checks the order DataCompiler gives to
 * begin, scheme and end elements, and the severity a CompilerException gives its error data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.Compiling;
using Jalmenex.Compiling.Export;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Factories;
using Jalmenex.ProgrammableRelay.Helper;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using ProgramRelayFBD.DomainLayer.Compilers;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    public class CompilerTests
    {
        /// <summary>
        /// Initialize runs before CreateProgram, and the tests take GetPrograms().Single(), so
        /// exactly one program must exist after both calls.
        /// </summary>
        private static GeneratorDefault Generator()
        {
            var description = new DeviceDescription
            {
                DeviceFamily = new DefaultSystem(),
                Architecture = { InstructionSize = 2, StackCellSize = 4, Alignment = 1 }
            };
            description.Architecture.StorageDescriptions.Add(new StorageDescription { StorageType = StorageType.Ram, Size = -1 });
            var generator = new GeneratorDefault(new DefaultGeneratorParametersFactory(description), new GeneratorFacade(description),
                new DetermineVariableStorageByReferences(), new InstanceMapBuilder(), true);
            generator.Initialize();
            generator.CreateProgram();
            return generator;
        }

        /// <summary>
        /// Compiles the given elements into the first program of the generator, as a compiler of a
        /// relay series does after the analysis of the scheme.
        /// </summary>
        private sealed class ElementsCompiler : BaseCompiler
        {
            private readonly GeneratorDefault _generator;
            private readonly IBuildingElement[] _elements;

            /// <summary>
            /// The base gets a drawing view over a new empty document and the generator's device
            /// description; the elements kept here are all that CompilingAsync compiles.
            /// </summary>
            public ElementsCompiler(GeneratorDefault generator, params IBuildingElement[] elements)
                : base(new NDrawingView { Document = new NDrawingDocument() }, generator.DeviceDescription, null)
            {
                _generator = generator;
                _elements = elements;
            }

            /// <summary>
            /// Puts the elements into a ProgramItem for the generator's one program under a new
            /// Guid, compiles it into the stream, raises CompletedAnalysis with that item, and
            /// returns it as a finished task.
            /// </summary>
            public override Task<ProgramItem> CompilingAsync(Stream stream, CancellationToken cancellationToken, Action<Element> getElement)
            {
                var programItem = new ProgramItem(_generator.GetPrograms().Single(), _elements, Guid.NewGuid());
                Compiling(_generator, programItem, stream, cancellationToken);
                FireCompletedAnalysis(programItem);
                return Task.FromResult(programItem);
            }

            protected override void ResetListErrorElements()
            {
            }
        }

        [Fact]
        public async Task RunAsync_WritesTheCodeThatTheDeviceKnowsTheProgramBy()
        {
            // Two elements are given, and the program below is expected to hold two instructions.
            var compiler = new ElementsCompiler(Generator(), ConstantElement<int>.Create(FB.LOAD_BY_ADR, 5),
                ConstantElement<object>.Create((int)FB.AND, null));
            ProgramItem analysed = null;
            compiler.CompletedAnalysis += (_, item) => analysed = item;

            using var stream = new MemoryStream();
            var programItem = await compiler.RunAsync(stream);

            Assert.Same(programItem, analysed);
            // Each code item is narrowed to a byte, so the stream must hold one byte per code
            // item, in the same order.
            Assert.Equal(programItem.Program.GetCode().Select(item => (byte)item), stream.ToArray());
            Assert.Equal(2, programItem.Program.CurrentInstructionCount);
            // The item must accept the CRC-32 of exactly the bytes written as its program hash.
            Assert.True(programItem.CheckProgramByHash(Crc32(stream.ToArray())));
        }

        [Fact]
        public void DataCompiler_PutsTheProgramBeginBeforeTheSchemeAndTheProgramEndAfterIt()
        {
            var data = new DataCompiler(Generator().GetPrograms().Single());
            var begin = ConstantElement<int>.Create(FB.LOAD_BY_ADR, 1);
            var scheme = ConstantElement<int>.Create(FB.LOAD_BY_ADR, 2);
            var end = ConstantElement<int>.Create(FB.LOAD_BY_ADR, 3);

            // Added as end, scheme, begin, yet the result must read begin, scheme, end: each
            // element's place comes from where it is added, not from the order of the calls.
            data.AddElementToProgramEnd(end);
            data.ListElements.Add(scheme);
            data.AddElementToProgramBegin(begin);

            Assert.Equal(new IBuildingElement[] { begin, scheme, end }, data.GetAnalysisResult());
        }

        /// <summary>
        /// None and CompilationError both come out as Error; the other two classes keep their own
        /// level.
        /// </summary>
        [Theory]
        [InlineData(ClassError.Warning, ProgramErrorSeverityStatus.Warning)]
        [InlineData(ClassError.Information, ProgramErrorSeverityStatus.Information)]
        [InlineData(ClassError.None, ProgramErrorSeverityStatus.Error)]
        [InlineData(ClassError.CompilationError, ProgramErrorSeverityStatus.Error)]
        public void CompilerException_ShowsItsClassAsTheSeverityOfTheStatusMessage(ClassError errorClass, ProgramErrorSeverityStatus status)
        {
            var errorData = new CompilerException("message", errorClass).CreateErrorData();

            Assert.Equal("message", errorData.Message);
            Assert.Equal(status, errorData.Status);
        }

        /// <summary>
        /// Bitwise reflected CRC-32: the register starts at all ones, each byte is XORed into its
        /// low bits, eight right shifts fold in the polynomial whenever the bit shifted out is 1,
        /// and the result is inverted, so empty input gives 0.
        /// </summary>
        private static uint Crc32(IEnumerable<byte> bytes)
        {
            uint crc = uint.MaxValue;
            foreach (byte item in bytes)
            {
                crc ^= item;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }

            return ~crc;
        }
    }
}
