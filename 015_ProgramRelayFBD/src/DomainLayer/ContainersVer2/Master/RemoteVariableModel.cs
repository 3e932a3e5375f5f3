/*
 * Entity for one variable on a remote Modbus slave device: its data type, register, register
 * count, bit, period, name and either a read or a write function, never both. Changes to Name and
 * Type raise domain events through DomainEvents, and the TypeChanged event is not used. The
 * snapshot constructor leaves the owning device unset and announces the owner id with a field
 * handle, so the reference can be filled in later. Clone builds a new instance with the same
 * UniqueId.
 */
using System;
using System.Collections.Generic;
#pragma warning disable 1591

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
	using System.Reflection;
	using DomainTemplates;
	using Jalmenex.ExternalInterfaces.Interfaces;
	using Jalmenex.General;
	using Jalmenex.InterfaceRs485.Models;
	using Jalmenex.ProgrammableRelay;
	using Jalmenex.ProgrammableRelay.Events;

	[Serializable]
	public sealed class RemoteVariableModel: Entity<Guid>, IRs485VariableInfo, IDeepCloneable<RemoteVariableModel>
	{
		#region Contructor

		/// <summary>
		/// The owning device is set once: by the first constructor, by the one-shot DeviceModelInfo
		/// setter, or through the field handle sent with the discovery event.
		/// </summary>
		private IModbusDevice _deviceModelInfo;
		private Rs485ReadFunction _readFunction;
		private Rs485WriteFunction _writeFunction;
		private VariableType _type;
		private string _name;

		public Guid UniqueId { get; }

		public Guid VariableAsCommand { get; set; }

		public bool ByChanging { get; set; }

		public int RegisterCount { get; set; }

		/// <summary>
		/// A negative Period means disabled (see IsPeriodEnabled): -1 is disabled and 0 is enabled.
		/// </summary>
		public int Period { get; set; }

		public RemoteVariableModel(Guid uniqueId, IModbusDevice deviceModelInfo, VariableType type, Rs485ReadFunction readFunction, Rs485WriteFunction writeFunction, int registerCount = 1)
		{
			// Register count must be 1 or 2, and Bool allows only 1.
			if (registerCount < 1 || registerCount > 2)
			{
				throw new ArgumentOutOfRangeException(nameof(registerCount));
			}

			if (type == VariableType.Bool && registerCount > 1)
			{
				throw new ArgumentOutOfRangeException(nameof(registerCount));
			}
			
			// A read function and a write function cannot both be non-default.
			if (readFunction != default && writeFunction != default)
			{
				throw new InvalidOperationException();
			}

			if (Equals(Guid.Empty, uniqueId))
			{
				throw new ArgumentNullException(nameof(uniqueId));
			}

			this.UniqueId = uniqueId;

			RegisterCount = registerCount;
			_deviceModelInfo = deviceModelInfo;
			_type = type;
			_readFunction = readFunction;
			_writeFunction = writeFunction;
		}

		/// <summary>
		/// The snapshot constructor skips the range checks of the first constructor; it trusts the
		/// stored values.
		/// </summary>
		public RemoteVariableModel(RemoteVariableSnapshot snapshot)
		{
			UniqueId = snapshot.UniqueId;

            // The event is raised only for a non-empty owner id. It carries the RuntimeFieldHandle
            // of _deviceModelInfo so a handler can set the field, or a default handle if the field
            // lookup fails.
            if (snapshot.OwnerDeviceUId != default)
            {
                DomainEvents.Raise(new ReferenceToRs485DeviceDiscoveredEvent(snapshot.OwnerDeviceUId, this, GetType().GetField("_deviceModelInfo", BindingFlags.Instance | BindingFlags.NonPublic)?.FieldHandle ?? default));
            }
            _readFunction = snapshot.ReadFunction;
			_writeFunction = snapshot.WriteFunction;
			_type = snapshot.DataType;
			// The field is assigned directly so that restoring a snapshot raises no name-changed
			// event.
			_name = snapshot.Name;
			VariableAsCommand = snapshot.VariableAsCommandUId;
			ByChanging = snapshot.ByChanging;
			Register = snapshot.Register;
			RegisterCount = snapshot.RegisterCount;
			Period = snapshot.Period;
			VariableId = snapshot.VariableId;
			Bit = snapshot.Bit;
			Comment = snapshot.Comment;
		}

		#endregion

		#region Interface

		public RemoteVariableSnapshot CreateSnapshot()
		{
			// Needs the owning device to be set, since it reads _deviceModelInfo.UniqueId.
			return new RemoteVariableSnapshot(UniqueId, _deviceModelInfo.UniqueId, _readFunction, _writeFunction, _type, _name, VariableAsCommand, ByChanging, Register, RegisterCount, Bit, Period, VariableId, Comment);
		}

		#endregion

		#region Private

		internal bool IsPeriodEnabled()
        {
			return Period >= 0;
        }

		#endregion

		public IEnumerable<IVariableDescriptor> GetVariableDescriptors()
		{
			yield break;
		}

		public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor)
		{
		}

        public event EventHandler<VariableTypeChangedEventArgs> TypeChanged
        {
            add { }
            remove { }
        }

		public Guid VariableId { get; set; }

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				// Names are compared with current-culture rules, and an equal name raises no
				// event.
				if (string.Equals(_name, value, StringComparison.CurrentCulture))
				{
					return;
				}

				_name = value;

				DomainEvents.Raise(new RemoteVariableNameChangedEvent(VariableId, UniqueId));
			}
		}

		public Rs485ReadFunction ReadFunction
		{
			get
			{
				return _readFunction;
			}
			set
			{
				// A defined read function clears the write function. Assigning NotDefined leaves
				// the write function as it is.
				if (value != Rs485ReadFunction.NotDefined)
				{
					_writeFunction = Rs485WriteFunction.NotDefined;
				}
				_readFunction = value;
			}
		}

		public Rs485WriteFunction WriteFunction
		{
			get
			{
				return _writeFunction;
			}
			set
			{
				// This mirrors ReadFunction: a defined write function clears the read function, so
				// the two stay mutually exclusive.
				if (value != Rs485WriteFunction.NotDefined)
				{
					_readFunction = Rs485ReadFunction.NotDefined;
				}
				_writeFunction = value;
			}
		}

		public VariableType Type
		{
			get
			{
				return _type;
			}
			set
			{
				if (_type == value)
				{
					return;
				}


				var oldValue = _type;
				_type = value;
				// Bool forces 1 register and S64 forces 2, while other types keep the current
				// count; for example, S64 with 2 registers changed to Bool ends with 1.
				RegisterCount = _type switch
				{
					VariableType.Bool => 1,
					VariableType.S64 => 2,
					_ => RegisterCount
				};

				DomainEvents.Raise(new RemoteVariableTypeChangedEvent(VariableId, UniqueId, oldValue, _type));
			}
		}

		public uint Register { get; set; }

		public uint Bit { get; set; }

		public string Comment { get; set; }

		public IModbusDevice DeviceModelInfo
		{
			get
			{
				return _deviceModelInfo;
			}
			set
			{
				// The device can be assigned only while the field is null; a second assignment
				// throws, and null throws ArgumentNullException.
				if (_deviceModelInfo != null)
				{
					throw new InvalidOperationException();
				}
				_deviceModelInfo = value ?? throw new ArgumentNullException(nameof(value));
			}
		}

		public int GetRegisterCount()
		{
			return RegisterCount;
		}

		public VariableType GetRealVariableType()
		{
			return _type;
		}

		public IModbusDeviceVariable Clone()
		{
			// The copy has the same UniqueId, so it is the same entity by identity. It is
			// re-validated by the constructor, and setting Name in the initializer raises a
			// name-changed event when the name is non-null.
			return new RemoteVariableModel(UniqueId, _deviceModelInfo, _type, ReadFunction, WriteFunction, RegisterCount)
			{
				Comment = Comment,
				Register = Register,
				Name = Name,
				Bit = Bit,
				VariableId = VariableId,
				ByChanging = ByChanging,
				Period = Period,
				VariableAsCommand = VariableAsCommand
			};
		}

		#region Equals

		protected override Guid GetUniqueAttribute()
		{
			return UniqueId;
		}

		public RemoteVariableModel DeepClone()
		{
			return (RemoteVariableModel)this.Clone();
		}

		#endregion
	}
}
