/*
 * Reads a semicolon-delimited text file row by row through one TextFieldParser that OpenFile
 * creates and CloseOpenFile closes.
 */
using System;
using Microsoft.VisualBasic.FileIO;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;

namespace ProgramRelayFBD.InfrastructureLayer.Details.VariableTable
{
    internal sealed class StructuredTextFileReader : IStructuredTextFileReader
    {
        private TextFieldParser? _parser;

        public void OpenFile(string filePath)
        {
            // Closing any earlier parser lets OpenFile be called again without leaving the
            // previous file open.
            _parser?.Close();
            _parser = new TextFieldParser(filePath)
                {
                    TextFieldType = FieldType.Delimited,
                    Delimiters = new[] {";"}
                };
        }

        /// <summary>
        /// A null result, including before any file is opened, becomes an empty array.
        /// </summary>
        public string[] ReadFields()
            => _parser?.ReadFields() ?? Array.Empty<string>();

        /// <summary>
        /// False both when no file is open and at end of data.
        /// </summary>
        public bool CanRead => _parser?.EndOfData == false;

        public void CloseOpenFile() => _parser?.Close();
    }
}
