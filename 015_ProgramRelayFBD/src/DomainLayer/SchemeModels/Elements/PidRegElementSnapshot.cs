/*
 * Wraps a PidElementSnapshot by composition and adds the PorogSpValue, TsmValue, TimpValue,
 * YluftValue, Pv0 and Xn floats plus a Pid.OutputType. Every property is get-only and set once in
 * the constructor without validation, so a null PidElementSnapshot is accepted and stored.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class PidRegElementSnapshot
    {
        public PidElementSnapshot PidElementSnapshot { get; }

        public float PorogSpValue { get; }

        public float TsmValue { get; }

        public float TimpValue { get; }

        public float YluftValue { get; }

        public float Pv0 { get; }

        public float Xn { get; }

        public Pid.OutputType OutputType { get; }


        public PidRegElementSnapshot(PidElementSnapshot pidElementSnapshot, float porogSpValue, float tsmValue, float timpValue, float yluftValue, float pv0, float xn, Pid.OutputType outputType)
        {
            PidElementSnapshot = pidElementSnapshot;
            PorogSpValue = porogSpValue;
            TsmValue = tsmValue;
            TimpValue = timpValue;
            YluftValue = yluftValue;
            OutputType = outputType;
            Pv0 = pv0;
            Xn = xn;
        }
    }
}
