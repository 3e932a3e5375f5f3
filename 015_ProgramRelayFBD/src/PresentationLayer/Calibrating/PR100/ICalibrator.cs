namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100;
internal interface ICalibrator
{
	/// <summary>
	/// Delegate to cancel calibration
	/// </summary>
	/// <value>The cancel calibration.</value>
	Action CancelCalibration { get; }
    /// <summary>
    /// Gets the error restore.
    /// </summary>
    /// <value>The error restore.</value>
    Action ErrorRestore { get; }
    /// <summary>
    /// Steps to perfom
    /// </summary>
    /// <value>The steps.</value>
    IEnumerable<(Action,string,int)> Steps { get; }
}
