/*
 * Appends the values of every enum-mapped parameter to the container's STRINGS section for the
 * current language, creating that section when absent, and stores for each parameter the index at
 * which its values start.
 */
using System;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Services;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Сервис, предназначенный для генерации секции STRINGS набора дескрипторов каотейнеров.
/// </summary>
public sealed class GenerateStringsSectionService : IGenerateStringsSectionService
{
    /// <inheritdoc/>
    public void Generate(ContainerDescriptor logicContainerDescriptor, IMappingParameterRepository parameterRepository, IStringIndexRepository stringIndexRepository)
    {
        var parameters = parameterRepository.LoadParametersWithEnumMappingType().ToList();
        if (!parameters.Any())
        {
            // Нет перечислимых типов - не заполняем и не генерируем секцию.
            return;
        }

        // A section matches when its opening attributes contain the current language value; a new
        // section is tagged with that same value.
        var stringSection = logicContainerDescriptor.GetStringsSection()
            .FirstOrDefault(section => section.OpeningAttributes.Contains(CurrentLanguageService.Instance.GetCurrentLanguageValue()));

        if (stringSection == null)
        {
            stringSection = CreateStringsSection();
            logicContainerDescriptor.AddSection(stringSection);
        }

        // Cтроки для текущей культуры.
        var numberCurrentCultureString = logicContainerDescriptor.GetStringsByCurrentCulture().Count;

        // Indexes continue after the strings already present. With 5 existing strings and a first
        // parameter of 3 values, that parameter is stored at 5 and the next one at 8. Each value
        // is appended in quotes, followed by a comma and a newline.
        foreach (var parameter in parameters)
        {
            stringIndexRepository.Store(parameter.VariableInfoUniqueId, numberCurrentCultureString);
            numberCurrentCultureString += parameter.EnumValues.Count;

            foreach (var enumValue in parameter.EnumValues)
            {
                stringSection.Value += "\"" + enumValue + "\"," + Environment.NewLine;
            }
        }
    }

    private static DescriptionItem CreateStringsSection()
    {
        return new DescriptionItem("STRINGS") { OpeningAttributes = CurrentLanguageService.Instance.GetCurrentLanguageValue() };
    }
}
