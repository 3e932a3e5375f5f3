/*
 * Calculates, in one call, a map from string keys to float values.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100;
internal interface ICoefficientCalculation
{
    Dictionary<string,float> Calculate();
}
