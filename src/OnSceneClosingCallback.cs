/// <summary>
/// Parameterless void callback; several handlers can be combined into one delegate with +=.
/// </summary>
public delegate void OnSceneClosingCallback();
