/*
 * Builds one leaderboard model per network and returns it by network. The constructor stores the
 * log and home-thread helper, then fills a dictionary in which each network's factory wraps a
 * friends source and a score source in a LeaderboardModel. Every factory uses the writable text
 * storage and creates its own serialization aggregator, so the networks share storage but not
 * serializers. All four models are built eagerly, so the shown game service and game circles
 * sources load their saved JSON when this aggregator is constructed.
 */
using System.Collections.Generic;

public class LeaderboardAggregator
{
    public enum Network
    {
        Facebook,
        GameCenter,
        GameService,
        GameCircles
    }

    private IPandaSerializationAggregator serializationAggregator_;
    private ILog log_;
    private IHomeThreadHelper homeThread_;
    private Dictionary<Network, ILeaderboardModel> leaderboards_;

    public LeaderboardAggregator (ILog log, IHomeThreadHelper homeThread)
    {
        log_ = log;
        homeThread_ = homeThread;

        // Must run after homeThread_ is set, because each factory passes homeThread_ into its
        // LeaderboardModel; otherwise every model would get a null helper.
        initialize();
    }

    private void initialize()
    {
        // The factories run in the listed order during construction, and an exception in any of
        // them leaves the aggregator unconstructed.
        leaderboards_ = new Dictionary<Network, ILeaderboardModel>
        {
            {Network.Facebook, createFacebookLeaderboard()},
            {Network.GameCenter, createGameCenterLeaderboard()},
            {Network.GameService, createGameServiceLeaderboard()},
            {Network.GameCircles, createGameCirclesLeaderbord()}
        };
    }

    public ILeaderboardModel getLeaderboard (Network network)
    {
        // Gives null only for a Network value outside the four keys added in initialize, such as
        // an integer cast to Network.
        if (leaderboards_.ContainsKey(network))
            return leaderboards_[network];
        return null;
    }

    private ILeaderboardModel createFacebookLeaderboard()
    {
        var textStorage = TheGame.writableTextStorage;
        var serializationAggregatorFactory = new DefaultPandaSerializationAggregatorFactory();
        var serializationAggregator = serializationAggregatorFactory.create();
        var pandaService = TheGame.pandaService;

        var facebookFriends = new FacebookFriends(log_, textStorage, serializationAggregator);
        // Facebook scores come from the shared PandaScoreSource, tagged with
        // SocialNetwork.Facebook, not from a network-specific score source.
        var scoreSource = new PandaScoreSource (SocialNetwork.Facebook, textStorage, serializationAggregator, pandaService);
        var leaderboardModel = new LeaderboardModel (facebookFriends, scoreSource, homeThread_);
        return leaderboardModel;
    }

    private ILeaderboardModel createGameCenterLeaderboard()
    {
        var textStorage = TheGame.writableTextStorage;
        var serializationAggregatorFactory = new DefaultPandaSerializationAggregatorFactory();
        var serializationAggregator = serializationAggregatorFactory.create();
        var pandaService = TheGame.pandaService;
        
        var gameCenterSource = new GameCenterSource(log_, textStorage, serializationAggregator);
        var scoreSource = new PandaScoreSource(SocialNetwork.Gamecenter, textStorage, serializationAggregator, pandaService);
        var leaderboardModel = new LeaderboardModel(gameCenterSource, scoreSource, homeThread_);
        return leaderboardModel;
    }

    private ILeaderboardModel createGameServiceLeaderboard()
    {
        var textStorage = TheGame.writableTextStorage;
        var serializationAggregatorFactory = new DefaultPandaSerializationAggregatorFactory();
        var serializationAggregator = serializationAggregatorFactory.create();

        var gameFriends = new GameServiceFriends(log_, textStorage, serializationAggregator);
        // Submitting a level score also submits StatisticsController.instance.TotalStars to the
        // Level_0 board, as setScoreForLevel shows.
        var gameScore = new GameServiceSource(log_, textStorage, serializationAggregator, StatisticsController.instance);
        var leaderboardModel = new LeaderboardModel(gameFriends, gameScore, homeThread_);
        return leaderboardModel;
    }

    private ILeaderboardModel createGameCirclesLeaderbord()
    {
        var textStorage = TheGame.writableTextStorage;
        var serializationAggregatorFactory = new DefaultPandaSerializationAggregatorFactory();
        var serializationAggregator = serializationAggregatorFactory.create();

        var gameFriends = new GameCirclesFriends(log_, textStorage, serializationAggregator);
        // Like the game service pair, but board names such as "Level_3" go to the client directly
        // instead of through a loaded id map.
        var gameScore = new GameCirclesSource(log_, textStorage, serializationAggregator, StatisticsController.instance);
        var leaderboardModel = new LeaderboardModel(gameFriends, gameScore, homeThread_);
        return leaderboardModel;
    }
}
