using HarmonyLib;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;
using TownOfImpostors.Wrappers;
using Object = UnityEngine.Object;
namespace TownOfImpostors.Common
{
    [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.CmdReportDeadBody))]
    public static class CmdReportDeadBodyPatch
    {
        /// <summary>
        /// This runs after every report call, but only a detective on the local client gets the
        /// extra chat line.
        /// </summary>
        public static void Postfix(PlayerControl __instance, [HarmonyArgument(0)] GameData.OFKOJOKOOAK playerInfo)
        {
            if (__instance.PlayerId.IsDetective())
            {
                if (__instance.IsLocalPlayer())
                {
                    // Nothing is shown for an emergency meeting (no reported player), when the
                    // reported player has no stored record, or when the chat object is absent.
                    if (playerInfo != null && Detective.DeadPlayers.ContainsKey(playerInfo.GetPlayerId()))
                    {
                        string message = Detective.GetReportMessage(Detective.DeadPlayers[playerInfo.GetPlayerId()]);

                        if (HudPatches.Hud != null)
                        {
                            HudPatches.Hud.Chat.AddChat(PlayerControl.LocalPlayer, message);
                        }
                    }
                }
            }
        }
    }
}
