/*
 * Base type for function and block inputs: a data type, a name and pin metadata, all stored
 * without checks. Subclasses add a variable index or array ranges.
 */
using System;

namespace STContext.Messages
{
    public class Input
    {
        public DataType Type { get; }

        public string Name { get; }
        public UnitPinMetaData MetaData { get; }

        public Input(DataType type, string name, UnitPinMetaData metaData)
        {
            this.Type = type;
            this.Name = name;
            this.MetaData = metaData;
        }
    }
}
