using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DiagramForm.Model.Items;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Helper
{
	/// <summary>
	/// Базовый класс контроллера работы с переменными RS-485.
	/// </summary>
	public abstract class BaseVariablesController
	{
		/// <summary>
		/// Переменные документа.
		/// </summary>
		protected readonly VariableInfoManager _documentVariables;

		/// <summary>
		/// Модели данных настроек устройств.
		/// </summary>
		protected readonly IList<IModelInfo> _deviceSettingsModels;

		/// <summary>
		/// Инициализирует экземпляр класса <see cref="BaseVariablesController"/>.
		/// </summary>
		/// <param name="documentVariables">Переменные документа.</param>
		/// <param name="deviceSettingsModels">Модели данных настроек устройств.</param>
		protected BaseVariablesController(VariableInfoManager documentVariables, IList<IModelInfo> deviceSettingsModels)
		{
			_documentVariables = documentVariables;
			_deviceSettingsModels = deviceSettingsModels;
		}

		/// <summary>
		/// Возвращает значение признака использования переменной по ссылке на ее идентификатор.
		/// </summary>
		/// <param name="variableId">Идентификатор переменной.</param>
		/// <returns>
		/// true - переменная используется, иначе - false.
		/// </returns>
		protected bool IsUsed(Guid variableId)
		{
			//получение переменной по идентификатору
			IVariableDescriptor variableDescriptor = _documentVariables.GetVariableDescriptor(variableId);
			// An identifier not found in the document counts as unused.
			if (variableDescriptor == null)
			{
				return false;
			}

			//получение ссылок переменной
			var connects = new List<BaseReferenceToVariableDescriptor>(variableDescriptor.GetReferences());

			//переменная уже используется
			return connects.Count > 0;
		}

		/// <summary>
		/// Удаление переменной.
		/// </summary>
		/// <param name="variableInfo">Информация о переменной.</param>
		public void RemoveVariable(IVariableDescriptor variableInfo)
		{
			//удаляем переменную из документа
			RemoveVariableFromDocument(variableInfo);

			// Only the first RS-485 variable whose VariableId matches is removed from the device
			// settings. Runs after the document removal, so an array-use exception leaves the
			// device settings untouched. The result of that removal is ignored, so the device
			// settings are searched even when the descriptor is not a BaseVariableInfo.
			IRs485VariableInfo variableModel = _deviceSettingsModels.GetAllModelInfos().OfType<IRs485DeviceInfo>().
				SelectMany(item => item.GetDeviceVariables()).
				FirstOrDefault(item => item.VariableId == variableInfo.UniqueId);
			if (variableModel != null)
			{
				RemoveVariableFromDeviceSettings(variableModel);
			}
		}

		/// <summary>
		/// Удаление переменной из документа.
		/// </summary>
		/// <param name="variableDescriptor">Дескриптор переменной.</param>
		/// <returns>
		/// true - переменная удалилась, иначе - false.
		/// </returns>
		protected bool RemoveVariableFromDocument(IVariableDescriptor variableDescriptor)
		{
			//проверка дескриптора
			BaseVariableInfo variable = variableDescriptor as BaseVariableInfo;
			if (variable == null)
			{
				return false;
			}

			//получение списка ссылок на массивы, использующие переменную
			string numericListReferences = variable.GetNumericListReferences();
			if (!string.IsNullOrEmpty(numericListReferences))
			{
				// The variable name and the list of arrays that use it are joined with a "<br/>"
				// tag. Nothing is removed in this case.
				string message = string.Format(Resources.VariablesControlException_DeleteVariableUsedInArray, variable.NameVariable) + "<br/>" +
					numericListReferences;
				throw new InvalidOperationException(message);
			}

			//удаление переменной
			_documentVariables.Remove(variable);

			return true;
		}

		/// <summary>
		/// Удаление переменной из настроек устройств.
		/// </summary>
		/// <param name="variableModel">Модель информации о переменной в RS485.</param>
		/// <returns>
		/// true - переменная удалилась, иначе - false.
		/// </returns>
		protected bool RemoveVariableFromDeviceSettings(IRs485VariableInfo variableModel)
		{
			//получение данных устройства
			IRs485DeviceInfo deviceModel = variableModel.DeviceModelInfo;
			// A model with no device is left as it is and its references are kept.
			if (deviceModel == null)
			{
				return false;
			}

			// The cast requires the model to implement IVariableDescriptorContainer, otherwise an
			// InvalidCastException is thrown. References to the model are cleared from every
			// descriptor before the model is detached from its device.
			foreach (IVariableDescriptor variableDescriptor in ((IVariableDescriptorContainer)variableModel).GetVariableDescriptors())
			{
				variableDescriptor.RemoveAllVariableReferences(variableModel);
			}

			deviceModel.RemoveVariableModel(variableModel);

			return true;
		}

		/// <summary>
		/// Можно ли изменить тип переменной.
		/// </summary>
		/// <param name="variableInfo">Информация о переменной.</param>
		/// <param name="newType">Новый тип переменной.</param>
		/// <returns>
		/// true - можно, иначе - false.
		/// </returns>
		internal bool CanChangeTypeVariable(BaseVariableInfo variableInfo, VariableType newType)
		{
			//нельзя изменить тип пустой переменной
			if ((object)variableInfo == EmptyVariableInfo.Instance)
			{
				return false;
			}

			//проверка возможности изменить тип переменной
			return variableInfo.CanChangeVariableType(newType);
		}
	}
}
