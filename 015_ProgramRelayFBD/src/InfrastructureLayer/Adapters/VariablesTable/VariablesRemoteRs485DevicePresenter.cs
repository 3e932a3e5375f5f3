/*
 * Drives the variables tab for remote RS485 devices: each tab index maps to one entry of the
 * device list, and the presenter creates, copies, locates and validates the Modbus variables held
 * by those devices. New and copied variables get their register and bit from the free address
 * service, which is given the device's existing variables and a single storage spanning the whole
 * register space. Grid columns for name, type and read and write functions are rebuilt at fixed
 * positions from the master Modbus configuration. Edits go through a nested chain of validators,
 * and the function change handlers keep a variable from ending with both functions empty.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ExternalInterfaces.Validators;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer.Behaviors;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable
{
    /// <summary>
    /// Презентер вкладки переменных для RS485.
    /// </summary>
    internal sealed class VariablesRemoteRs485DevicePresenter : VariablesRemoteDevicePresenter
    {
        /// <summary>
        /// Индекс столбца с именем переменной.
        /// </summary>
        private const int VariableNameColumnIndex = 0;

        /// <summary>
        /// Индекс столбца с типом переменной.
        /// </summary>
        private const int VariableTypeColumnIndex = 1;

        /// <summary>
        /// Индекс столбца с функцией чтения.
        /// </summary>
        private const int ReadFuncColumnIndex = 2;

        /// <summary>
        /// Индекс столбца с функцией записи.
        /// </summary>
        private const int WriteFuncColumnIndex = 3;

        /// <summary>
        /// Список устройств.
        /// </summary>
        private readonly IList<IRs485DeviceInfo> _deviceInfos;

        /// <summary>
        /// Доступные хранилища.
        /// </summary>
        private readonly IReadOnlyList<StorageDescription> _storages;

        /// <summary>
        /// Сервис, возвращающий свободный адрес.
        /// </summary>
        private readonly GetFreeModbusAddressService _getFreeModbusAddressService;

        /// <summary>
        /// Менеджер функций.
        /// </summary>
        private readonly NetworkVariableFunctionManager _variableFunctionManager;

        /// <summary>
        /// Валидаторы.
        /// </summary>
        private readonly BaseValidator<IRs485VariableInfo> _validators;

        /// <inheritdoc cref="VariablesRemoteRs485DevicePresenter"/>
        public VariablesRemoteRs485DevicePresenter(int slotNumber, IList<IRs485DeviceInfo> deviceInfos,
            NetworkVariableFunctionManager variableFunctionManager, DrawingDocument document, DocumentVariablesController variablesController, 
            VariablesPageConfig pageConfig, ITruncateNameToMaxLengthService truncateNameToMaxLengthService) 
            : base(slotNumber, variablesController, document, pageConfig, truncateNameToMaxLengthService)
        {
            _deviceInfos = deviceInfos;
            _variableFunctionManager = variableFunctionManager;
            _getFreeModbusAddressService = new GetFreeModbusAddressService();

            // First throws when the device list is empty, so the presenter needs at least one
            // device; the first device starts selected.
            SelectedDevice = deviceInfos.First();
            // One storage starting at register 0 with 65536 registers, every value from 0 to
            // ushort.MaxValue; free addresses are searched and register ranges checked within it.
            _storages = new[]
            {
                new StorageDescription(new[]
                {
                    new AddressOutside { AddressRegister = "0", Count = ushort.MaxValue + 1 }
                })
            };
            // Validators are nested so each wraps the next: address, bit, register range against
            // the storage above, read function, then write function.
            _validators =
                new NetworkVariableAddressValidator(
                    new NetworkVariableBitValidator(
                        new ModbusRegisterRangeValidator(_storages.GetModbusRegisterRanges(),
                            new NetworkVariableReadFunctionValidator(_variableFunctionManager,
                                new NetworkVariableWriteFunctionValidator(_variableFunctionManager)))));
        }

        /// <inheritdoc/>
        public override IEnumerable<(string, object)> GetDeviceTabData()
        {
            // Tab caption is the device name and address joined by a comma, paired with the device
            // itself as the tab's data.
            return _deviceInfos.Select(device => ($"{device.Name}, {device.Address}", (object)device));
        }

        /// <inheritdoc/>
        public override IEnumerable<Guid> GetDeviceUniqueIds()
        {
            return _deviceInfos.Select(device => device.UniqueId);
        }

        /// <inheritdoc/>
        public override bool IsDeviceOwnerOfVariable(Guid deviceUniqueId, Guid variableId)
        {
            IModbusDevice device = _deviceInfos.FirstOrDefault(item => item.UniqueId == deviceUniqueId);
            if (device == null)
            {
                // An unknown device id gives false rather than an exception.
                return false;
            }
            
            var variableInfo = device.GetDeviceVariables().FirstOrDefault(v => v.VariableId == variableId);
            return variableInfo != null;
        }

        /// <inheritdoc/>
        public override bool TryCreateVariable(VariableType variableType, int tabIndex,
            out RemoteNetworkVariableInfo variableInfo, string? name = null)
        {
            // The tab index is used directly as the device list index, so tab order must match
            // list order.
            var device = _deviceInfos[tabIndex];
            var variableModel = device.CreateVariableModel(variableType);
            
            // The address is looked up before the model is filled; on failure the user is told the
            // range is exhausted and the out value is null.
            if (!GetFreeModbusAddress(tabIndex, variableType, out var register, out var bit))
            {
                MessageBoxEx.Show(Jalmenex.ExternalInterfaces.Properties.Resources.AddressRangeExhaused, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                variableInfo = null;
                return false;
            }
            
            variableModel.Register = register;
            variableModel.Bit = bit;
            // Picks the first function other than zero listed for the type; if there is none,
            // FirstOrDefault leaves the default value.
            variableModel.ReadFunction = _variableFunctionManager.GetReadFunctions(variableType).FirstOrDefault(function => function != 0);
            variableModel.WriteFunction = _variableFunctionManager.GetWriteFunctions(variableType).FirstOrDefault(function => function != 0);
            
            var deviceVariableInfo = new RemoteNetworkVariableInfo(variableModel, device.GetGroupName(), _document.UniqueId);
            // Links the model to its wrapper through the wrapper's new unique id, which the
            // ownership and tab lookups below match against.
            variableModel.VariableId = deviceVariableInfo.UniqueId;
            deviceVariableInfo.NameVariable = name;
            variableInfo = deviceVariableInfo;
            
            return true;
        }

        /// <inheritdoc/>
        public override bool TryCopyVariable(VariableInfoBaseDecorator selectedVariableDecorator, int tabIndex,
            out RemoteNetworkVariableInfo variableCopy)
        {
            // Cloning gives the copy a fresh id, while its read and write functions stay as in the
            // original.
            var newVariableInfo = (RemoteNetworkVariableInfo)selectedVariableDecorator.InfoVariable.CloneWithNewId();

            // A null source name is treated as empty before the next indexed name is built.
            newVariableInfo.NameVariable = GetNextIndexedVariableName(newVariableInfo.NameVariable ?? "");

            // The copy is given a free address instead of the original's; on failure a message is
            // shown and null is returned, as in creation.
            if (!GetFreeModbusAddress(tabIndex, newVariableInfo.TypeVariable, out var register, out var bit))
            {
                MessageBoxEx.Show(Jalmenex.ExternalInterfaces.Properties.Resources.AddressRangeExhaused, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                variableCopy = null;
                return false;
            }

            newVariableInfo.VariableModel.Register = register;
            newVariableInfo.VariableModel.Bit = bit;

            variableCopy = newVariableInfo;
            return true;
        }

        /// <inheritdoc/>
        public override int GetTabIndexByVariableId(Guid variableId)
        {
            // When no device owns the variable, device is null and IndexOf yields -1 for a list
            // holding no null entries.
            var device = _deviceInfos.FirstOrDefault(device =>
                device.GetDeviceVariables().Any(item => item.VariableId == variableId));
            return _deviceInfos.IndexOf(device);
        }

        /// <inheritdoc/>
        public override bool ContainsVariableById(Guid variableId)
        {
            return _deviceInfos.Any(device =>
                device.GetDeviceVariables().Any(item => item.VariableId == variableId));
        }

        /// <inheritdoc/>
        public override void ChangeSelectedDeviceByTabIndex(int tabIndex)
        {
            SelectedDevice = _deviceInfos[tabIndex];
        }

        /// <inheritdoc/>
        public override IEnumerable<BaseVariableInfo> GetVariablesWithNonUniqueNames()
        {
            // Uniqueness is checked across all variables of the document, not only those of RS485
            // devices; ToList runs the check once so the result can be enumerated repeatedly.
            return NameVariableUniquenessService.Instance
                .Check(_document.ManagerInfoVariables.GetVariables())
                .ToList();
        }

        /// <inheritdoc/>
        public override void InitializeColumns(DataGridView dataGrid, Font watermarkFont)
        {
            // Without a master Modbus configuration the function columns cannot be built, so the
            // method throws before touching the grid.
            var masterConfig = _document.DeviceDescription.MasterModbus;
            if (masterConfig is null)
            {
                throw new ArgumentNullException(nameof(MasterModbus), Resources.MasterModbusError);
            }

            // Имя
            dataGrid.Columns.Remove("NameVariable");
            // Each generated column is removed by name and its replacement inserted at a fixed
            // index; inserting in order from 0 to 3 keeps later insertions from shifting earlier
            // ones.
            dataGrid.Columns.Insert(VariableNameColumnIndex, this.GetNameVariableColumn(watermarkFont));

            // Тип
            dataGrid.Columns.Remove("TypeVariable");
            dataGrid.Columns.Insert(VariableTypeColumnIndex, this.GetTypeVariableColumn());

            // Функция чтения
            var readFunctions = new List<Rs485ReadFunction>(masterConfig.ReadFunctions);
            // Добавляем в этот список запись с id равным 0, которая соответствует "пустому" значению
            readFunctions.Insert(0, Rs485ReadFunction.None);
            // Maps each function to its display text for the combo column; ToDictionary throws if
            // a function occurs twice in the list.
            var readFuncValueList = readFunctions.ToDictionary(item => item, item => item.GetDescription());
            var readFunctionColumn = GetReadFunctionColumn(readFuncValueList);

            dataGrid.Columns.Remove("ReadFunction");
            dataGrid.Columns.Insert(ReadFuncColumnIndex, readFunctionColumn);

            // Функция записи
            var writeFunctions = new List<Rs485WriteFunction>(masterConfig.WriteFunctions);
            // Добавляем в этот список запись с id равным 0, которая соответствует "пустому" значению
            writeFunctions.Insert(0, Rs485WriteFunction.None);
            var writeFuncValueList = writeFunctions.ToDictionary(item => item, item => item.GetDescription());
            var writeFunctionColumn = GetWriteFunctionColumn(writeFuncValueList);

            dataGrid.Columns.Remove("WriteFunction");
            dataGrid.Columns.Insert(WriteFuncColumnIndex, writeFunctionColumn);
        }

        /// <inheritdoc/>
        public override void HandleReadFunctionChanged(RemoteVariableDecorator variableDecorator)
        {
            // Acts only when both functions are None, so clearing the read function refills the
            // write function when the manager lists more than one for the type.
            if (variableDecorator.ReadFunction == Rs485ReadFunction.None &&
                variableDecorator.WriteFunction == Rs485WriteFunction.None)
            {
                SetDefaultWriteFunction(variableDecorator);
            }
        }

        /// <inheritdoc/>
        public override void SetDefaultReadFunction(RemoteVariableDecorator decorator)
        {
            var readFunctions = new List<Rs485ReadFunction>(_variableFunctionManager.GetReadFunctions(decorator.TypeVariable));
            // Takes the second function listed for the type; with fewer than two entries the
            // decorator keeps its current value.
            if (readFunctions.Count > 1)
            {
                decorator.ReadFunction = readFunctions[1];
            }
        }

        /// <inheritdoc/>
        public override void HandleWriteFunctionChanged(RemoteVariableDecorator variableDecorator)
        {
            if (variableDecorator.ReadFunction == Rs485ReadFunction.None &&
                variableDecorator.WriteFunction == Rs485WriteFunction.None)
            {
                // Mirror of the read handler: clearing the write function while read is None fills
                // in the default read function.
                SetDefaultReadFunction(variableDecorator);
            }
        }

        /// <inheritdoc/>
        public override void SetDefaultWriteFunction(RemoteVariableDecorator decorator)
        {
            var writeFunctions = new List<Rs485WriteFunction>(_variableFunctionManager.GetWriteFunctions(decorator.TypeVariable));
            if (writeFunctions.Count > 1)
            {
                decorator.WriteFunction = writeFunctions[1];
            }
        }

        /// <inheritdoc/>
        public override bool ValidateParameter(object newValue, RemoteVariableDecorator variableDecorator,
            Rs485ValidatingParameter parameter, Action<string> errorCallback = null)
        {
            // The as cast gives null when the model is not an RS485 variable; the edited parameter
            // is wrapped in an Rs485Request for the validator chain.
            var rs485VariableInfo = ((RemoteNetworkVariableInfo)variableDecorator.InfoVariable).VariableModel as IRs485VariableInfo;

            return _validators.IsValid(newValue, rs485VariableInfo, new Rs485Request(parameter), errorCallback);
        }

        /// <inheritdoc/>
        public override void SetNextFreeVariableAddress(int tabIndex, RemoteVariableDecorator decorator)
        {
            // Unlike creation and copying, an exhausted range is passed over silently and the
            // decorator keeps its address.
            if (!GetFreeModbusAddress(tabIndex, decorator.TypeVariable, out var register, out var bit))
            {
                return;
            }
            
            // The address is set through the decorator's string properties, so register 12 and bit
            // 3 become "12" and "3".
            decorator.RegisterString = register.ToString();
            decorator.BitString = bit.ToString();
        }

        /// <summary>
        /// Получить адрес для новой переменной.
        /// </summary>
        /// <param name="deviceIndex">Индекс устройства (вкладки).</param>
        /// <param name="variableType">Тип переменной.</param>
        /// <param name="register">Регистр.</param>
        /// <param name="bit">Бит.</param>
        /// <returns>Возвращает true, если для устройства с определенным индексом найден свободный Modbus-адрес, или
        /// false, если адресное пространство исчерпано.</returns>
        private bool GetFreeModbusAddress(int deviceIndex, VariableType variableType, 
            out uint register, out uint bit)
        {
            // An index out of range or a device that is not an IModbusDevice gives null and ends
            // in InvalidOperationException; only the device's RS485 variables are considered.
            var variables = (_deviceInfos.ElementAtOrDefault(deviceIndex) as IModbusDevice)?.GetDeviceVariables()
                .OfType<IRs485VariableInfo>() ?? throw new InvalidOperationException();

            // Existing variables are converted to NetworkVariableData so the service can see which
            // registers and bits are already taken within the storage.
            return _getFreeModbusAddressService.GetForRemoteDevice(
                variableType,
                variables.Select(NetworkVariableData.FromRs485Variable),
                _storages,
                out register,
                out bit);
        }
    }
}
