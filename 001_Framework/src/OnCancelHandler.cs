/// <summary>
/// Runs after the confirm dialog hides on its cancel button.
/// </summary>
public delegate void OnCancelHandler();
