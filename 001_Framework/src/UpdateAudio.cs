/// <summary>
/// Raised when the chosen music changes, so the audio items refresh.
/// </summary>
public delegate void UpdateAudio();
