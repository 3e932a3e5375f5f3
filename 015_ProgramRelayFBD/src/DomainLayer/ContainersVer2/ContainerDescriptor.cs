using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Services;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Описание контейнера устройства: секции контейнера, свойств, дескрипторов, каталога узлов и
/// строк, прочитанные из файла описания
/// </summary>
public sealed class ContainerDescriptor
{
	private const string ContainerTag = "CONTAINER";
	private const string ContainerIdProperty = "ID";
	private const string PropertiesTag = "PROPERTIES";
	private const string DescriptorsTag = "DESCRIPTORS";
	private const string NodeCatalogTag = "NODE_KAT";
	private const string StringsTag = "STRINGS";

	private readonly List<DescriptionItem> _sections;

	public ContainerDescriptor(IEnumerable<DescriptionItem> sections)
	{
		_sections = sections.ToList();
	}

	/// <summary>
	/// Контейнер логики, в который компилятор пишет программу пользователя
	/// </summary>
	public static ContainerDescriptor CreateLogicContainer(IEnumerable<DescriptionItem> sections) =>
		new ContainerDescriptor(sections) { IsLogic = true };

	public bool IsLogic { get; private set; }

	/// <summary>
	/// Версия описания в проекте; каждое сохранение изменений увеличивает ее
	/// </summary>
	public uint Version { get; set; }

	public string Name => _sections.GetContainerName();

	public int Id => _sections.GetNodes(ContainerTag).SingleOrDefault()?.GetPropertyValue(ContainerIdProperty)?.ParseWithHexRecognitionAsInt() ?? 0;

	public IEnumerable<DescriptionItem> GetAllSections() => _sections;

	public IEnumerable<DescriptionItem> GetPropertiesSections() => _sections.GetNodes(PropertiesTag);

	public IEnumerable<DescriptionItem> GetDescriptorsSections() => _sections.GetNodes(DescriptorsTag);

	public IEnumerable<DescriptionItem> GetNodeCatalogs() => _sections.GetNodes(NodeCatalogTag);

	public IEnumerable<DescriptionItem> GetStringsSection() => _sections.GetNodes(StringsTag);

	/// <summary>
	/// Строки на языке программы
	/// </summary>
	public List<string> GetStringsByCurrentCulture() => GetStringsSection().GetStrings(null).ToList();

	public IList<string> GetLocalizedString() => GetStringsByCurrentCulture();

	public void AddSection(DescriptionItem section) => _sections.Add(section);

	/// <summary>
	/// Writes each value into the DESCRIPTOR of its parameter.
	/// </summary>
	public void UpdateDescriptorNodeValues(IEnumerable<Jalmenex.DeviceContainersVer2.ValueObjects.DescriptionNodeValue> values) =>
		_sections.UpdateDescriptorNodeValues(values);

	public List<DescriptionItem> Clone(IDescriptionItemSerializer serializer) => _sections.Clone(serializer);
}
