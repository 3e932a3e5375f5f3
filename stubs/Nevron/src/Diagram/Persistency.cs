// Stands in for Nevron's persistency: a persistency manager that saves the sections of a
// persistent document to a file and loads them back, in binary form.
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Nevron.Filters;
using Nevron.Serialization;

namespace Nevron.Serialization
{
	public enum PersistencyFormat
	{
		Binary
	}

	/// <summary>
	/// Decides which section objects are saved.
	/// </summary>
	public interface INSerializationFilter : INFilter
	{
	}

	/// <summary>
	/// Reads and writes objects in binary form.
	/// </summary>
	public class NSerializer
	{
		public object LoadFromStream(Type type, Stream stream)
		{
			stream.Position = 0;
			var obj = new BinaryFormatter().Deserialize(stream);
			if (!type.IsInstanceOfType(obj))
			{
				throw new SerializationException(type.FullName);
			}
			return obj;
		}

		internal void SaveToStream(object obj, Stream stream) => new BinaryFormatter().Serialize(stream, obj);
	}
}

namespace Nevron.Diagram.Extensions
{
	public class PersistencyManager
	{
		public NPersistentDocument PersistentDocument { get; set; } = new NPersistentDocument();
		public NSerializer Serializer { get; } = new NSerializer();

		/// <summary>
		/// Loads the persistent document from the file; a file that cannot be read throws.
		/// </summary>
		public void LoadFromFileWithException(string fileName, PersistencyFormat format, INSerializationFilter filter = null,
			ISurrogateSelector surrogateSelector = null)
		{
			using (var stream = File.OpenRead(fileName))
			{
				var document = (NPersistentDocument)new BinaryFormatter { SurrogateSelector = surrogateSelector }.Deserialize(stream);
				PersistentDocument = new NPersistentDocument();
				PersistentDocument.Sections.AddRange(document.Sections.Where(section => filter == null || filter.Filter(section.Object)));
			}
		}

		/// <summary>
		/// Saves the sections that pass the filter to the file; false when the file cannot be
		/// written.
		/// </summary>
		public bool SaveToFile(string fileName, PersistencyFormat format, INSerializationFilter filter)
		{
			var document = new NPersistentDocument();
			document.Sections.AddRange(PersistentDocument.Sections.Where(section => filter == null || filter.Filter(section.Object)));
			try
			{
				using (var stream = File.Create(fileName))
				{
					Serializer.SaveToStream(document, stream);
				}
				return true;
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is SerializationException)
			{
				return false;
			}
		}
	}
}
