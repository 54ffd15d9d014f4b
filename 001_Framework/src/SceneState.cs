/// <summary>
/// The editor's state change: state is a GState value, act runs after the switch when given.
/// </summary>
public delegate void SceneState(int state, System.Action act);
