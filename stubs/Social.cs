// Stand-in for the games service behind UnityEngine.Social (Play Games sign-in, leaderboards and
// achievements): one local player whose sign-in is accepted; each board keeps the player's best score
// reported in this run, ranked by score, and ShowLeaderboardUI prints the boards.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        string userID { get; }
        int rank { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public string id => "local-player";
            public void Authenticate(Action<bool> callback) => callback(true);
        }

        class Score : IScore
        {
            public string userID { get; set; }
            public long value;
            public int rank { get; set; }
        }

        static Dictionary<string, List<Score>> boards = new Dictionary<string, List<Score>>();
        static Dictionary<string, double> achievements = new Dictionary<string, double>();

        public static ILocalUser localUser { get; } = new LocalUser();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!boards.TryGetValue(board, out List<Score> scores)) boards[board] = scores = new List<Score>();
            Score mine = scores.Find(s => s.userID == localUser.id);
            if (mine == null) scores.Add(mine = new Score { userID = localUser.id, value = score });
            mine.value = Math.Max(mine.value, score);
            scores.Sort((a, b) => b.value.CompareTo(a.value));
            for (int i = 0; i < scores.Count; i++) scores[i].rank = i + 1;
            // Every callback in this stub runs before the call returns, whereas Unity's Social
            // calls report back asynchronously.
            callback(true);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            achievements[achievementID] = Math.Max(progress, achievements.TryGetValue(achievementID, out double p) ? p : 0);
            callback(true);
        }

        public static void LoadScores(string board, Action<IScore[]> callback) =>
            callback(boards.TryGetValue(board, out List<Score> scores) ? scores.ToArray() : new IScore[0]);

        public static void ShowLeaderboardUI()
        {
            foreach (KeyValuePair<string, List<Score>> board in boards)
            {
                Debug.Log("Leaderboard " + board.Key);
                foreach (Score s in board.Value) Debug.Log("  " + s.rank + ". " + s.userID + " " + s.value);
            }
        }
    }
}
