namespace ProgramRelayFBD.Helper
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Model;
	using Jalmenex.ExternalInterfaces;
	using Jalmenex.ExternalInterfaces.Interfaces;

	/// <summary>
	/// Реализация <see cref="DocumentVariablesController"/>
	/// </summary>
	public sealed class DocumentVariablesController : BaseVariablesController
	{
		#region Constructors

		
		/// <summary>
		///	Создает экземпляр класса <see cref="DocumentVariablesController"/>
		/// </summary>
		/// <param name="documentVariables">Глобальные переменные документа</param>
		/// <param name="deviceSettingsModels">Модели устройств из НД</param>
		public DocumentVariablesController(
			VariableInfoManager documentVariables,
			IList<IModelInfo> deviceSettingsModels)
			: base(documentVariables, deviceSettingsModels)
		{
		}

		#endregion

		#region Methods

		#region Internal

		
		/// <summary>
		///	Возвращает возможность добавления модели переменной из дескриптора
		/// </summary>
		/// <param name="variableDescriptor">Дескриптор переменной</param>
		/// <returns>True - если добавление возможно, false - если нет</returns>
		internal bool AddVariableModelFromDescriptor(INetworkVariableInfo variableDescriptor)
		{
			// Приведение типа к необходимому
			var variableInfo = (BaseVariableInfo)variableDescriptor;

			// Добавить новую переменную в коллекцию
			_documentVariables.Add(variableInfo);

			// Adding to the document always happens first, so the variable is registered even when
			// no device matches its group name.
			var allDevices = _deviceSettingsModels.GetAllModelInfos();

			// Привязка новой модели к устройству
			var device = (IRs485DeviceInfo)(allDevices.FirstOrDefault(item => { var deviceInfo = item as IRs485DeviceInfo; return deviceInfo != null && string.Equals(deviceInfo.GetGroupName(), variableDescriptor.GroupName, StringComparison.Ordinal); }));
			// No RS-485 device with an ordinally equal group name leaves the variable unattached
			// to any device; this is not treated as a failure.
			if (device != null)
			{
				device.AddVariableModel(variableDescriptor.VariableModel);
			}
			// Every path that returns gives true; a descriptor that is not a BaseVariableInfo
			// throws on the cast before anything is added.
			return true;
		}
		
		#endregion

		#endregion
	}
}
