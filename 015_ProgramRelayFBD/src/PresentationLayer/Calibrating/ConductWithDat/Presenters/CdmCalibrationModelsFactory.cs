/*
 * Builds the single calibration model for the CDM conductivity input: six reference resistance
 * points in kilohms, each with a default, a unit label, an allowed range and a tooltip. The first
 * three points belong to the lower resistance range and the last three to the higher one.
 * CdmCalibrationStepsFactory relies on this order, because it reads user inputs 0–2 as the lower
 * range and 3–5 as the higher range. The iterator is lazy, so the points and their formatted
 * strings are built only when the caller enumerates the result.
 */
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Calibrating.ConductWithDat.Models;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Models;
using System.Collections.Generic;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.ConductWithDat.Presenters
{
    internal static class CdmCalibrationModelsFactory
    {
        /// <summary>
        /// Yields exactly one CdmCalibrationModel, passing both channel counts through unchanged,
        /// so callers that enumerate get a one-element sequence.
        /// </summary>
        internal static IEnumerable<ICalibrationModel> CreateModels(int maxChannels, int totalChannels)
        {
            // Points run from the largest resistance to the smallest: 100, 15 and 6 kΩ in the
            // lower range, then 5, 1.5 and 0.75 kΩ in the higher range. Each tooltip repeats its
            // validator's bounds as literals, so changing a range means editing both numbers, or
            // the tooltip will show limits the validator no longer enforces.
            var points = new List<CalibrationPoint>
            {
                new CalibrationPoint(
                    defaultValue: 100,
                    unit:  string.Format(Properties.Resources.Calibration_MinPointUnitTemplate, Properties.Resources.KOhmUnit),
                    validator: new RangeValidator(75.1f, 1000),
                    tooltip: string.Format(Properties.Resources.Calibration_MinPointTooltipWithRange, 75.1f, 1000f, Properties.Resources.KOhmUnit),
                                                    resistanceDescription: Properties.Resources.Calibration_CdmLowerRange),
                new CalibrationPoint(
                    defaultValue: 15,
                    unit:  string.Format(Properties.Resources.Calibration_MidPointUnitTemplate, Properties.Resources.KOhmUnit),
                    validator: new RangeValidator(12.1f, 75f),
                    tooltip: string.Format(Properties.Resources.Calibration_MidPointTooltipWithRange, 12.1f, 75f, Properties.Resources.KOhmUnit),
                                                    resistanceDescription: Properties.Resources.Calibration_CdmLowerRange),
                new CalibrationPoint(
                    defaultValue: 6,
                    unit:  string.Format(Properties.Resources.Calibration_MaxPointUnitTemplate, Properties.Resources.KOhmUnit),
                    validator: new RangeValidator(5, 12f),
                    tooltip: string.Format(Properties.Resources.Calibration_MaxPointTooltipWithRange, 5f, 12f, Properties.Resources.KOhmUnit),
                                                    resistanceDescription: Properties.Resources.Calibration_CdmLowerRange),
                new CalibrationPoint(
                    defaultValue: 5,
                    unit:  string.Format(Properties.Resources.Calibration_MinPointUnitTemplate, Properties.Resources.KOhmUnit),
                    validator: new RangeValidator(3.3f, 5),
                    tooltip: string.Format(Properties.Resources.Calibration_MinPointTooltipWithRange, 3.3f, 5f, Properties.Resources.KOhmUnit),
                    resistanceDescription: Properties.Resources.Calibration_CdmHigherRange),
                new CalibrationPoint(
                    defaultValue: 1.5f,
                    unit: string.Format(Properties.Resources.Calibration_MidPointUnitTemplate, Properties.Resources.KOhmUnit),
                    validator: new RangeValidator(1.3f, 3.2f),
                    tooltip: string.Format(Properties.Resources.Calibration_MidPointTooltipWithRange, 1.3f, 3.2f, Properties.Resources.KOhmUnit),
                    resistanceDescription: Properties.Resources.Calibration_CdmHigherRange),
                new CalibrationPoint(
                    defaultValue: 0.75f,
                    unit: string.Format(Properties.Resources.Calibration_MaxPointUnitTemplate, Properties.Resources.KOhmUnit),
                    validator: new RangeValidator(0.5f, 1.25f),
                    tooltip: string.Format(Properties.Resources.Calibration_MaxPointTooltipWithRange, 0.5f, 1.25f, Properties.Resources.KOhmUnit),
                    resistanceDescription: Properties.Resources.Calibration_CdmHigherRange)
            };
            // The list order becomes the order of user inputs that the steps factory indexes, so
            // reordering or inserting points shifts which input is treated as which reference
            // value.
            yield return new CdmCalibrationModel(points, maxChannels, totalChannels);
        }
    } 
}
