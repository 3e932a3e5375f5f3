/*
 * Singleton macro document with empty Guids, an empty name and no active layer nodes. When
 * GetObjectData is used for serialization, it records only the helper type, and the helper's
 * GetRealObject returns the static instance, so deserialization yields that same object rather
 * than a second copy, and reference comparisons against Instance still hold.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Nevron.Diagram;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer
{
	[Serializable]
	public class RecursiveMacro : IMacroDocument
	{
		private readonly Guid _idLastUpdating;

		private readonly Guid _uniqueId;

		public Guid UniqueId
		{
			get
			{
				return _uniqueId;
			}
		}

		public string DocumentName
		{
			get
			{
				return string.Empty;
			}
		}

		public Guid IdLastUpdating
		{
			get
			{
				return _idLastUpdating;
			}
		}

		public IEnumerable<NDiagramElement> GetActiveLayerNodes()
		{
			// yield break makes this an empty sequence, never null.
			yield break;
		}

		public static IMacroDocument Instance
		{
			get
			{
				return _instance;
			}
		}

		private RecursiveMacro()
		{
			_uniqueId = Guid.Empty;
			_idLastUpdating = Guid.Empty;
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.SetType(typeof(SingletonSerializationHelper));
		}

		/// <summary>
		/// The private constructor is called only here, so this is the only instance the class
		/// creates.
		/// </summary>
		private static readonly IMacroDocument _instance = new RecursiveMacro();

		[Serializable]
		[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		internal sealed class SingletonSerializationHelper : IObjectReference
		{
			public object GetRealObject(StreamingContext context)
			{
				return _instance;
			}
		}
	}
}
