/*
 * Device parameter name strings. As const fields, their values are compiled into the code that
 * uses them, so changing one needs those callers rebuilt.
 */
namespace ProgramRelayFBD
{
    public static class ParameterNames
    {
        public const string DSel = "d.sel";
        public const string IN_T = "in-t";
        public const string IN_M = "in.m";
        public const string F_TAU = "f.tau";
        public const string PLC_L = "plc.l";
        public const string A_RES = "a.res";
        public const string POU = "pou";
        public const string A_INN = "A.inn";
        public const string ADC_A = "AdC.A";
        public const string ADC_B = "AdC.B";
        public const string ADC_C = "AdC.C";
        public const string ADC_D = "AdC.d";
        public const string ADC_E = "AdC.E";
        public const string DAC_A = "dAc.A";
        public const string DAC_B = "dAc.B";
        public const string CDM_A = "CDM.A";
        public const string CDM_B = "CDM.B";
        public const string CDM_C = "CDM.C";
        public const string AIN_L = "Ain.L";
        public const string AIN_H = "Ain.H";
        public const string DEB = "dEb";
        public const string A_OUT = "A.out";
    }
}
