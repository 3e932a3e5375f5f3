using Nevron.Dom;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
    /// <summary>
    /// Узел схемы, который разбирает анализ, и выходной порт, через который к нему пришли.
    /// </summary>
    public readonly record struct AnalysisNode(INNode Node, PortConnection OutputPort);
}
