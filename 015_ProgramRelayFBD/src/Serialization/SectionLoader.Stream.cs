using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Nevron.Diagram.Extensions;

namespace ProgramRelayFBD.Serialization
{
	public partial class SectionLoader
	{
		/// <summary>
		/// The sections of the persistent document that the stream holds from its start.
		/// </summary>
		public static IEnumerable<NPersistentSection> GetSections(Stream stream)
		{
			if (stream.CanSeek)
				stream.Position = 0;
			var document = new BinaryFormatter().Deserialize(stream) as NPersistentDocument
				?? throw new SerializationException();
			return document.Sections;
		}

		/// <summary>
		/// Writes the sections into the stream as one persistent document, the form GetSections
		/// reads.
		/// </summary>
		public static void SaveSections(Stream stream, IEnumerable<NPersistentSection> sections)
		{
			var document = new NPersistentDocument();
			document.Sections.AddRange(sections);
			new BinaryFormatter().Serialize(stream, document);
		}
	}
}
