namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Узел программы контейнера, который описывает переменную.
/// </summary>
public sealed class NodeThatDescribeVariable
{
}
