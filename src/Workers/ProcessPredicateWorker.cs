using System.Collections.Generic;
using TownOfImpostors.Queues;
using UnityEngine;

namespace TownOfImpostors.Workers;

public static class ProcessPredicateWorker
{
    public static PlayerControl Jester;

    public static GameData.OFKOJOKOOAK JesterInfo;

    public static bool JesterFlag;

    public static bool LeavingBloodyPrints;

    /// <summary>
    /// Removes every jester task whose type is not in SabotageTaskTypes. Removals are gathered first
    /// because RemoveTask changes myTasks during the loop.
    /// </summary>
    public static void ClearJesterTasks()
    {
        if (Jester == null)
        {
            return;
        }

        List<PlayerTask> list = new List<PlayerTask>();
        for (int i = 0; i < Jester.myTasks.Count; i++)
        {
            if (!Utils.SabotageTaskTypes.Contains(Jester.myTasks[i].TaskType))
            {
                list.Add(Jester.myTasks[i]);
            }
        }

        for (int j = 0; j < list.Count; j++)
        {
            Jester.RemoveTask(list[j]);
        }
    }

    public static void SetJesterLeavingBloodyPrints(bool value)
    {
        ProcessPredicateWorker.LeavingBloodyPrints = value;
    }

    /// <summary>
    /// Jester and JesterInfo are left as they are. Only the flags are cleared.
    /// </summary>
    public static void Reset()
    {
        ProcessPredicateWorker.JesterFlag = false;
        ProcessPredicateWorker.LeavingBloodyPrints = false;
    }
}
