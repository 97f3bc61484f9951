/// <summary>
/// A process queued for MainLoop to run once the engine is idle.
/// </summary>
public enum Process
{
	None,
	LoadingGame
}
