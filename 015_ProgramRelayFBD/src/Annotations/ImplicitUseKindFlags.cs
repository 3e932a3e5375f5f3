using System;

namespace ProgramRelayFBD.Annotations
{
	[Flags]
	public enum ImplicitUseKindFlags
	{
		/// <summary>
		/// Default is 1 | 2 | 4 = 7, which leaves out InstantiatedNoFixedConstructorSignature (8).
		/// Declaring it before its parts is legal in C#.
		/// </summary>
		Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
		/// <summary>Only entity marked with attribute considered used</summary>
		Access = 1,
		/// <summary>Indicates implicit assignment or call</summary>
		Assign = 2,
		/// <summary>
		/// Indicates implicit instantiation of a type with fixed constructor signature.
		/// That means any unused constructor parameters won't be reported as such.
		/// </summary>
		InstantiatedWithFixedConstructorSignature = 4,
		/// <summary>Indicates implicit instantiation of a type</summary>
		InstantiatedNoFixedConstructorSignature = 8,
	}
}
