/*
 * Builds leaderboard results for the current user and their friends by joining a friends source
 * with a score source. Every callback is handed back through the home-thread helper. Each request
 * first asks friendsSource_ for the friend list and the current user, then passes all their ids to
 * scoreSource_. requestScoreForLevel also drops unknown players, finds the user's 1-based place
 * and compares it with the place remembered for that level. That memory lives in
 * previousPosition_, which persists across calls on the same instance.
 */
using System;
using System.Collections.Generic;

public class LeaderboardModel : ILeaderboardModel {
    private IFriendsSource friendsSource_;
    private IScoreSource scoreSource_;
    private IHomeThreadHelper homeThread_;
    /// <summary>
    /// Last computed 1-based place of the current user per level, where 0 means the user was not in
    /// the list; read and then overwritten by each requestScoreForLevel call.
    /// </summary>
    Dictionary<int, int> previousPosition_ = new Dictionary<int, int>();

    public LeaderboardModel(IFriendsSource friendsSource, IScoreSource scoreSource, IHomeThreadHelper homeThread) {
        scoreSource_ = scoreSource;
        friendsSource_ = friendsSource;
        homeThread_ = homeThread;
    }

    /// <summary>
    /// Linear scan that returns the first score with a matching id, or null when none matches.
    /// </summary>
    private PandaScore scoreById(List<PandaScore> scoreList, string id) {
        for (int i = 0;i < scoreList.Count;i++) {
            if (scoreList[i].id == id) {
                return scoreList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Linear scan returning the first friend with a matching id, or null; requestScoreForLevel
    /// uses the null result to detect players outside the friend list.
    /// </summary>
    private static Friend friendById(List<Friend> friendsList, string id) {
        for(int i = 0; i < friendsList.Count; i++) {
            if (friendsList[i].id == id)
            {
                return friendsList[i];
            }
        }

        return null;
    }

    private static IEnumerable<string> friendIds(IEnumerable<Friend> friends)
    {
        List<string> result = new List<string>();
        foreach (Friend f in friends)
        {
            result.Add(f.id);
        }

        return result;
    }

    /// <summary>
    /// The error string from the score source is passed through unchanged, but the callback is
    /// moved onto the home thread.
    /// </summary>
    public void setScoreForLevel(int level, int score, bool isUpdate, Action<String> callback)
    {
        scoreSource_.setScoreForLevel(level, score, isUpdate, error =>
        {
             homeThread_.execute(x =>
             {
                 callback(error);
             });
        });
    }


    public void requestLeaders(Action<List<LevelLeader>> callback)
    {
        friendsSource_.requestFriends((friends, me) =>
        {
            List<Friend> friendsList = new List<Friend>(friends);
            // Appending the current user means their own id is sent with the friends' ids, so
            // their entries come back too.
            friendsList.Add(me);

            scoreSource_.requestLeaders(friendIds(friendsList), leadersEnumerable =>
            {
                homeThread_.execute(x =>
                {
                    // A null result from the score source becomes an empty list, so the callback
                    // never receives null.
                    if (leadersEnumerable == null)
                    {
                        callback(new List<LevelLeader>());
                    }
                    else
                    {
                        callback(new List<LevelLeader>(leadersEnumerable));
                    }
                });
                 
            });
        });
    }

    public void requestScoreForAllLevels(Action<List<FriendScore>, Friend, int> callback)
    {
        // The all-levels request uses level 0, so its place history is also stored under key 0.
        requestScoreForLevel(0, callback);
    }

    public void requestScoreForLevel(int level, Action<List<FriendScore>, Friend, int> callback)
    {
        friendsSource_.requestFriends((friends, me) =>
        {
            List<Friend> friendsList = new List<Friend>(friends);
            friendsList.Add(me);


            scoreSource_.requestTopScoreForLevel(level, friendIds(friendsList), scoreEnumerable =>
            {
                List<PandaScore> scoreList = new List<PandaScore>(scoreEnumerable);

                List<FriendScore> result = new List<FriendScore>();

                int position = 0;

                foreach (PandaScore score in scoreList)
                {
                    Friend friend = friendById(friendsList, score.id);
                    // A score whose id is not a friend is kept only when it carries an alias; a
                    // Friend is then built from the score's id and alias.
                    if (friend == null && !String.IsNullOrEmpty(score.alias))
                    {
                        friend = new Friend() {id = score.id, name = score.alias};
                    }

                    if (friend == null)
                    {
                        continue;
                    }

                    FriendScore friendScore = new FriendScore() {friend = friend, score = score.score };
                    result.Add(friendScore);

                    // Taking the count right after the add gives the user's 1-based place among
                    // the kept entries, in the order the score source returned them; for example,
                    // as the third kept entry, position is 3.
                    if (friend.id == me.id)
                    {
                        position = result.Count;
                    }
                }

                int positionChange = 0;

                // On the first request for a level there is nothing to compare against, so
                // positionChange stays 0.
                if (previousPosition_.ContainsKey(level))
                {
                    int prevPosition = previousPosition_[level];
                    // Place 0 (absent) is mapped to int.MaxValue so that absence ranks below any
                    // real place. Going from 2 to absent gives -1, from absent to 5 gives +1, and
                    // absent to absent gives 0.
                    int prevRank = prevPosition == 0 ? int.MaxValue : prevPosition;
                    int rank = position == 0 ? int.MaxValue : position;
                    if (rank > prevRank)
                    {
                        positionChange = -1;
                    }
                    else if(rank < prevRank)
                    {
                        positionChange = +1;
                    }
                }

                // Stored after the comparison, so the next call for this level compares against
                // this result.
                previousPosition_[level] = position;

                // Only the callback is marshalled to the home thread; the list building above runs
                // in the score source's callback context.
                homeThread_.execute(x =>
                {
                    callback(result, me, positionChange);
                });
            });
        });
    }
}
