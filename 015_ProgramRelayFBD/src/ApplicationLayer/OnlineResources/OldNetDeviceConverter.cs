/*
 * Converts a device description file: the device info is read with BinaryFormatter, limited to the
 * types admitted by the nested binder, and written to the target file as a template, replacing any
 * file already there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
	public class OldNetDeviceConverter : IOldComponentConverter
	{
		public void Convert(string sourceFileName, string targetFileName)
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter { Binder = new DeviceFileBinder() };
			IRs485DeviceInfo rs485DeviceInfo;
			using (FileStream fileStream = new FileStream(sourceFileName, FileMode.Open))
			{
				rs485DeviceInfo = (IRs485DeviceInfo) binaryFormatter.Deserialize(fileStream);
			}
			using (FileStream fileStream = new FileStream(targetFileName, FileMode.Create))
			{
				rs485DeviceInfo.SerializeAsTemplate(fileStream);
			}
		}

		/// <summary>
		/// Admits only the types that a device file holds: those of the program's own assemblies
		/// (the device, its variables and their enums), Guid and the list of the variables.
		/// </summary>
		private sealed class DeviceFileBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				// throwOnError is true, so a type that cannot be resolved fails here before the
				// checks.
				Type type = Type.GetType(typeName + ", " + assemblyName, true);
				// A List<T> passes only if its element type comes from an admitted assembly; other
				// framework types are refused with a SerializationException.
				if (IsOwn(type) || type == typeof(Guid) || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && type.GetGenericArguments().All(IsOwn))
				{
					return type;
				}
				throw new SerializationException(type.FullName);
			}

			private static bool IsOwn(Type type)
			{
				// The assembly's simple name is matched ordinally against the prefix, so case
				// matters.
				return type.Assembly.GetName().Name.StartsWith("Jalmenex.", StringComparison.Ordinal);
			}
		}
	}
}
