/*
 * Names two storage locations: system RAM and visualization RAM.
 */
using JetBrains.Annotations;

namespace VisualizationContext.Messages
{
    [PublicAPI]
    public enum StorageType
    {
        SystemRam,
        VisualizationRam,
    }
}
