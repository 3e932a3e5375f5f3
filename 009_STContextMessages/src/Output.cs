/*
 * Base output type: a data type and a name, stored without checks.
 */
using System;

namespace STContext.Messages
{
    public class Output
    {
        public DataType Type { get; }

        public string Name { get; }

        public Output(DataType type, string name)
        {
            this.Type = type;
            this.Name = name;
        }
    }
}
