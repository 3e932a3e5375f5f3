using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.Compiling
{
    /// <summary>
    /// A program of a document as the analysis makes it: its code and the elements that build into
    /// it, in the order in which they are built.
    /// </summary>
    public sealed class ProgramItem : IProgram, IProgramVerification
    {
        private const uint Crc32Polynomial = 0xEDB88320;

        private readonly List<IBuildingElement> _elements;

        public ProgramItem(ProgramCode program, IEnumerable<IBuildingElement> elements, Guid documentId)
        {
            Program = program ?? throw new ArgumentNullException(nameof(program));
            _elements = (elements ?? throw new ArgumentNullException(nameof(elements))).ToList();
            DocumentId = documentId;
        }

        public ProgramCode Program { get; }

        public IReadOnlyList<IBuildingElement> Elements => _elements;

        /// <summary>
        /// Id of the document whose program this is.
        /// </summary>
        public Guid DocumentId { get; }

        /// <summary>
        /// Compares the checksum with the CRC-32 of the code of the programs that the device gets:
        /// those of the generator of this program, one after another.
        /// </summary>
        public bool CheckProgramByHash(uint hash)
        {
            return CalculateCrc(Program.Generator.GetPrograms().SelectMany(program => program.GetCode())) == hash;
        }

        private static uint CalculateCrc(IEnumerable<int> code)
        {
            uint crc = uint.MaxValue;
            foreach (int item in code)
            {
                crc ^= (byte)item;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ Crc32Polynomial : crc >> 1;
                }
            }

            return ~crc;
        }
    }
}
