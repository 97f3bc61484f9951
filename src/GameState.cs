/// <summary>
/// Steps of starting a Game Center match.
/// </summary>
public enum GameState
{
	None,
	Handshake,
	WaitingForPlayersToLogin,
	CreatingGame,
	LoadingGame,
	Error
}
