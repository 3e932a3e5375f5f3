/*
 * Plain exception carrying an optional message, without a serialization constructor.
 */
using System;

namespace ProgramRelayFBD.DomainLayer
{
	public class ObsoleteMacroException : Exception
	{
		public ObsoleteMacroException()
		{
		}

		public ObsoleteMacroException(string text) : base(text)
		{
		}
	}
}
