using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using JsonFx.Json;

#if ENABLE_GAMECIRCLES

public class GameCirclesSource : IScoreSource
{
    private const string LeaderboardFileName = "GameCirclesLeaderboard.json";

    private ILog log_;
    private ITextStorage storage_;
    private IPandaSerializationAggregator serializationAggregator_;
    private IStatisticsController statController;
    private LeaderboardData data_;

    public GameCirclesSource(ILog log, ITextStorage storage, IPandaSerializationAggregator serializationAggregator, IStatisticsController statController)
    {
        log_ = log;
        serializationAggregator_ = serializationAggregator;
        storage_ = storage;
        this.statController = statController;
        initialize();
    }

    public void setScoreForLevel (int level, int score, bool isUpdate, Action <string> callback)
    {
        var context = new RequestContext(log_, callback);
        AGSLeaderboardsClient.SubmitScoreCompleted     += context.onSubmitScoreSuccess;


        var lvlLead = "Level_" + level;
        var mainLead = "Level_0";

        AGSLeaderboardsClient.SubmitScore(lvlLead, score, 0);
        AGSLeaderboardsClient.SubmitScore(mainLead, statController.TotalStars, 0);
    }

    public void requestTopScoreForLevel (int level, IEnumerable<string> friendIds, Action <IEnumerable<PandaScore>> callback)
    {
        var context = new RequestContext(data_, level, log_,
                                         (IEnumerable<PandaScore> scoreList) =>
                                               {
                                                    save(data_);
                                                    if (data_.score.ContainsKey(level))
                                                        callback(data_.score[level]);
                                                    else
                                                        callback(scoreList);
                                               });

        AGSLeaderboardsClient.RequestScoresCompleted += context.onScoreReceive;
        var lvlLead = "Level_" + level;
        AGSLeaderboardsClient.RequestScores (lvlLead, LeaderboardScope.FriendsAllTime, 0);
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

    class GameCirclesLeaderboardId
    {
        public Dictionary<string, string> Id = new Dictionary<string, string>();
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

        public void onScoreReceive(AGSRequestScoresResponse obj)
        {
            if (obj.leaderboardId != "Level_" + level_)
                return;
            if (obj.IsError())
            {
                log_.Log(String.Format("GameCircles scores receive error: {0}", obj.error));
                cleanup();
                scoreCallback_(new List<PandaScore>());
                return;
            }
            var scores = new List<PandaScore>();
            for (int i = 0; i < obj.scores.Count; i ++)
            {
                scores.Add(new PandaScore{ id=obj.scores[i].player.playerId, alias=obj.scores[i].player.alias, level=level_, score = (int) obj.scores[i].scoreValue});
            }
            if (data_.score.ContainsKey(level_))
                data_.score[level_] = scores;
            else
                data_.score.Add(level_, scores);
            log_.Log(String.Format("GameCircles received {0} score(s)", obj.scores.Count));
            cleanup();
            scoreCallback_(scores);
        }

        public void onSubmitScoreSuccess(AGSSubmitScoreResponse obj)
        {
            if (obj.IsError())
            {
                log_.LogError(String.Format("GameCircles score submit failed! ({0})", obj.error));
            }
            else
            {
                log_.LogError(String.Format("GameCircles score for leaderboard {0} submit!", obj.leaderboardId));
            }

            submitScoresCount --;

            if (submitScoresCount <= 0)
            {
                cleanup();

                submitCallback_(!string.IsNullOrEmpty(obj.error) ? obj.error : string.Empty);
            }
        }

        void cleanup()
        {
            AGSLeaderboardsClient.RequestScoresCompleted       -= onScoreReceive;
            AGSLeaderboardsClient.SubmitScoreCompleted     -= onSubmitScoreSuccess;
        }
    }
}

#endif // ENABLE_GAMECIRCLES
