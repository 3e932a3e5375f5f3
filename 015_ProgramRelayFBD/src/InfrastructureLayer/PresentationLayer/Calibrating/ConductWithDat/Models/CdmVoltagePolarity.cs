/*
 * Voltage sign used in calibration, either positive or negative.
 */
namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Calibrating.ConductWithDat.Models;
internal enum CdmVoltagePolarity
{
    Positive,
    Negative
}
