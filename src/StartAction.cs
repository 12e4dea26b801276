/// <summary>
/// A callback without arguments; PBSceneManager invokes Root's StartCallback when a movie starts.
/// </summary>
public delegate void StartAction();
