/*
 * Reads a column of a DataRow as a string. TryGetValue reports a missing column by returning false
 * with a null value, while GetValue throws InvalidOperationException.
 */
using System;
using System.Data;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable
{
    internal static class TableExtensions
    {
        public static bool TryGetValue(this DataRow row, string column, out string value)
        {
            if (!row.Table.Columns.Contains(column))
            {
                value = null;
                return false;
            }

            // The direct string cast throws if the cell holds anything else, including DBNull.
            value = (string)row[column];
            return true;
        }

        public static string GetValue(this DataRow row, string column)
        {
            if (row.Table.Columns.Contains(column))
                return (string)row[column];

            throw new InvalidOperationException();
        }
    }
}
