/// <summary>
/// Three-step progress of a scene; NOT_STARTED is the default value (0).
/// </summary>
public enum SceneState {
	NOT_STARTED,
	STARTED,
	COMPLETED
}
