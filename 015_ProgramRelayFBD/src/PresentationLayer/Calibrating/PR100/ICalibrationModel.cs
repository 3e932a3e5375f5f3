namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100;
public interface ICalibrationModel
{
    /// <summary>
    /// Gets the calibration points.
    /// </summary>
    /// <value>The calibration points.</value>
    IEnumerable<CalibrationPoint> CalibrationPoints { get; }
    /// <summary>
    /// Gets or sets the selected channels.
    /// </summary>
    /// <value>The selected channels.</value>
    IEnumerable<int> SelectedChannels { set; get; }
    /// <summary>
    /// Gets the total channels count.
    /// </summary>
    /// <value>The total channels count.</value>
    int TotalChannelsCount { get; }
    /// <summary>
    /// Gets or sets the filter time.
    /// </summary>
    /// <value>The filter time.</value>
    float FilterTime { get; set; }
    /// <summary>
    /// Gets the filter max value.
    /// </summary>
    /// <value>The filter max value.</value>
    float FilterMaxValue { get; }
    /// <summary>
    /// Gets the filter min value.
    /// </summary>
    /// <value>The filter min value.</value>
    float FilterMinValue { get; }
}
