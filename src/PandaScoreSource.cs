/*
 * Implements IScoreSource on top of pandaScore_. It keeps an in-memory PandaLeaderboardData that
 * the constructor loads once from storage, and the whole object is rewritten to storage after each
 * successful fetch. Top scores are cached per level key and leaders as a single list. The
 * synchronous getters read only this memory copy. Callbacks run inside pandaScore_'s completion
 * handler, on whatever thread that uses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fetches scores through pandaScore_ and writes every non-null response to its network's cache file
/// (LeaderboardFacebook.json, LeaderboardGamecenter.json). When a response is null, it answers from
/// that cached copy instead.
/// </summary>
public class PandaScoreSource : IScoreSource {

    SocialNetwork network_;
    ITextStorage storage_;
    IPandaSerializationAggregator serializationAggregator_;
    IPandaScore pandaScore_;

    /// <summary>
    /// Not null once the constructor returns; leaders stays null until a successful getLeaders
    /// response or a cache file that contains them.
    /// </summary>
    PandaLeaderboardData data_;

    /// <summary>
    /// The shape written to the cache file, with scores keyed by level number.
    /// </summary>
    class PandaLeaderboardData {
        public Dictionary<int, IEnumerable<PandaScore>> score { get; set; }
        public IEnumerable<LevelLeader> leaders { get; set; }
    }

    // One file per network: the Facebook and Game Center sources must not read each other's scores.
    private string LeaderboardFileName { get { return "Leaderboard" + network_ + ".json"; } }


    public PandaScoreSource(SocialNetwork network, ITextStorage storage, IPandaSerializationAggregator serializationAggregator, IPandaScore pandaScore) {
        network_ = network;
        serializationAggregator_ = serializationAggregator;
        storage_ = storage;
        pandaScore_ = pandaScore;
        initialize();
    }

    /// <summary>
    /// A missing file or a null deserialization result gives an empty score dictionary and null
    /// leaders.
    /// </summary>
    private void initialize() {
        data_ = load();
        if (data_ == null) {
            data_ = new PandaLeaderboardData() { score = new Dictionary<int, IEnumerable<PandaScore>>() };
        }
    }

    public void requestTopScoreForLevel(int level, IEnumerable<string> friendIds, Action<IEnumerable<PandaScore>> callback) {
        string[] ids = new List<string>(friendIds).ToArray();

        pandaScore_.getTopScore(network_, level, ids, friends => {
            // A null response is treated as a failed fetch. The cached list for the level is
            // served, or an empty list when none exists, and the cache is left untouched.
            if (friends == null) {
                // Try to load from cache
                if (data_.score.ContainsKey(level)) {
                    callback(data_.score[level]);
                }
                else {
                    callback(new List<PandaScore>());
                }
            }
            else {
                // Only this level's entry is replaced (fetching level 3 leaves other keys alone),
                // and the full data is persisted before the callback runs.
                data_.score[level] = friends;
                save(data_);
                callback(friends);
            }
        });
    }

    public void requestTopScore(IEnumerable<string> friendIds, Action<IEnumerable<PandaScore>> callback)
    {
        // Level 0 serves as the key for the all-levels score list.
        requestTopScoreForLevel(0, friendIds, callback);
    }

    /// <summary>
    /// Passed straight through; setting a score does not touch the cache.
    /// </summary>
    public void setScoreForLevel(int level, int score, bool isUpdate, Action<String> callback) {
        pandaScore_.setScoreForLevel(level, score, isUpdate, callback);
    }

    /// <summary>
    /// Reads only the cache and returns an empty list for levels never fetched successfully.
    /// </summary>
    public IEnumerable<PandaScore> getTopscoreForLevel(int level) {
        if (data_.score.ContainsKey(level)) {
            return data_.score[level];
        }
        else {
            return new List<PandaScore>();
        }
    }

    public void requestLeaders(IEnumerable<string> friendIds, Action<IEnumerable<LevelLeader>> callback) {
        string[] ids = new List<string>(friendIds).ToArray();

        pandaScore_.getLeaders(network_, ids, leaders => {
            if (leaders == null) {
                if (data_.leaders != null) {
                    callback(data_.leaders);
                } else {
                    callback(new List<LevelLeader>());
                }
            } else {
                // Leaders are cached as one list regardless of which friend ids were requested, so
                // a later fallback may reflect an earlier id set.
                data_.leaders = leaders;
                save(data_);
                callback(leaders);
            }
        });
    }

    public IEnumerable<LevelLeader> getLeaders() {
        if (data_.leaders != null) {
            return data_.leaders;
        }
        else {
            return new List<LevelLeader>();
        }
    }

    /// <summary>
    /// Returns null when the file is absent; otherwise it returns whatever the aggregator
    /// deserializes.
    /// </summary>
    private PandaLeaderboardData load() {
        if (!storage_.fileExists(LeaderboardFileName)) {
            return null;
        }
        string json = storage_.readTextFile(LeaderboardFileName);
        PandaLeaderboardData data = serializationAggregator_.deserialize<PandaLeaderboardData>(json);

        return data;
    }

    private void save(PandaLeaderboardData data) {
        string str = serializationAggregator_.serialize(data);
        storage_.writeTextFile(LeaderboardFileName, str);
    }
}
