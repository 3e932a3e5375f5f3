/*
 * A serialization surrogate used only for reading; writing throws NotSupportedException. It fills
 * the new object's serializable fields from the stream. It then returns the descriptor the
 * supplied source holds for that object's unique id, which replaces the new object.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD {
	public sealed class VariableDescriptorSurrogate : ISerializationSurrogate {
		private readonly IVariableSource _variableSource;

	    public VariableDescriptorSurrogate(IVariableSource variableSource) {
			_variableSource = variableSource;
		}

	    public void GetObjectData(object obj, SerializationInfo info, StreamingContext context) {
			throw new NotSupportedException();
		}
		public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector) {
			foreach (var field in FormatterServices.GetSerializableMembers(obj.GetType()).OfType<System.Reflection.FieldInfo>()) {
				field.SetValue(obj, info.GetValue(field.Name, field.FieldType));
			}
			// The object must be a BaseVariableInfo, or this cast throws.
			return _variableSource.GetVariableDescriptor(((BaseVariableInfo)obj).UniqueId);
		}
	}
}
