/*
 * Changes, in place, the value type stored in a real variable's template so that it fits a
 * required type while keeping the variable's storage size. Only variables with Input or Output
 * storage, or bit masks, are accepted.
 */
using Jalmenex.ProgrammableRelay;
using System;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors
{
    internal sealed class RedefineInputOutputVariableTypeService
    {
        public void Redefine(VariableType requiredVariableType, BaseVariable realVariable)
        {
            // Throws only when storage is neither Input nor Output and the variable is not a bit
            // mask, that is, neither InputOutput storage nor a Boolean value.
            if(realVariable.Template.StorageType != StorageType.Output && realVariable.Template.StorageType != StorageType.Input && IsNotBitMask(realVariable)) 
            {
                throw new InvalidOperationException();
            }

            if (realVariable.Template.ValueType == requiredVariableType)
            {
                return;
            }

            var template = realVariable.Template;

            // Float is allowed only over a 4-byte type. The integer and Boolean requests map by
            // size: 1 byte gives Boolean and 4 bytes give UnsignedInteger. For example, requesting
            // Int16 on a 4-byte variable stores UnsignedInteger. Other sizes or requested types
            // throw NotSupportedException.
            template.ValueType = requiredVariableType switch
            {
                VariableType.Float => realVariable.Template.ValueType == VariableType.Float || Architecture.SizeOf(realVariable.Template.ValueType) == 4 ? VariableType.Float : throw new NotSupportedException(),
                VariableType.UnsignedInteger or VariableType.Int16 or VariableType.Boolean => Architecture.SizeOf(realVariable.Template.ValueType) switch
                {
                    1 => VariableType.Boolean,
                    4 => VariableType.UnsignedInteger,
                    _ => throw new NotSupportedException()
                },
                _ => throw new NotSupportedException(),
            };
        }

        private static bool IsNotBitMask(BaseVariable realVariable)
        {
            return realVariable.Template.StorageType != StorageType.InputOutput && realVariable.Template.ValueType != VariableType.Boolean;
        }
    }
}
