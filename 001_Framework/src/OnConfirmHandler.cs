/// <summary>
/// Runs after the confirm dialog hides on its confirm button.
/// </summary>
public delegate void OnConfirmHandler();
