/*
 * Adds private team chat, custom hats and several role tweaks by patching game methods with
 * Harmony. In chat, SendChat puts "!IMP" or "!LOV" in front of a living impostor's or lover's
 * message, and AddChat on each client removes that prefix and adds a coloured label. It shows the
 * message only if the local player belongs to the matching group, and hides the rest. The Awake
 * and Update patches build the chat toggle label and button and keep them in step with the shared
 * impostorChat flag. Other patches load extra hats once, let Jester and Arsonist pass as impostors
 * or use gas cans, run the Jester exile win, and rewrite the exile text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using UnhollowerBaseLib;
using UnityEngine;
using UnityEngine.UI;
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;
using TownOfImpostors.Wrappers;
using static TownOfImpostors.Common.PlayerExtensions;
using static TownOfImpostors.Queues.CustomHats;
using static TownOfImpostors.Queues.ImageLoader;

namespace TownOfImpostors.Common {
	/// <summary>
	/// Chat toggle state is shared by all the patches here. impostorChat true sends to impostor comms
	/// and false to lovers chat.
	/// </summary>
	public static class ChatPatches {
		public static bool impostorChat = false;
		/// <summary>
		/// Label and toggle button made by the Awake patch or SetupLoverToggleButton; the Update
		/// patch expects them to exist before it runs.
		/// </summary>
		public static TextRenderer loverChatToggleText;
		public static GameObject LoverToggleButtonObject;
		public static SpriteRenderer loverToggleButtonSprite;

		/// <summary>
		/// Builds a clickable sprite in the chat typing area. The game's ButtonBehavior receives
		/// clicks through the 0.7 by 0.7 trigger collider and calls ToggleLoverChat, which flips
		/// impostorChat.
		/// </summary>
		public static void SetupLoverToggleButton(ChatController chatController) {
			LoverToggleButtonObject = new GameObject("LoverToggleButton");
			// Passing false keeps the local transform instead of the world position, so the
			// offsets below are relative to the typing area.
			LoverToggleButtonObject.transform.SetParent(chatController.TypingArea, false);
			// Layer 5 is Unity's built-in UI layer.
			LoverToggleButtonObject.layer = 5;
			LoverToggleButtonObject.transform.position = new Vector3(0, 0, 0);
			LoverToggleButtonObject.transform.localPosition = new Vector3(3.7f, 2.7f, 0);
			loverToggleButtonSprite = LoverToggleButtonObject.AddComponent<SpriteRenderer>();
			loverToggleButtonSprite.sprite =
				CustomSprites.Sprites[SpriteName.LoverToggleButtonSprite];

			var button = LoverToggleButtonObject.AddComponent<ButtonBehavior>();
			var buttonCollider = LoverToggleButtonObject.AddComponent<BoxCollider2D>();
			buttonCollider.isTrigger = true;
			buttonCollider.size = new Vector2(.7f, .7f);
			button.OnClick = new Button.ButtonClickedEvent();
			button.OnClick.AddListener((Action) (() => { ToggleLoverChat(); }));
		}

		public static void ToggleLoverChat() {
			impostorChat = !impostorChat;
		}

		// Create the text object for the lover / impostor chat toggle
		[HarmonyPatch(typeof(ChatController), nameof(ChatController.Awake))]
		public static class SetupLoverToggleButtonPatch {
			public static void Postfix(ChatController __instance) {
				// Copies the ping counter's text object so the label uses the same font and style.
				TextRenderer pingText =
					GameObject.Find("PingTracker").GetComponent<TextRenderer>();
				loverChatToggleText = UnityEngine.Object.Instantiate(
					pingText,
					__instance.TypingArea);
				loverChatToggleText.gameObject.name = "ChatToggleText";
				// Removing the copied PingTracker and AspectPosition components leaves plain text
				// whose content and place are set only by these patches.
				UnityEngine.Object.Destroy(
					loverChatToggleText.GetComponent<PingTracker>());
				UnityEngine.Object.Destroy(
					loverChatToggleText.GetComponent<AspectPosition>());
				loverChatToggleText.transform.localScale = new Vector3(1f, 1f, 1f);
				loverChatToggleText.transform.localPosition =
					new Vector3(-3f, .5f, 0f);
				loverChatToggleText.Color = new Color(1, 0, 0, 1);
				loverChatToggleText.Text = "";

				// Needs the sprite to be loaded already; if it isn't, the Update patch builds the
				// button on a later frame.
				if (CustomSprites.Sprites.ContainsKey(SpriteName.LoverToggleButtonSprite)) {
					SetupLoverToggleButton(__instance);
				}
			}
		}

		[HarmonyPatch(typeof(ChatController), nameof(ChatController.Update))]
		public static class ChatUpdatePatch {
			public static void Prefix(ChatController __instance) {
				// Builds the button late when Awake skipped it.
				if (LoverToggleButtonObject == null) {
					SetupLoverToggleButton(__instance);
				}
				if (loverToggleButtonSprite.sprite == null) {
					loverToggleButtonSprite.sprite =
						CustomSprites.Sprites[SpriteName.LoverToggleButtonSprite];
				}

				// Only a living impostor who is also a lover, with impostor comms on, gets the
				// toggle button. An impostor with comms on and no lover role is locked to impostor
				// chat. A lover who is not an impostor is locked to lovers chat.
				if (PlayerExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer)) {
					if (PlayerExtensions.IsImpostor(PlayerControl.LocalPlayer) && CustomGameOptions.GetBoolFromReference(OptionReference.ImpostorComms) && CustomRoles.IsLover(PlayerControl.LocalPlayer.PlayerId)) {
						loverChatToggleText.enabled = true;
						LoverToggleButtonObject.SetActive(true);
					} else if (PlayerExtensions.IsImpostor(PlayerControl.LocalPlayer) && CustomGameOptions.GetBoolFromReference(OptionReference.ImpostorComms)) {
						loverChatToggleText.enabled = true;
						LoverToggleButtonObject.SetActive(false);
						impostorChat = true;
					} else if (CustomRoles.IsLover(PlayerControl.LocalPlayer.PlayerId)) {
						loverChatToggleText.enabled = true;
						LoverToggleButtonObject.SetActive(false);
						impostorChat = false;
					} else {
						loverChatToggleText.enabled = false;
						LoverToggleButtonObject.SetActive(false);
					}
				}

				// Meetings, the exile screen and death hide both controls, overriding the role
				// checks above.
				if (MeetingHud.Instance != null || ExileController.Instance != null || (PlayerExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer) && PlayerExtensions.IsDead(PlayerControl.LocalPlayer))) {
					loverChatToggleText.enabled = false;
					LoverToggleButtonObject.SetActive(false);
				}

				if (loverChatToggleText != null) {
					if (MeetingHud.Instance != null || ExileController.Instance != null || (PlayerExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer) && PlayerExtensions.IsDead(PlayerControl.LocalPlayer))) {
						loverChatToggleText.gameObject.SetActive(false);
						return;
					} else {
						loverChatToggleText.gameObject.SetActive(true);
					}

					// The label follows the flag on every frame, so a click shows up on the next
					// Update.
					if (impostorChat) {
						loverChatToggleText.Color = new Color(1, 0, 0, 1);
						loverChatToggleText.Text = "Impostor Comms";
					} else{
						loverChatToggleText.Color = CustomRoles.Modifiers[ModifierType.Lovers].Color;
						loverChatToggleText.Text = "Lovers Chat";
					}
				}
			}
		}

		[HarmonyPatch(typeof(ChatController), nameof(ChatController.AddChat))]
		public static class AddChatHackPatch {
			/// <summary>
			/// Holds the sender's full name between Prefix and Postfix. Harmony runs the postfix
			/// even when the prefix skips AddChat, so the name is always restored.
			/// </summary>
			private static string tempPlayerName;
			public static bool Prefix(
				[HarmonyArgument(0)] PlayerControl pc,
				[HarmonyArgument(1)] ref string chatText) {
				tempPlayerName = PlayerExtensions.GetPlayerName(pc);
				// The bubble shows the sender's name without the role text while AddChat runs.
				PlayerExtensions.SetPlayerName(pc, PlayerExtensions.GetPlayerNameWithoutRole(pc));

				// Skip if the local player data does not exist or if it's a dead player
				if (!PlayerExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer) ||
				    MeetingHudPatches.InMeeting ||
				    PlayerExtensions.IsDead(pc) ||
				    !(PlayerExtensions.IsImpostor(pc) || CustomRoles.IsLover(pc.PlayerId))) return true;

				// Impostor chat and message with prefix
				if (PlayerExtensions.IsImpostor(PlayerControl.LocalPlayer) && CustomGameOptions.GetBoolFromReference(OptionReference.ImpostorComms) && chatText.StartsWith("!IMP")) {
					// Removes the 4-character prefix. For example "!IMPhi" becomes "hi" and is
					// shown as "<color=red>Impostor Comms: </color>hi".
					chatText = chatText.Remove(0, 4);
					chatText = "<color=red>Impostor Comms: </color>" + chatText;
					return true;
				}

				// Lover chat with prefix
				if (CustomRoles.IsLover(PlayerControl.LocalPlayer.PlayerId) && chatText.StartsWith("!LOV")) {
					chatText = chatText.Remove(0, 4);
					chatText = "<color=#FF5EDCFF>Lovers Chat: </color>"
						+ chatText;
					return true;
				}
				// A living impostor or lover sending outside a meeting, with no prefix this client
				// accepts, is hidden from this client.
				return false;
			}

			public static void Postfix(
				[HarmonyArgument(0)] PlayerControl pc) {
				PlayerExtensions.SetPlayerName(pc, tempPlayerName);
			}
		}

		[HarmonyPatch(typeof(ChatController), nameof(ChatController.SendChat))]
		public static class SendChatHackPatch {
			/// <summary>
			/// Runs before the text is sent, so the prefix goes out with the message and the
			/// AddChat patch on each client reads it.
			/// </summary>
			public static void Prefix(ChatController __instance) {
				// Skip if the local player data does not exist or if it's a dead player
				if (!PlayerExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer) ||
				    MeetingHudPatches.InMeeting ||
				    __instance.NBMAKCGBKEH < 3 ||
				    (!PlayerExtensions.IsImpostor(PlayerControl.LocalPlayer) && !CustomRoles.IsLover(PlayerControl.LocalPlayer.PlayerId)) ||
				    PlayerExtensions.IsDead(PlayerControl.LocalPlayer)) return;

				// Send regular or impostor chat
				if (impostorChat && CustomGameOptions.GetBoolFromReference(OptionReference.ImpostorComms)) {
					__instance.TextArea.text = "!IMP" + __instance.TextArea.text;
					return;
				}

				// Send regular or lover chat
				if (CustomRoles.IsLover(PlayerControl.LocalPlayer.PlayerId)) {
					__instance.TextArea.text = "!LOV" + __instance.TextArea.text;
				}
			}
		}
	}
}

namespace TownOfImpostors.Wrappers {
	public static class HatManagerPatches {

		[HarmonyPatch(typeof(HatManager), nameof(HatManager.GetHatById))]
		public static class GetHatByIdPatch {
			public static bool hatsLoaded = false;

			/// <summary>
			/// Makes a hat from an image file on disk. If reading fails, the error is logged and
			/// thrown again.
			/// </summary>
			private static HatBehaviour CreateOtherHat(
				string name,
				HatInfo hatInfo) {
				try {
					using var sr = new StreamReader(hatInfo.ImagePath);
					var hat = new HatBehaviour();

					// The 2x2 size is only a starting size; LoadImage replaces it with the image's
					// size.
					var tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
					var stream = sr.BaseStream;
					var data = new byte[stream.Length];
					stream.Read(data, 0, (int) stream.Length);
					LoadImage(tex, data, false);

					// A 400-pixel-wide image gets 300 pixels per unit, so the sprite is about 1.33
					// units wide. The pivot at (0.5, 0.8) sits near the top centre.
					var pixelsPerUnit = tex.width * 0.75f;
					hat.MainImage = Sprite.Create(
						tex,
						new Rect(
							0,
							0,
							tex.width,
							tex.height),
						new Vector2(0.5f, 0.8f),
						pixelsPerUnit: pixelsPerUnit);

					hat.name = name;
					// Order 98 sets these hats apart from the embedded ones, which use 99. The "+"
					// in ProductId comes before the name.
					hat.Order = 98;
					hat.ProductId = "+" + name;
					hat.InFront = hatInfo.InFront;
					hat.NoBounce = hatInfo.NoBounce;
					hat.ChipOffset = new Vector2(0f, 0.35f);
					return hat;
				}
				catch (IOException exception) {
					PluginLog.Log.LogError(exception.Message);
					throw;
				}
			}

			/// <summary>
			/// Same as CreateOtherHat, except the image comes from a resource embedded in the mod's
			/// assembly, named by ImagePath.
			/// </summary>
			private static HatBehaviour CreateMainHat(string name, HatInfo hatInfo) {
				var hat = new HatBehaviour();

				var tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
				var assembly = Assembly.GetExecutingAssembly();
				using var stream = assembly.GetManifestResourceStream(hatInfo.ImagePath);
				var data = Utils.ReadFully(stream);
				LoadImage(tex, data, false);

				float pixelsPerUnit = tex.width * .75f;
				hat.MainImage = Sprite.Create(tex,
					new Rect(0, 0, tex.width, tex.height),
					new Vector2(.5f, .8f),
					pixelsPerUnit: pixelsPerUnit);

				hat.name = name;
				hat.Order = 99;
				hat.ProductId = "+" + name;
				hat.InFront = hatInfo.InFront;
				hat.NoBounce = hatInfo.NoBounce;
				hat.ChipOffset = new Vector2(0f, 0.35f);
				return hat;
			}

			/// <summary>
			/// Adds all custom hats to AllHats the first time GetHatById is called, then lets the
			/// original method run.
			/// </summary>
			public static bool Prefix(HatManager __instance) {
				try {
					if (!hatsLoaded) {
						// The flag is set before any hat is built, so loading is tried only once,
						// even if it throws.
						hatsLoaded = true;
						List<string> mainHatNames = MainHats.Keys.ToList();
						List<string> otherHatNames = OtherHats.Keys.ToList();

						// Create main hats
						for (int i = 0; i < mainHatNames.Count; i++) {
							__instance.AllHats.Add(
								CreateMainHat(
									mainHatNames[i],
									MainHats[mainHatNames[i]]));
						}

						// Create other hats
						for (int i = 0; i < otherHatNames.Count; i++) {
							__instance.AllHats.Add(
								CreateOtherHat(
									otherHatNames[i],
									OtherHats[otherHatNames[i]]));
						}

						// Sorts in descending order of ProductId, because h2 is compared with h1.
						// For example "+b" ends up before "+a". The lambda is cast to the IL2CPP
						// Comparison type that the game's list requires.
						__instance.AllHats.Sort(
							(Il2CppSystem.Comparison<HatBehaviour>) new Func<HatBehaviour, HatBehaviour, int>(
								(h1, h2) =>
									h2.ProductId.CompareTo(h1.ProductId))); // Keep hats sorted
					}

					return true;
				}
				catch (Exception error) {
					PluginLog.Log.LogError(error);
					throw;
				}
			}
		}
	}
}

namespace TownOfImpostors.Workers {
	public static class GameDataPatches {
		// Treat Jester and Arsonist as impostors while the task counts are recomputed
		[HarmonyPatch(typeof(GameData), nameof(GameData.RecomputeTaskCounts))]
		public static class RecomputeTaskCountsPatch {
			/// <summary>
			/// Marks every Jester and Arsonist as impostor before the original recompute runs.
			/// Postfix clears the flag again, so the change lasts only for this call.
			/// </summary>
			public static void Prefix(GameData __instance) {
				for (var i = 0; i < __instance.AllPlayers.Count; i++) {
					if (__instance.AllPlayers[i] == null) continue;
					if (CustomRoles.IsJester(__instance.AllPlayers[i]
						.GetPlayerId())
						|| CustomRoles.IsArsonist(__instance.AllPlayers[i]
							.GetPlayerId()))
						__instance.AllPlayers[i].SetImpostor(true);
				}
			}
			public static void Postfix(GameData __instance) {
				for (int i = 0; i < __instance.AllPlayers.Count; i++) {
					if (__instance.AllPlayers[i] == null) continue;
					if (CustomRoles.IsJester(__instance.AllPlayers[i]
						.GetPlayerId())
						|| CustomRoles.IsArsonist(__instance.AllPlayers[i]
							.GetPlayerId()))
						__instance.AllPlayers[i].SetImpostor(false);
				}
			}
		}
	}

	public static class ConsolePatches {

		// Set the arsonist's douse count once the refuel stage is closed after refueling
		[HarmonyPatch(typeof(RefuelStage), nameof(RefuelStage.Close))]
		public static class RefuelStageClosePatch {
			public static void Prefix(RefuelStage __instance) {
				if (CustomGameOptions.GetBoolFromReference(OptionReference.ArsonistMustRefuel)) {
					if (CustomRoles.IsArsonist(PlayerControl.LocalPlayer.PlayerId)) {
						// DousesLeft is reset to the configured count only when KNAMGBIICAG is
						// true.
						if (__instance.KNAMGBIICAG) {
							ArsonistState.DousesLeft = CustomGameOptions.GetValueFromReference(OptionReference.ArsonistDouseCount);
						}
					}
				}
			}
		}

		// Open the refuel minigame for the Arsonist at gas can consoles ( if force to must refuel is enabled )
		[HarmonyPatch(typeof(Console), nameof(Console.Use))]
		public static class ConsoleUsePatch {
			/// <summary>
			/// Gas can consoles have three object names, one per map, and all three are handled
			/// here. The Arsonist gets a local refuel minigame instead of the normal Use, and false
			/// skips the original.
			/// </summary>
			public static bool Prefix(Console __instance) {
				if (CustomGameOptions.GetBoolFromReference(OptionReference.ArsonistMustRefuel)) {
					if (CustomRoles.IsArsonist(PlayerControl.LocalPlayer.PlayerId)) {
						if (__instance.gameObject.name == "gasCanConsole" || __instance.gameObject.name == "panel_gascan" || __instance.gameObject.name == "task_gas") {
							NormalPlayerTask taskPrefab = null;

							// Uses the FuelEngines task template, looking in the normal tasks
							// first and then in the long tasks.
							for (int i = 0; i < ShipStatus.Instance.NormalTasks.Count; i++) {
								if (ShipStatus.Instance.NormalTasks[i].TaskType == CBFIAGIGOFA.FuelEngines) {
									taskPrefab = ShipStatus.Instance.NormalTasks[i];
									break;
								}
							}

							if (taskPrefab == null) {
								for (int i = 0; i < ShipStatus.Instance.LongTasks.Count; i++) {
									if (ShipStatus.Instance.LongTasks[i].TaskType == CBFIAGIGOFA.FuelEngines) {
										taskPrefab = ShipStatus.Instance.LongTasks[i];
										break;
									}
								}
							}

							// The temporary task copy is set up with GJAPPOMNAIO(555u),
							// IAIHFLJJGNN with the local player, and Initialize before the
							// minigame is made from it.
							var task = UnityEngine.Object.Instantiate(taskPrefab, PlayerControl.LocalPlayer.transform);

							task.GJAPPOMNAIO(555u);

							task.IAIHFLJJGNN(PlayerControl.LocalPlayer);

							task.Initialize();

							var minigame = UnityEngine.Object.Instantiate(task.GetMinigamePrefab());
							minigame.transform.SetParent(Camera.main!.transform, false);
							// Parenting to the main camera at z -50 places the minigame in front
							// of the view.
							minigame.transform.localPosition = new Vector3(0, 0, -50f);
							minigame.Console = __instance;
							minigame.Begin(task);
							// Begin has already received the task, so the temporary task object is
							// destroyed right away.
							UnityEngine.Object.Destroy(task.gameObject);

							return false;
						}
					}
				}
				return true;
			}
		}

		// Let the Arsonist use gascans ( if force to must refuel is enabled ), and keep Jester and Arsonist off sabotage consoles (if fixing sabotages is disabled)
		[HarmonyPatch(typeof(Console), nameof(Console.CanUse))]
		public static class ConsoleCanUsePatch {
			public static bool Prefix(
				Console __instance,
				[HarmonyArgument(0)] GameData.OFKOJOKOOAK playerInfo,
				[HarmonyArgument(1)] out bool canUse,
				[HarmonyArgument(2)] out bool couldUse) {
				// Out parameters must be assigned on every path. Paths that return true let the
				// original CanUse decide.
				canUse = couldUse = false;
				var playerControl = playerInfo.GetPlayerControl();

				// Together the two checks block every console when JesterCanFixSabotages is off.
				// When it is on, they block consoles whose AllowImpostor is false.
				if (CustomRoles.IsJester(playerControl.PlayerId)) {
					if (!__instance.AllowImpostor && CustomGameOptions.GetBoolFromReference(OptionReference.JesterCanFixSabotages)) {
						couldUse = canUse = false;
						return false;
					}
					if (!CustomGameOptions.GetBoolFromReference(OptionReference.JesterCanFixSabotages)) {
						couldUse = canUse = false;
						return false;
					}
				}

				if (CustomRoles.IsArsonist(playerControl.PlayerId)) {
					if (CustomGameOptions.GetBoolFromReference(OptionReference.ArsonistMustRefuel)) {
						if (__instance.gameObject.name == "gasCanConsole"
							|| __instance.gameObject.name == "panel_gascan" || __instance.gameObject.name == "task_gas") {
							// couldUse is true for any gas can. canUse also needs the player
							// within usableDistance: at distance 0.8 with a usableDistance of 1,
							// it is true.
							var distance = float.MaxValue;
							couldUse = true;
							canUse = couldUse;
							if (canUse) {
								distance = Vector2.Distance(playerInfo.GetPlayerControl().GetTruePosition(),
									__instance.transform.position);
								canUse &= distance <= __instance.usableDistance;
							}

							return false;
						}
					}

					// The same two checks as for the Jester, using the Arsonist's option.
					if (!__instance.AllowImpostor && CustomGameOptions.GetBoolFromReference(OptionReference.ArsonistCanFixSabotages)) {
						couldUse = canUse = false;
						return false;
					}
					if (!CustomGameOptions.GetBoolFromReference(OptionReference.ArsonistCanFixSabotages)) {
						couldUse = canUse = false;
						return false;
					}
				}

				return true;
			}
		}
	}
}

namespace TownOfImpostors.Common {
	public static class ExilePatches {
		// Patch to fix jester's victory softlock
		[HarmonyPatch(typeof(ExileController), nameof(ExileController.Begin))]
		public static class ExileBeginPatch {
			/// <summary>
			/// Records a Jester win when KLHCDCKJHKC's player is a Jester; the Destroy patch below
			/// acts on it.
			/// </summary>
			public static void Postfix() {
				// Check if ejected player is a jester
				if (ExileController.Instance?.KLHCDCKJHKC != null &&
				    CustomRoles.IsJester(
					    ExileController.Instance.KLHCDCKJHKC.GetPlayerId()))
					JesterState.JesterWon = true;
			}
		}

		// Change game state on continue usage
		[HarmonyPatch(typeof(UnityEngine.Object), nameof(UnityEngine.Object.Destroy), new Type[] { typeof(UnityEngine.Object) })]
		public static class ExileDestroyPatch {
			// Patches every call to Object.Destroy and returns at once unless the object is the
			// exile controller's GameObject.
			public static void Prefix(UnityEngine.Object obj) {
				// We check for player exile end there
				if (ExileController.Instance == null ||
					obj != ExileController.Instance.gameObject) return;

				if (!JesterState.JesterWon) return;

				// Jesters are revived, marked alive and flagged impostor. Every other player is
				// marked dead by exile and has the impostor flag cleared.
				for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++) {
					if (PlayerControl.AllPlayerControls[i] != null) {
						if (CustomRoles.IsJester(PlayerControl.AllPlayerControls[i].PlayerId)) {
							PlayerControl.AllPlayerControls[i].Revive();
							PlayerControl.AllPlayerControls[i].SetDead(false);
							PlayerControl.AllPlayerControls[i].SetImpostor(true);
						} else {
							PlayerControl.AllPlayerControls[i].RemoveInfected();
							PlayerControl.AllPlayerControls[i].Die(KAPJFCMEBJE.Exile);
							PlayerControl.AllPlayerControls[i].SetDead(true);
							PlayerControl.AllPlayerControls[i].SetImpostor(false);
						}
					}
				}
			}
		}

		// Update text for special roles
		[HarmonyPatch(typeof(TranslationController), nameof(TranslationController.GetString), new Type[]{ typeof(StringNames), typeof(Il2CppReferenceArray<Il2CppSystem.Object>)})]
		public static class ExileTextPatch {
			// Runs after every GetString lookup while the option is on and KLHCDCKJHKC is set, not
			// only for exile strings.
			public static void Postfix(ref string __result, [HarmonyArgument(0)] StringNames stringName) {
				if(CustomGameOptions.GetBoolFromReference(OptionReference.CustomRoleOnEject)) {
					if (ExileController.Instance == null || ExileController.Instance.KLHCDCKJHKC == null) { return; }

					switch (stringName)
					{
						case StringNames.ExileTextPN:
						case StringNames.ExileTextSN:
							var roleKeys = CustomRoles.Roles.Keys.ToList();
							// Each custom role that holds the player overwrites the result, so if
							// several roles match, the last key wins.
							for (int i = 0; i < roleKeys.Count; i++) {
								CustomRoles.RoleEntry roleEntry = null;
								if (CustomRoles.Roles.TryGetValue(roleKeys[i], out roleEntry)) {
									if (roleEntry.PlayerIds.Contains(ExileController.Instance.KLHCDCKJHKC.GetPlayerId())) {
										__result = ExileController.Instance.KLHCDCKJHKC.GetPlayerNameWithoutRole() + roleEntry.Info.ExileText;
									}
								}
							}
							break;
						case StringNames.ImpostorsRemainP:
						case StringNames.ImpostorsRemainS:
							// A Jester's exile shows no remaining-impostors line.
							if (CustomRoles.IsJester(ExileController.Instance.KLHCDCKJHKC.GetPlayerId()))
								__result = "";
							break;
					}

					// Crewmate and Impostor use their own info entries; any other role is looked
					// up in CustomRoles.Roles.
					Role exiledRole = CustomRoles.GetRole(ExileController.Instance.KLHCDCKJHKC.GetPlayerId());
					string roleName = "";
					if (exiledRole == Role.Crewmate) {
						roleName = CustomRoles.CrewmateInfo.Name;
					} else if (exiledRole == Role.Impostor) {
						roleName = CustomRoles.ImpostorInfo.Name;
					} else {
						roleName = CustomRoles.Roles[CustomRoles.GetRole(ExileController.Instance.KLHCDCKJHKC.GetPlayerId())].Info.Name;
					}

					// This runs for every string while an exiled player is set, removing the
					// line with the exiled role's name from any string that contains it.
					__result = __result.Replace("\n" + roleName, "");
				}
			}
		}
	}

	public static class NoShadowPatches {
		public static Transform m_Info;

		[HarmonyPatch(typeof(NoShadowBehaviour), nameof(NoShadowBehaviour.LateUpdate))]
		public static class NoShadowLateUpdatePatch {
			public static void Postfix(NoShadowBehaviour __instance) {
			}
		}
	}
}

namespace TownOfImpostors.Workers {
	public static class PlayerTabPatches {
		// Shrink the color chips in the player tab
		[HarmonyPatch(typeof(PlayerTab), nameof(PlayerTab.OnEnable))]
		public static class PlayerTabEnablePatch {
			/// <summary>
			/// Each chip's current scale is multiplied by 0.7 whenever the tab is enabled, so a
			/// scale of 1 becomes 0.7.
			/// </summary>
			public static void Postfix(PlayerTab __instance) {
				for (int i = 0; i < __instance.ColorChips.Count; i++) {
					ColorChip colorChip = __instance.ColorChips.ToArray()[i];
					colorChip.transform.localScale *= 0.7f;
				}
			}
		}
	}
}
