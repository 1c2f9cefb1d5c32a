/// <summary>
/// create returns a new PlayGames instance on every call.
/// </summary>
class GameServiceFactory
{
	public static IGameService create()
	{
		IGameService gameService = null;
		
		gameService = new PlayGames();
		
		return gameService;
	}
}
