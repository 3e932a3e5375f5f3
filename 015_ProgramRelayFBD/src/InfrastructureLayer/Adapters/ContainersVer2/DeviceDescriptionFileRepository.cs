/*
 * Finds zip archives for the current UI language under a folder, reads a device description from
 * each archive's ".tag" entry and returns each description with its archive path. Parsing runs on
 * the calling thread and feeds an unbounded channel, while a background task drains it through
 * ReadInOutData, which can add input/output descriptions read from the same archive. Results are
 * buffered and yielded only after the writer completes and the task finishes.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Jalmenex.ProgrammableRelay.ContainersVer2.InputOutputDescriptions;
using Jalmenex.ProgrammableRelay.Exceptions;
using ProgramRelayFBD.Properties;
using System.Runtime.CompilerServices;
using System.Threading.Channels;
using System.Xml.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;

public sealed class DeviceDescriptionFileRepository
{
	public IEnumerable<(DeviceDescription description, string path)> LoadFromPath(string path)
	{
		List<(DeviceDescription description, string path)> targets = new ();

		string[] files;
		try
		{
			string culture = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
			// With a UI language of "en", this matches "*.en.zip" in the folder and all
			// subfolders.
			files = Directory.GetFiles(path, $"*.{culture}.zip", SearchOption.AllDirectories);
		}
		catch (DirectoryNotFoundException)
		{
			// A missing folder yields an empty sequence.
			yield break;
		}

		Channel<(DeviceDescription description, string path)> channel = Channel.CreateUnbounded<(DeviceDescription description, string path)>();
		var task = Task.Run(async () =>
		{
			await foreach (var item in ReadInOutData(channel))
				targets.Add(item);
		});

		try
		{
			XmlSerializer serializer = DeviceDescriptionSerializer.CreateInstance();
			foreach (string file in files)
			{
				// Archives without a ".tag" entry are skipped.
				byte[]? descriptionFile = Zipper.ExtractEntry(".tag", file);
				if (descriptionFile is null)
					continue;

				using var stream = new MemoryStream(descriptionFile);
				if (!channel.Writer.TryWrite((DeviceDescription.LoadDescription(stream, serializer) ?? throw new InvalidOperationException(), file)))
					throw new InvalidOperationException();
			}
		}
		finally
		{
			// Completing the writer ends ReadAllAsync; without it task.Wait would block forever.
			channel.Writer.TryComplete();
		}

		// Exceptions thrown by the reader surface here, wrapped in an AggregateException.
		task.Wait();

		foreach (var target in targets)
			yield return target;
	}

	private static async IAsyncEnumerable<(DeviceDescription description, string path)>
		ReadInOutData(Channel<(DeviceDescription description, string path)> channel)
	{
		await foreach (var (description, path) in channel.Reader.ReadAllAsync())
		{
			if (description.DeviceFamily is not ContainersVer2System deviceFamily)
				throw new InvalidOperationException();

			if (string.IsNullOrEmpty(deviceFamily.InputOutputDescriptionFileName))
			{
				yield return (description, path);
				continue;
			}

			// A description with its own inputs or outputs cannot also name an external
			// input/output file.
			if (description.InputDescriptions.Count > 0 || description.OutputDescriptions.Count > 0)
				throw new DeviceDescriptionException(string.Format(Resources.InOutDescriptionCanNotBeDefined, path));

			byte[]? inOutDescriptionFile = Zipper.ExtractEntry(deviceFamily.InputOutputDescriptionFileName, path)
				?? throw new DeviceDescriptionException();

			using var stream = new MemoryStream(inOutDescriptionFile);
			var inOutDescriptions = ContainerInputOutputDescriptions.LoadDescriptions(stream);

			description.InputDescriptions.AddRange(inOutDescriptions.InputDescriptions);
			description.OutputDescriptions.AddRange(inOutDescriptions.OutputDescriptions);

			yield return (description, path);
		}
	}
}
