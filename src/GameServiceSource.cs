using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameServiceSource : IScoreSource
{
    private const string LeaderboardFileName = "GameServiceLeaderboard.json";

#if ENABLE_PLAY_GAME_SERVICES
    private const string LeaderboardIdPath = "Leaderboard/GooglePlayLeaderboardId";

    class GooglePlayLeaderboardId
    {
        public Dictionary<string, string> Id = new Dictionary<string, string>();
    }
#endif

    private ILog log_;
    private ITextStorage storage_;
    private IPandaSerializationAggregator serializationAggregator_;
    private IStatisticsController statController;
    private Dictionary<string, string> leaderboardIDs_;
    private LeaderboardData data_;

    public GameServiceSource(ILog log, ITextStorage storage, IPandaSerializationAggregator serializationAggregator, IStatisticsController statController)
    {
        log_ = log;
        serializationAggregator_ = serializationAggregator;
        storage_ = storage;
        this.statController = statController;
        initialize();
        log_.Log (leaderboardIDs != null ? leaderboardIDs.Count.ToString() : "0");
    }

    private Dictionary<string, string> leaderboardIDs
    {
        get 
        {
#if ENABLE_PLAY_GAME_SERVICES
            if (leaderboardIDs_ == null)
            {
                TextAsset configTextAsset = Resources.Load<TextAsset>(LeaderboardIdPath);
                string json = configTextAsset.text;
                UnityEngine.Object.Destroy(configTextAsset);
                leaderboardIDs_ = serializationAggregator_.deserialize<Dictionary<string, string>>(json);
            }
#endif
            return leaderboardIDs_;
        }
    }

    public void setScoreForLevel (int level, int score, bool isUpdate, Action <string> callback)
    {
#if ENABLE_PLAY_GAME_SERVICES
        var context = new RequestContext(log_, callback);
        GPGManager.submitScoreSucceededEvent += context.onSubmitScoreSuccess;
        GPGManager.submitScoreFailedEvent += context.onSubmitScoreFailed;

        var lvlLead = leaderboardIDs["Level_"+level];
        var mainLead = leaderboardIDs["Level_0"];

        PlayGameServices.submitScore(lvlLead, score);
        PlayGameServices.submitScore(mainLead, statController.TotalStars);
#endif
    }

    public void requestTopScoreForLevel (int level, IEnumerable<string> friendIds, Action <IEnumerable<PandaScore>> callback)
    {
#if ENABLE_PLAY_GAME_SERVICES
        var context = new RequestContext(data_, level, log_,
                                            (IEnumerable<PandaScore> scoreList) =>
                                            {
                                                save(data_);
                                                if (data_.score.ContainsKey(level))
                                                    callback(data_.score[level]);
                                                else
                                                    callback(scoreList);
                                            });

        GPGManager.loadScoresSucceededEvent       += context.onScoreReceive;
        GPGManager.loadScoresFailedEvent          += context.onScoreReceiveFailed;
        var lvlLead = leaderboardIDs["Level_"+level];
        PlayGameServices.loadScoresForLeaderboard(lvlLead, GPGLeaderboardTimeScope.AllTime, true, false);
#endif
    }


    public void requestTopScore (IEnumerable<string> friendIds, Action <IEnumerable<PandaScore>> callback)
    {
        requestTopScoreForLevel (0, friendIds, callback);
    }

    public IEnumerable<PandaScore> getTopscoreForLevel(int level)
    {
        if (data_.score.ContainsKey(level))
        {
            return data_.score[level];
        }
        return new List<PandaScore>();
    }


    private void initialize()
    {
        data_ = load();
        if (data_ == null)
        {
            data_ = new LeaderboardData {score = new Dictionary<int, IEnumerable<PandaScore>>()};
        }
    }


    private LeaderboardData load()
    {
        if (!storage_.fileExists(LeaderboardFileName))
        {
            return null;
        }


        string json = storage_.readTextFile(LeaderboardFileName);
        LeaderboardData data = serializationAggregator_.deserialize<LeaderboardData>(json);
        return data;
    }

    public void requestLeaders(IEnumerable<string> friendIds, Action<IEnumerable<LevelLeader>> callback)
    {
    }

    public IEnumerable<LevelLeader> getLeaders()
    {
        return null;
    }

    private void save(LeaderboardData data)
    {
        string json = serializationAggregator_.serialize<LeaderboardData>(data);
        storage_.writeTextFile(LeaderboardFileName, json);
    }

	private class LeaderboardData
    {
        public Dictionary<int, IEnumerable<PandaScore>> score {get; set;}
    }

    private class RequestContext
    {
        private Action <IEnumerable<PandaScore>> scoreCallback_;
        private Action <string> submitCallback_;
        private LeaderboardData data_;
        private int submitScoresCount = 2;
        private int level_;
        private ILog log_;

        public RequestContext(LeaderboardData data, int level,
                                                    ILog log,
                                                    Action <IEnumerable<PandaScore>> scoreCallback)
        {
            scoreCallback_ = scoreCallback;
            data_ = data;
            level_ = level;
            log_ = log;
        }

        public RequestContext(ILog log, Action <string> submitCallback)
        {
            submitCallback_ = submitCallback;
            log_ = log;
        }

        public void onScoreReceive (List<GPGScore> scores)
        {
            var pscores = new List<PandaScore>();
            for (int i = 0; i < scores.Count; i ++)
            {
                pscores.Add(new PandaScore{ id=scores[i].playerId, level=level_, score = (int) scores[i].value});
            }
            if (data_.score.ContainsKey(level_))
                data_.score[level_] = pscores;
            else
                data_.score.Add(level_, pscores);
            log_.Log(String.Format("GameService received {0} score(s)", scores.Count));

            cleanup();
            scoreCallback_(pscores);
        }

        public void onScoreReceiveFailed (string leaderboardId, string error)
        {
            log_.Log(String.Format("GameService scores receive error: {0}", error));
            cleanup();
            scoreCallback_(new List<PandaScore>());
        }

        public void onSubmitScoreSuccess (string leaderboardId, Dictionary<string, object> extra)
        {
            log_.LogError(String.Format("GameService score for leaderboard {0} submit!", leaderboardId));
            submitScoresCount --;

            if (submitScoresCount == 0)
            {
                cleanup();

                submitCallback_(string.Empty);
            }
        }

        public void onSubmitScoreFailed (string leaderboardId, string error)
        {
            log_.LogError(String.Format("GameService score submit failed! ({0})", error));
            submitScoresCount --;

            if (submitScoresCount == 0)
            {
                cleanup();

                submitCallback_(error);
            }
        }

        void cleanup()
        {
            GPGManager.loadScoresSucceededEvent      -= onScoreReceive;
            GPGManager.loadScoresFailedEvent         -= onScoreReceiveFailed;
            GPGManager.submitScoreSucceededEvent     -= onSubmitScoreSuccess;
            GPGManager.submitScoreFailedEvent        -= onSubmitScoreFailed;
        }
    }
}
