/*
 * Bundles an ElementBlockSnapshot with the Kp, Ki and Kd values, PowerValue with PowerMin and
 * PowerMax, and a PidMode into a get-only record. The constructor stores every argument unchanged,
 * with no null check and no check that PowerMin stays below PowerMax.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class PidElementSnapshot
    {
        public ElementBlockSnapshot ElementBlockSnapshot { get; }

        public float KpValue { get; }

        public float KiValue { get; }

        public float KdValue { get; }

        public float PowerValue { get; }

        public float PowerMin { get; }

        public float PowerMax { get; }

        public PidMode Mode { get; }


        public PidElementSnapshot(ElementBlockSnapshot elementBlockSnapshot, float kpValue, float kiValue, float kdValue, float powerValue, float powerMin, float powerMax, PidMode mode)
        {
            ElementBlockSnapshot = elementBlockSnapshot;
            KpValue = kpValue;
            KiValue = kiValue;
            KdValue = kdValue;
            PowerValue = powerValue;
            PowerMin = powerMin;
            PowerMax = powerMax;
            Mode = mode;
        }
    }
}
