/*
 * Keeps static state for the jester player: the player itself, its info record, a win flag and a
 * bloody-prints flag. ClearJesterTasks takes away the jester's ordinary tasks, and Reset clears
 * the two flags.
 */
using System.Collections.Generic;
using TownOfImpostors.Queues;
using UnityEngine;

namespace TownOfImpostors.Workers;

public static class JesterState
{
    public static PlayerControl Jester;

    public static GameData.OFKOJOKOOAK JesterInfo;

    public static bool JesterWon;

    public static bool LeavingBloodyPrints;

    /// <summary>
    /// Removes every jester task whose type is not in SabotageTaskTypes. Removals are gathered first
    /// because RemoveTask changes myTasks during the loop.
    /// </summary>
    public static void ClearJesterTasks()
    {
        // Does nothing when no jester has been assigned yet.
        if (Jester == null)
        {
            return;
        }

        List<PlayerTask> tasksToRemove = new List<PlayerTask>();
        for (int i = 0; i < Jester.myTasks.Count; i++)
        {
            if (!Utils.SabotageTaskTypes.Contains(Jester.myTasks[i].TaskType))
            {
                tasksToRemove.Add(Jester.myTasks[i]);
            }
        }

        for (int j = 0; j < tasksToRemove.Count; j++)
        {
            Jester.RemoveTask(tasksToRemove[j]);
        }
    }

    /// <summary>
    /// This setter and direct writes to the field have the same effect.
    /// </summary>
    public static void SetJesterLeavingBloodyPrints(bool value)
    {
        JesterState.LeavingBloodyPrints = value;
    }

    /// <summary>
    /// Only the two flags are cleared here, so Jester and JesterInfo keep their values until they
    /// are assigned again.
    /// </summary>
    public static void Reset()
    {
        JesterState.JesterWon = false;
        JesterState.LeavingBloodyPrints = false;
    }
}
