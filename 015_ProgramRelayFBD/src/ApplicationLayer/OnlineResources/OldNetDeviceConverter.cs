using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
	public class OldNetDeviceConverter : IOldComponentConverter
	{
		public void Convert(string sourceFileName, string targetFileName)
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter();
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
	}
}
