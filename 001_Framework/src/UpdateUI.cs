/// <summary>
/// Raised when the editor's bag or parts change, so the panels refresh.
/// </summary>
public delegate void UpdateUI();
