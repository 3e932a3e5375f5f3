/*
 * Provides a single shared IListMacroes that holds no macros. The private constructor leaves
 * Instance as the only way to get it.
 */
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Macroes;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.Helper
{
	public class EmptyListMacroes : IListMacroes
	{
		private static readonly EmptyListMacroes _instance = new EmptyListMacroes();
		private static readonly Dictionary<Guid, TemplateStream> _emptyDictionary = new Dictionary<Guid, TemplateStream>();

		private EmptyListMacroes()
		{
		}

		public static EmptyListMacroes Instance
		{
			get
			{
				return _instance;
			}
		}

		#region IListMacroes Members

		/// <summary>
		/// Returns the same static empty dictionary on every call.
		/// </summary>
		public Dictionary<Guid, TemplateStream> ListMacroes
		{
			get
			{
				return _emptyDictionary;
			}
		}

		#endregion
	}
}
