/*
 * Packs a diagram selection into a DrawingDataObjectVer2. Create gathers the selected nodes plus
 * their internal connectors, the macro template streams and the distinct variable descriptors. For
 * each descriptor it adds a mapping snapshot when the repository has one.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using Nevron.Diagram;
	using Nevron.Diagram.WinForm;
	using Nevron.Dom;
	using Nevron.Filters;
	using Jalmenex.ProgrammableRelay;
	using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
	using ProgramRelayFBD.DomainLayer.ContainersVer2;
	using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
	using ProgramRelayFBD.Macroes;

	public sealed class DrawingDataObjectFactory : BaseDrawingDataObjectFactory
	{
		private readonly IMappingParameterRepository _mappingParameterRepository;

		internal DrawingDataObjectFactory(IMappingParameterRepository mappingParameterRepository)
		{
			_mappingParameterRepository = mappingParameterRepository;
		}

		public override DrawingDataObject Create(NSelection selection, NDrawingDocument document, IMacroTemplateRepository macroTemplateRepo)
		{
			// Routable connectors are filtered out of the selection first; the internal connectors
			// returned for the remaining nodes are then appended. For example, three shapes and
			// two connectors give a list of the three shapes, followed by whatever
			// GetInternalConnectors returns for them.
			NNodeList nodesToSerialization = new NNodeList(selection.Nodes.Filter(new NNotFilter(new NInstanceOfTypeFilter(typeof(NRoutableConnector)))));
			nodesToSerialization.AddRange(nodesToSerialization.GetInternalConnectors());

			// ToList runs the template lookup once, here, instead of each time the sequence is
			// enumerated.
			IEnumerable<TemplateStream> macroStreams = GetMacroTemplates(selection, macroTemplateRepo).ToList();

			// Distinct keeps a descriptor that several nodes report from being serialized twice.
			List<IVariableDescriptor> sceneDescriptors = nodesToSerialization.OfType<IVariableDescriptorContainer>().SelectMany(item => item.GetVariableDescriptors()).Distinct().ToList();

			IEnumerable<Stream> streams = macroStreams;
			// The snapshot sequence is deferred, so the repository is queried only when it is
			// enumerated. Descriptors with no stored mapping yield null and are dropped by Where.
			return new DrawingDataObjectVer2(document, nodesToSerialization, sceneDescriptors, streams,
				sceneDescriptors.Select(item => _mappingParameterRepository.LoadByVariableUniqueId(item.UniqueId)?.CreateSnapshot(item.UniqueId)).Where(item => item != null));
		}
	}
}
