/*
 * Models one variable of a Lora device: register number, register count, data type, read and write
 * functions, comment, and optional command and status variable links. A variable is created fresh
 * or rebuilt from a snapshot, and CreateSnapshot turns its state back into a snapshot. Each setter
 * changes state only when the value differs, then raises a ProjectModifiedEvent; name and type
 * changes also raise their own events first. The read and write functions decide whether the
 * command variable serves as the start-reading or the start-writing descriptor, and whether
 * write-on-change is saved.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DomainTemplates;
using Jalmenex.ExternalInterfaces.DomainEvents;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General.Annotations;
using Jalmenex.InterfaceLora.Domain.Snapshots;
using Jalmenex.InterfaceLora.Properties;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Events;
using Jalmenex.ProgrammableRelay.ModbusDefinitions;

namespace Jalmenex.InterfaceLora.Domain
{
	
	internal sealed class LoraVariableModel :
		IModbusDeviceVariable, 
		IModbusVariableInfo,
		IVariableDescriptorContainer
	{
		/// <summary>
		/// A new variable starts as a one-register BOOL that uses ReadSingleRegister, has write set
		/// to Disypable, and gets a fresh VariableId.
		/// </summary>
		public LoraVariableModel(string name, uint register, IModbusDevice device)
		{
			_register = register;
			DeviceModelInfo = device;
			_name = name;
			_comment = string.Empty;
			_readFunction = Rs485ReadFunction.ReadSingleRegister;
			_writeFunction = Rs485WriteFunction.Disypable;
			VariableId = Guid.NewGuid();
			_type = VariableType.BOOL;
			_registerCount = 1;
		}

		public LoraVariableModel(
			LoraVariableSnapshot snapshot, IModbusDevice device)
		{
			DeviceModelInfo = device;
			VariableId = snapshot.VariableId;
			_name = snapshot.Name;
			_readFunction = snapshot.ReadFunction;
			_writeFunction = snapshot.WriteFunction;
			_register = snapshot.Register;
			_type = snapshot.Type;
			_registerCount = snapshot.RegisterCount;
			_comment = snapshot.Comment;
			_writeOnChange = snapshot.WriteOnChange;
			// Each non-empty saved id gets a throwing placeholder plus an event carrying the
			// field's runtime handle. A handler can use it to find the field, which means the
			// CommandVariable and StatusVariable getters throw until the placeholder is replaced.
			if (snapshot.CommandVariableId != Guid.Empty)
			{
				_commandVariable = new NotResolvedVariableDescriptor();
				DomainEvents.RaiseWithDeferredCreation(() =>
					new ReferenceToVariableDiscoveredEvent(snapshot.CommandVariableId,
						this, typeof(LoraVariableModel)
							.GetField("_commandVariable", BindingFlags.Instance | BindingFlags.NonPublic)?.FieldHandle ?? default, 
						new VariableReferenceFromVariable(this, nameof(CommandVariable), Resources.ByCommand)));
			}

			if (snapshot.StatusVariableId != Guid.Empty)
			{
				_statusVariable = new NotResolvedVariableDescriptor();
				DomainEvents.RaiseWithDeferredCreation(() =>
					new ReferenceToVariableDiscoveredEvent(snapshot.StatusVariableId,
						this, typeof(LoraVariableModel)
							.GetField("_statusVariable", BindingFlags.Instance | BindingFlags.NonPublic)?.FieldHandle ?? default, 
						new VariableReferenceFromVariable(this, nameof(StatusVariable), Resources.Status)));
			}
		}

		/// <summary>
		/// writeOnChange is saved through WritedVariableToChanged: a variable with the flag set but
		/// its write function Disypable is saved as false.
		/// </summary>
		public LoraVariableSnapshot CreateSnapshot()
		{
			return new LoraVariableSnapshot(
				name: _name,
				register: _register,
				comment: _comment,
				readFunction: _readFunction,
				writeFunction: _writeFunction,
				variableId: VariableId,
				type: _type,
				registerCount: _registerCount,
				commandVariableId: _commandVariable?.UniqueId ?? Guid.Empty,
				statusVariableId: _statusVariable?.UniqueId ?? Guid.Empty,
				writeOnChange: WritedVariableToChanged);
		}

		internal VariableMode Mode
		{
			get
			{
				// Any read function other than Disypable makes the mode Read, even when a write
				// function is also set.
				if (_readFunction != Rs485ReadFunction.Disypable)
				{
					return VariableMode.Read;
				}

				return VariableMode.Write;
			}
		}

		internal void SetRegisterCount(int registerCount)
		{
			// Only String variables take an explicit register count; for other types the Type
			// setter fixes it.
			if (_type != VariableType.String)
			{
				return;
			}

			this._registerCount = registerCount;
			NotifyOnModified();
		}

		internal IVariableDescriptor CommandVariable
		{
			get
			{
				if (_commandVariable != null && !_commandVariable.IsEmpty)
				{
					return this._commandVariable;
				}

				return null;
			}
			set
			{
				if (ReferenceEquals(_commandVariable, value))
				{
					return;
				}

				// The old descriptor forgets this variable's CommandVariable reference before the
				// new one gets a fresh reference; assigning the same instance again changes
				// nothing.
				_commandVariable?.RemoveVariableReferenceByPropertyName(this, nameof(CommandVariable));
				_commandVariable = value;
				if (value != null)
				{
					_commandVariable?.AddVariableReference(new VariableReferenceFromVariable(
						this, nameof(CommandVariable), Resources.ByCommand));
				}
			}
		}

		internal IVariableDescriptor StatusVariable
		{
			get
			{
				if (_statusVariable != null && !_statusVariable.IsEmpty)
				{
					return this._statusVariable;
				}

				return null;
			}
			set
			{
				if (ReferenceEquals(_statusVariable, value))
				{
					return;
				}

				_statusVariable?.RemoveVariableReferenceByPropertyName(this, nameof(StatusVariable));
				_statusVariable = value;
				if (value != null)
				{
					_statusVariable?.AddVariableReference(new VariableReferenceFromVariable(
						this, nameof(StatusVariable), Resources.Status));
				}
			}
		}

		internal bool WriteOnChange
		{
			get => _writeOnChange;
			set
			{
				if (_writeOnChange == value)
				{
					return;
				}

				_writeOnChange = value;
				NotifyOnModified();
			}
		}

		public IVariableDescriptor StartReadingVariableDescriptor
		{
			get
			{
				// Both start descriptors return the same CommandVariable; which one is non-null
				// depends only on whether the read or the write function is Disypable.
				if (_readFunction == Rs485ReadFunction.Disypable)
				{
					return null;
				}

				return CommandVariable;
			}
		}
		
		public IVariableDescriptor StartWritingVariableDescriptor
		{
			get
			{
				if (_writeFunction == Rs485WriteFunction.Disypable)
				{
					return null;
				}

				return CommandVariable;
			}
		}
		
		public IVariableDescriptor RwStatusVariableDescriptor => StatusVariable;

		public bool WritedVariableToChanged => _writeOnChange &&
		                                       _writeFunction != Rs485WriteFunction.Disypable;

		public int GetRegisterCount()
		{
			return _registerCount;
		}

		public byte GetReadFunction()
		{
			return (byte) _readFunction;
		}

		public byte GetWriteFunction()
		{
			return (byte) _writeFunction;
		}
		
		public uint GetRegisterNumber()
		{
			return _register;
		}
		
		public Guid VariableId { get; set; }
		
		public string Name
		{
			get => _name;
			set
			{
				if (string.Equals(_name, value, StringComparison.CurrentCulture))
				{
					return;
				}

				_name = value;
				// The event passes VariableId in both of its id arguments; the modified event
				// follows it.
				DomainEvents.Raise(new RemoteVariableNameChangedEvent(this.VariableId, this.VariableId));
				NotifyOnModified();
			}
		}
		
		public Rs485ReadFunction ReadFunction
		{
			get => _readFunction;
			set
			{
				if (_readFunction == value)
				{
					return;
				}

				_readFunction = value;
				NotifyOnModified();
			}
		}

		public Rs485WriteFunction WriteFunction
		{
			get => _writeFunction;
			set
			{
				if (_writeFunction == value)
				{
					return;
				}

				_writeFunction = value;
				NotifyOnModified();
			}
		}

		public VariableType Type
		{
			get => _type;
			set
			{
				if (_type == value)
				{
					return;
				}

				var type = _type;
				_type = value;
				// Changing the type resets the register count, for example BOOL to FloatIEEE754
				// gives 2 and back gives 1. A String variable therefore loses any custom count
				// until SetRegisterCount is called again. The event carries the old and the new
				// type.
				_registerCount = value == VariableType.FloatIEEE754 ? 2 : 1;
				DomainEvents.Raise(new RemoteVariableTypeChangedEvent(
					this.VariableId, this.VariableId, type, value));
				NotifyOnModified();
			}
		}
		
		public uint Register
		{
			get => _register;
			set
			{
				if (_register == value)
				{
					return;
				}

				this._register = value;
				NotifyOnModified();
			}
		}

		public uint Bit { get; set; }

		public string Comment
		{
			get => _comment;
			set
			{
				if (string.Equals(_comment, value, StringComparison.CurrentCulture))
				{
					return;
				}

				_comment = value;
				NotifyOnModified();
			}
		}

		public IModbusDevice DeviceModelInfo { get; set; }

		/// <summary>
		/// The copy gets a new VariableId and keeps the same device. It takes no command or status
		/// descriptor and no write-on-change flag. Each initializer setter that changes a value
		/// raises ProjectModifiedEvent.
		/// </summary>
		public IModbusDeviceVariable Clone()
		{
			var loraVariableModel = new LoraVariableModel(
				name: Name,
				register: _register,
				device: DeviceModelInfo)
				{
					Comment = Comment,
					ReadFunction = ReadFunction,
					WriteFunction = WriteFunction,
					Type = Type
				}; 
			// Setting Type in the initializer reset the register count, so this restores it for
			// String copies; for other types the call does nothing.
			loraVariableModel.SetRegisterCount(_registerCount);
			return loraVariableModel;
		}

		public VariableType GetRealVariableType()
		{
			// A String variable that spans exactly one register is reported as MB_INT; with 4
			// registers it stays String.
			if (_type != VariableType.String)
			{
				return _type;
			}
			
			if (GetRegisterCount() != 1)
			{
				return VariableType.String;
			}
			
			return VariableType.MB_INT;
		}

		public IEnumerable<IVariableDescriptor> GetVariableDescriptors()
		{
			if (_commandVariable != null && !_commandVariable.IsEmpty)
			{
				yield return _commandVariable;
			}

			if (_statusVariable != null && !_statusVariable.IsEmpty)
			{
				yield return _statusVariable;
			}
		}

		public void SetVariableDescriptor([CanBeNull] string propertyName, IVariableDescriptor variableDescriptor)
		{
			// Only the CommandVariable and StatusVariable property names are accepted; any other
			// name, null included, throws NotSupportedException.
			switch (propertyName)
			{
				case nameof(CommandVariable):
					this.CommandVariable = variableDescriptor;
					break;

				case nameof(StatusVariable):
					this.StatusVariable = variableDescriptor;
					break;

				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Static because it carries no state: every change raises a new, empty
		/// ProjectModifiedEvent.
		/// </summary>
		private static void NotifyOnModified()
		{
			DomainEvents.Raise(new ProjectModifiedEvent());
		}

		private uint _register;
		private Rs485ReadFunction _readFunction;
		private Rs485WriteFunction _writeFunction;
		private IVariableDescriptor _commandVariable;
		private IVariableDescriptor _statusVariable;
		private VariableType _type;
		private string _name;
		private string _comment;
		private int _registerCount;
		private bool _writeOnChange;
	}
}
