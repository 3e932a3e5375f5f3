/*
 * Builds parameter and descriptor names for container parameters from a direction prefix, an
 * optional container instance suffix and the parameter id. Input names start with IN_ and output
 * names with OUT_, and descriptor names put DES_ before those prefixes. Each method throws
 * ArgumentNullException for a null or empty container name before building anything.
 */
using System.Text;
using Jalmenex.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public class GenerateLogicParameterNameService
{
    /// <summary>
    /// Prefixes shared by plain and descriptor names, so both kinds stay aligned.
    /// </summary>
    private const string DescriptorNodeValueOutputSecondPart = "OUT_";
    private const string DescriptorNodeValueInputSecondPart = "IN_";

    public string GetInputParameterName(ParameterLocation location)
    {
        if (string.IsNullOrEmpty(location.ContainerName))
        {
            throw new ArgumentNullException(nameof(location.ContainerName));
        }

        var nameBuilder = new StringBuilder(DescriptorNodeValueInputSecondPart);
        AppendContainerInstance(nameBuilder, location);
        nameBuilder.Append(location.ParameterId);

        return nameBuilder.ToString();
    }

    public string GetOutputParameterName(ParameterLocation location)
    {
        if (string.IsNullOrEmpty(location.ContainerName))
        {
            throw new ArgumentNullException(nameof(location.ContainerName));
        }

        var nameBuilder = new StringBuilder(DescriptorNodeValueOutputSecondPart);
        AppendContainerInstance(nameBuilder, location);
        nameBuilder.Append(location.ParameterId);

        return nameBuilder.ToString();
    }

    public string GetInputParameterDescriptiorName(ParameterLocation location)
    {
        if (string.IsNullOrEmpty(location.ContainerName))
        {
            throw new ArgumentNullException(nameof(location.ContainerName));
        }

        var nameBuilder = new StringBuilder("DES_");
        nameBuilder.Append(DescriptorNodeValueInputSecondPart);
        AppendContainerInstance(nameBuilder, location);
        nameBuilder.Append(location.ParameterId);

        return nameBuilder.ToString();
    }

    public string GetOutputParameterDescriptiorName(ParameterLocation location)
    {
        if (string.IsNullOrEmpty(location.ContainerName))
        {
            throw new ArgumentNullException(nameof(location.ContainerName));
        }

        var nameBuilder = new StringBuilder("DES_");
        nameBuilder.Append(DescriptorNodeValueOutputSecondPart);
        AppendContainerInstance(nameBuilder, location);
        nameBuilder.Append(location.ParameterId);

        return nameBuilder.ToString();
    }

    /// <summary>
    /// Example: for container name "Pump$2" and ParameterId 7, the input name is "IN_2_7" and the
    /// descriptor name is "DES_IN_2_7"; for "Pump" with no '$', nothing is appended and the input
    /// name is "IN_7". With several '$' signs, only the text after the last one is used, so "A$B$C"
    /// gives "C_".
    /// </summary>
    private static void AppendContainerInstance(StringBuilder nameBuilder, ParameterLocation location)
    {
        if (!location.ContainerName.Contains('$'))
        {
            return;
        }

        var instance = location.ContainerName
            .Split('$').Last();
        nameBuilder.Append(instance);
        nameBuilder.Append("_");
    }
}
