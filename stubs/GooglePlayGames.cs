// Stand-in for the games service's plug-in (GooglePlayGames): activation is only logged; the types
// carry what the scripts read. Sign-in and reports go through the Social stand-in.
using UnityEngine;

namespace GooglePlayGames
{
    public static class PlayGamesPlatform
    {
        public static bool DebugLogEnabled { get; set; }
        public static void Activate() { Debug.Log("PlayGamesPlatform.Activate"); }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class Achievement : UnityEngine.SocialPlatforms.IAchievement
    {
        public string Id { get; set; }
        public bool IsUnlocked { get; set; }
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation { }
    public class TurnBasedMatch { }
}
