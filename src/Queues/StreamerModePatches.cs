/*
 * Two Harmony postfixes that act only while VersionText.StreamerMode is set. When GameStartManager
 * starts, the value computed from AmongUsClient.Instance.GameId goes to the system clipboard and
 * the room name text is blanked. After every SetText on the TextBox named GameIdText, its display
 * shows asterisks instead of the text.
 */
using UnityEngine;
using HarmonyLib;

namespace TownOfImpostors.Queues
{ 
    public static class StreamerModePatches
    {
        [HarmonyPatch(typeof(GameStartManager), nameof(GameStartManager.Start))]
        public static class GameStartManagerStartPatch
         {
             private static void Postfix(GameStartManager __instance)
             {
                 if (VersionText.StreamerMode)
                 {
                     GUIUtility.systemCopyBuffer = GANMLJCDGFH.LKMOFAMKMGE(AmongUsClient.Instance.GameId); // copy the game code to the clipboard
                     __instance.GameRoomName.Text = "";
                 }
             }
         }

        [HarmonyPatch(typeof(TextBox), nameof(TextBox.SetText))]
        public static class TextBoxSetTextPatch
        {
            private static void Postfix(TextBox __instance)
            {
                if (VersionText.StreamerMode)
                {
                    if (__instance.name == "GameIdText")
                    {
                        // Only outputText is masked, one asterisk per character, while text keeps
                        // what was entered.
                        __instance.outputText.Text = new string('*', __instance.text.Length);
                    }
                }
            }
        }

    }
}
