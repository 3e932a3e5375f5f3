/*
 * Solves for the three CDM coefficients A, B and C from three reference resistances entered in kΩ
 * and the voltages the device measured for them. Each resistance is turned into a conductance G.
 * The formulas are the closed-form solution that makes every point satisfy V + C = A·G·(B − V). B
 * needs A, and C needs both, so they must be computed in that order.
 */
namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Calibrating.ConductWithDat.Models
{
    internal static class CdmCoefficientCalculator
    {
        public static double CalculateCdmA(
            double userLowKOhmInput,
            double userMidKOhmInput,
            double userHighKOhmInput,
            double lowVoltage,
            double midVoltage,
            double highVoltage)
        {
            var lowSiemens = KOhmToSiemens(userLowKOhmInput);
            var midSiemens = KOhmToSiemens(userMidKOhmInput);
            var highSiemens = KOhmToSiemens(userHighKOhmInput);

            // Degenerate points, such as all three voltages being equal, make the denominator
            // zero, which in double arithmetic yields NaN or Infinity instead of an exception.
            return (lowSiemens * (midVoltage - highVoltage)
                + midSiemens * (highVoltage - lowVoltage)
                + highSiemens * (lowVoltage - midVoltage))
                / (lowSiemens * midSiemens * (lowVoltage - midVoltage)
                + lowSiemens * highSiemens * (highVoltage - lowVoltage)
                + midSiemens * highSiemens * (midVoltage - highVoltage));
        }

        public static double CalculateCdmB(
            double userMidKOhmInput,
            double userHighKOhmInput,
            double midVoltage,
            double highVoltage,
            double cdmA)
        {
            var midSiemens = KOhmToSiemens(userMidKOhmInput);
            var highSiemens = KOhmToSiemens(userHighKOhmInput);

            return (midVoltage - highVoltage + (midSiemens * cdmA * midVoltage) - (highSiemens * cdmA * highVoltage))
                / (midSiemens * cdmA - highSiemens * cdmA);
        }

        public static double CalculateCdmC(
            double userHighKOhmInput,
            double highVoltage,
            double cdmA,
            double cdmB)
        {
            var highSiemens = KOhmToSiemens(userHighKOhmInput);

            return (highSiemens * cdmA * cdmB) - (highSiemens * cdmA * highVoltage) - highVoltage;
        }

        private static double KOhmToSiemens(double KOhm)
        {
            // Converts kΩ to siemens: for example, 2 kΩ gives 1 / 2000 = 0.0005 S. A zero input
            // gives Infinity.
            return 1 / (KOhm * 1000);
        }
    }
}
