// Stand-in for the game's own types: GameData, the table of player data.
using System.Runtime.CompilerServices;
using UnityEngine;

public class GameData : MonoBehaviour
{
    /// <summary>One player's data.</summary>
    public class OFKOJOKOOAK
    {
        public byte GMBAIPNOKLP;
        public string JCLLONBMJCP;
        public int JFHFMIKFHGG;
        public uint MFIOGLKPMGD;
        public uint LFDAHOFPIAM;
        public uint GKFOHNJHFOE;
        public bool GBPMEHJFECK;
        public bool CIDDOFDJHJH;
        public bool FGNJJFABIHJ;
        public PlayerControl HGBCDDFNCAC;

        public OFKOJOKOOAK(PlayerControl player)
        {
            HGBCDDFNCAC = player;
            GMBAIPNOKLP = player.PlayerId;
        }
    }

    public static GameData Instance;

    public Il2CppSystem.Collections.Generic.List<OFKOJOKOOAK> AllPlayers = new Il2CppSystem.Collections.Generic.List<OFKOJOKOOAK>();
    public int TotalTasks;
    public int CompletedTasks;

    /// <summary>Counts the tasks of the players who are not impostors.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RecomputeTaskCounts()
    {
        TotalTasks = CompletedTasks = 0;
        foreach (var info in AllPlayers)
        {
            if (info.GBPMEHJFECK || info.CIDDOFDJHJH || info.HGBCDDFNCAC == null) continue;
            foreach (var task in info.HGBCDDFNCAC.myTasks)
            {
                if (task is ImportantTextTask) continue;
                TotalTasks++;
                if (task.IsComplete) CompletedTasks++;
            }
        }
    }
}
