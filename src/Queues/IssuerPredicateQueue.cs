using UnityEngine;
using HarmonyLib;

namespace TownOfImpostors.Queues
{ 
    public static class IssuerPredicateQueue
    {
        [HarmonyPatch(typeof(GameStartManager), nameof(GameStartManager.Start))]
        public static class ManagerPredicateWorker
         {
             private static void Postfix(GameStartManager __instance)
             {
                 if (InstancePredicate.m_CallbackPredicate)
                 {
                     // In hidden-code mode, the lobby code is put on the clipboard before the room
                     // name field is blanked.
                     GUIUtility.systemCopyBuffer = GANMLJCDGFH.LKMOFAMKMGE(AmongUsClient.Instance.GameId); // copy the game code to the clipboard
                     __instance.GameRoomName.Text = "";
                 }
             }
         }

        [HarmonyPatch(typeof(TextBox), nameof(TextBox.SetText))]
        public static class InterpreterTask
        {
            private static void Postfix(TextBox __instance)
            {
                if (InstancePredicate.m_CallbackPredicate)
                {
                    // Only the GameIdText box is masked. Its display shows one asterisk per
                    // character typed.
                    if (__instance.name == "GameIdText")
                    {
                        __instance.outputText.Text = new string('*', __instance.text.Length);
                    }
                }
            }
        }

    }
}
