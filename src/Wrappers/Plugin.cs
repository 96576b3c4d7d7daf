/*
 * Plugin entry point whose Load wires logging, registers the game start and end handlers, loads
 * textures, roles, modifiers and the repository, and only then applies every Harmony patch in the
 * assembly. Because the handlers are attached before PatchAll, the ShipStatus start and destroy
 * patches find them in place. The start handler resets per-match state and finds the Jester and
 * Arsonist; the end handler clears the managers, buttons and roles the match used. A nested patch
 * answers one translation lookup with an option name.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.IL2CPP;
using HarmonyLib;
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Workers;
using TownOfImpostors.Queues;
using System.Collections.Generic;

namespace TownOfImpostors.Wrappers
{
    [BepInPlugin("com.galvotix.townofimpostors", "Town Of Impostors Mod", "1.8.1")]
    public class Plugin : BasePlugin
    {
        public Plugin()
        {
        }

        /// <summary>
        /// Patches are applied through this single instance by Load.
        /// </summary>
        private readonly Harmony harmony = new Harmony("com.galvotix.townofimpostors");

        /// <summary>
        /// Three static config entries, each reached through a getter and setter pair below; as
        /// static reference fields they start null.
        /// </summary>
        private static ConfigEntry<string>? _ProducerPredicate;

        private static ConfigEntry<string>? _ProcPredicate;

        private static ConfigEntry<ushort>? _TestsTask;

        public Harmony GetHarmony() => harmony;

        public static ConfigEntry<string> DefineTests() => _ProducerPredicate;

        public static void WriteTests(ConfigEntry<string> value) => _ProducerPredicate = value;

        public static ConfigEntry<string> OrderTests() => _ProcPredicate;

        public static void EnableTests(ConfigEntry<string> value) => _ProcPredicate = value;

        public static ConfigEntry<ushort> DisableTests() => _TestsTask;

        public static void ConcatTests(ConfigEntry<ushort> value) => _TestsTask = value;

        [HarmonyPatch(typeof(TranslationController), nameof(TranslationController.GetStringWithDefault))]
        private static class TranslationGetStringWithDefaultPatch
        {
            public static bool Prefix([HarmonyArgument(0)] StringNames stringName, ref string __result)
            {
                // Only string id 6000 is intercepted. It is cast to OptionReference and the enum member
                // name comes back in place of a translation. Returning false skips the original
                // lookup, and every other id falls through to it.
                if ((int)stringName == (int)OptionReference.CUSTOM)
                {
                    __result = ((OptionReference)stringName).ToString();
                    return false;
                }
                return true;
            }
        }

        public override void Load()
        {
            // Set first so the steps that follow can already log through PluginLog.
            PluginLog.Log = Log;
            SetupGameActions();
            SpriteResources.SetTextureInformation();
            CustomHats.SetTextureInformation();
            CustomRoles.LoadCustomRoles();
            CustomRoles.LoadModifiers();
            Repository.Setup();
            // Patching is the last step, so patched methods run only once roles, textures and
            // event handlers are loaded.
            GetHarmony().PatchAll();
            Log.LogMessage("Town Of Impostors has successfully loaded.");
        }

        public static void SetupGameActions()
        {
            GameEvents.OnGameStart += delegate ()
            {
                // Every registered button starts its cooldown as the match begins.
                for (int i = 0; i < CustomButtonManager.Buttons.Count; i++)
                {
                    CustomButtonManager.Buttons[i].StartCooldown();
                }
                JesterState.Reset();

                LoversManager.GameStartReset();
                ArsonistState.GameStartReset();
                // Runs after LoversManager.GameStartReset, so the reset comes before the lovers are
                // chosen.
                LoversManager.SetLovers();

                // The searches below keep only the first matching player and stop there; if no
                // player matches, Arsonist stays null, which the ship status patches handle
                // through PlayerDataNotNull.
                JesterState.Jester = null;
                JesterState.JesterInfo = null;
                for (int j = 0; j < PlayerControl.AllPlayerControls.Count; j++)
                {
                    if (CustomRoles.IsJester(PlayerControl.AllPlayerControls[j].PlayerId))
                    {
                        JesterState.Jester = PlayerControl.AllPlayerControls[j];
                        JesterState.JesterInfo = JesterState.Jester.JCLEEAHKPKG;
                        break;
                    }
                }

                ArsonistState.Arsonist = null;
                ArsonistState.ArsonistInfo = null;
                for (int k = 0; k < PlayerControl.AllPlayerControls.Count; k++)
                {
                    if (CustomRoles.IsArsonist(PlayerControl.AllPlayerControls[k].PlayerId))
                    {
                        ArsonistState.Arsonist = PlayerControl.AllPlayerControls[k];
                        ArsonistState.ArsonistInfo = ArsonistState.Arsonist.JCLEEAHKPKG;
                        break;
                    }
                }

                LobbyButtons.DestroyLobbyButtons();

                ConsoleCache.TryGetConsolesAndButtons();

                // The second step moves the stored time six seconds past the start, so a start at
                // time t stores t + 6 s.
                Sheriff.LastKillTime = System.DateTime.UtcNow;
                Sheriff.LastKillTime = Sheriff.LastKillTime.AddSeconds(6.0);
            };

            GameEvents.OnGameEnd += delegate ()
            {
                // Clears per-match state across the role managers, then the buttons and roles
                // themselves, and empties DelayedActions so nothing queued in this match runs in
                // the next.
                Sheriff.Reset();
                DoctorRevive.Reset();
                BodyDragging.Reset();
                Disguises.Reset();
                ConsoleCache.Reset();
                Detective.Reset();
                ArsonistState.GameEndReset();
                CommsAnonymity.Reset();
                RoleReveals.Reset();
                DecoyManager.Reset();
                OperativeGadgets.Reset();
                LoversManager.GameEndReset();
                CustomButtonManager.ClearButtons();
                CustomRoles.ClearAllRoles();
                Utils.Reset();
                HudPatches.DelayedActions.Clear();
            };
        }

        private static void SetupCustomServer()
        {
        }
    }
}
