/*
 * Harmony patches that put the entries of CustomGameOptions.Options into the game's settings menu,
 * show their values in the patched HUD text, and carry them through the game's settings serialize
 * and deserialize methods. The menu Start postfix clones existing rows for each section header and
 * option, places them below the game's rows and appends them to the menu's IGFJIPMAJHF list, which
 * the Update and bookmark code then read. OnValueChanged writes widget edits back into Options on
 * the host and resyncs them, while the serialize postfix appends each value as a byte and the
 * deserialize postfixes read them back in the same order. The static fields below are shared by
 * all nested patches and are reset on each menu Start.
 */
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TownOfImpostors.Common;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;
using UnhollowerBaseLib;
using UnityEngine;
using UnityEngine.UI;

namespace TownOfImpostors.Wrappers
{
	/// <summary>
	/// Static fields here are shared by every nested patch, so they hold state across menu
	/// openings.
	/// </summary>
	static class GameOptionsPatches
	{
		/// <summary>
		/// Row counter for cloned rows since the last Start postfix; each Add method increments it
		/// before placing, so the first row sits at -7.85 - 0.5 = -8.35 and the second at -8.85.
		/// </summary>
		private static int _optionIndex = 0;
		/// <summary>
		/// Cached once by the HUD prefix; its scale is set only on the first successful find.
		/// </summary>
		public static TextRenderer GameSettingsText = null;
		/// <summary>
		/// Set in the Start postfix; read by the Update postfix for its bounds and by
		/// ScrollerSnapTo.
		/// </summary>
		public static Scroller OptionsScroller = null;
		/// <summary>
		/// Taken from "GameTab-Background" in the Start postfix and used as the bookmark strip's
		/// sprite; stays null if that object is not found.
		/// </summary>
		public static Sprite TabBackgroundSprite = null;
		/// <summary>
		/// Widgets paired with their Reference so the binary deserialize postfix can push new
		/// values into them; headers are not stored here.
		/// </summary>
		private static List<CustomOptionWidget> customOptions = new List<CustomOptionWidget>();
		/// <summary>
		/// Every cloned row, headers included, in creation order; appended to IGFJIPMAJHF at the
		/// end of the Start postfix.
		/// </summary>
		private static List<OptionBehaviour> addedOptions = new List<OptionBehaviour>();

		/// <summary>
		/// Links a menu widget to the option Reference it edits.
		/// </summary>
		public class CustomOptionWidget
		{
			public OptionBehaviour Option;
			public OptionReference Reference;
		}


		[HarmonyPatch(typeof(TranslationController), "GetString", new Type[] { typeof(StringNames), typeof(Il2CppReferenceArray<Il2CppSystem.Object>) })]
		private static class TranslationPatch
		{
			// Returns false to skip the game's lookup when the id belongs to an option or a
			// section, so the game never resolves these ids itself. Option ids map to
			// Title. Section ids map to the enum name of Section. Any other id
			// falls through to the game.
			public static bool Prefix([HarmonyArgument(0)] StringNames stringName, ref string __result)
			{
				// Options are searched before Tabs, so an id that matches both an option Reference
				// and a Section resolves to the option's Title. The Add methods and OnEnable
				// prefixes also call this Prefix directly; for an id matching neither,
				// translatedTitle stays the empty string they passed in.
				for (int i = 0; i < CustomGameOptions.Options.Length; i++)
				{
					if (stringName == (StringNames)CustomGameOptions.Options[i].Reference)
					{
						__result = CustomGameOptions.Options[i].Title;
						return false;
					}
				}
				for (int i = 0; i < CustomGameOptions.Tabs.Length; i++)
				{
					if (stringName == (StringNames)CustomGameOptions.Tabs[i].Section)
					{
						__result = CustomGameOptions.Tabs[i].Section.ToString();
						return false;
					}
				}
				return true;
			}
		}


		/// <summary>
		/// Disables the PassiveButton on the "Background" child after Start; when there is no such
		/// child, nothing changes.
		/// </summary>
		[HarmonyPatch(typeof(CustomPlayerMenu), nameof(CustomPlayerMenu.Start))]
		private class CustomPlayerMenuStartPatch
		{
			public static void Postfix(CustomPlayerMenu __instance)
			{
				var background = __instance.transform.FindChild("Background");
				if (background != null)
				{
					background.GetComponent<PassiveButton>().enabled = false;
				}
			}
		}


		[HarmonyPatch(typeof(GameOptionsMenu), nameof(GameOptionsMenu.Update))]
		private class GameOptionsMenuUpdatePatch
		{
			public static void Postfix(GameOptionsMenu __instance)
			{
				if (!VersionText.HasReactorText)
				{
					// Runs every frame and sets the scroll limit to half a unit per row, matching
					// the 0.5 spacing of cloned rows; for example, 40 rows give a maximum of 20.
					// It is skipped when VersionText.HasReactorText is true or no scroller was
					// found.
					if (OptionsScroller) OptionsScroller.YBounds.max = __instance.IGFJIPMAJHF.Count * 0.5f;
				}
			}
		}


		[HarmonyPatch(typeof(GameOptionsMenu), nameof(GameOptionsMenu.Start))]
		public static class GameOptionsMenuStartPatch
		{
			/// <summary>
			/// Handler for every cloned number, percentage and toggle row. It returns early unless
			/// a client instance exists and the local client is the host. It stores the first
			/// Options entry whose Reference matches the widget's Title: toggles as 0 or 1, other
			/// types as GetInt. Convert.ToByte throws OverflowException for values outside 0 to
			/// 255. Settings are resynced even when no entry matched.
			/// </summary>
			public static void OnValueChanged(OptionBehaviour option)
			{
				if (!AmongUsClient.Instance || AmongUsClient.Instance.HostId != AmongUsClient.Instance.ClientId) return;

				for (int i = 0; i < CustomGameOptions.Options.Length; i++)
				{
					if (option.Title == (StringNames)CustomGameOptions.Options[i].Reference)
					{
						if (CustomGameOptions.Options[i].OptionType == Composer.OptionType.Toggle)
							CustomGameOptions.Options[i].Value = Convert.ToByte(option.GetBool());
						else
							CustomGameOptions.Options[i].Value = Convert.ToByte(option.GetInt());
						break;
					}
				}
				var player = PlayerControl.LocalPlayer;
				if (player != null)
				{
					player.RpcSyncSettings(PlayerControl.GameOptions);
				}
			}


			/// <summary>
			/// Builds the custom rows below the game's own rows. Each section not flagged
			/// IsOverviewTab gets a header, then one row per option whose Section equals
			/// that section. _optionIndex and the lists are reset first because Start runs again
			/// each time the menu is created.
			/// </summary>
			public static void Postfix(ref GameOptionsMenu __instance)
			{
				// Looked up by name in the scene; when the object or its renderer is missing,
				// TabBackgroundSprite keeps its previous value or becomes null.
				var tabBackground = GameObject.Find("GameTab-Background");
				if (tabBackground != null)
				{
					TabBackgroundSprite = tabBackground.GetComponent<SpriteRenderer>()?.sprite;
				}

				OptionsScroller = __instance.GetComponentInParent<Scroller>();
				// Reset before building because Start runs again each time the menu is created;
				// otherwise row positions would keep growing and the lists would hold stale
				// widgets.
				_optionIndex = 0;
				customOptions.Clear();
				addedOptions.Clear();
				// Headers follow Tabs order, and within a section rows follow Options order. An
				// option whose type is none of the four handled cases gets no row and no counter
				// step.
				for (int i = 0; i < CustomGameOptions.Tabs.Length; ++i)
				{
					if (CustomGameOptions.Tabs[i].IsOverviewTab) continue;


					// The header's title id is the Section value cast to StringNames, which is how
					// TranslationPatch, ToggleOptionOnEnablePatch and CreateBookmarks recognise
					// header rows.
					AddHeader(ref __instance, CustomGameOptions.Tabs[i].Section.ToString(), CustomGameOptions.Tabs[i].HexColor, (StringNames)CustomGameOptions.Tabs[i].Section);

					for (int j = 0; j < CustomGameOptions.Options.Length; ++j)
					{
						if (CustomGameOptions.Options[j].Section == CustomGameOptions.Tabs[i].Section)
						{
							switch (CustomGameOptions.Options[j].OptionType)
							{
								case Composer.OptionType.Number:
									customOptions.Add(new CustomOptionWidget { Option = AddNumberOption(ref __instance, (StringNames)CustomGameOptions.Options[j].Reference, CustomGameOptions.Options[j].Value, CustomGameOptions.Options[j].MinValue, CustomGameOptions.Options[j].MaxValue), Reference = CustomGameOptions.Options[j].Reference });
									break;
								case Composer.OptionType.Percentage:
									customOptions.Add(new CustomOptionWidget { Option = AddPercentageOption(ref __instance, (StringNames)CustomGameOptions.Options[j].Reference, CustomGameOptions.Options[j].Value), Reference = CustomGameOptions.Options[j].Reference });
									break;
								case Composer.OptionType.NumberCD:
									customOptions.Add(new CustomOptionWidget { Option = AddTimerNumberOption(ref __instance, (StringNames)CustomGameOptions.Options[j].Reference, CustomGameOptions.Options[j].Value, CustomGameOptions.Options[j].MinValue, CustomGameOptions.Options[j].MaxValue, CustomGameOptions.Options[j].Increment), Reference = CustomGameOptions.Options[j].Reference });
									break;
								case Composer.OptionType.Toggle:
									customOptions.Add(new CustomOptionWidget { Option = AddToggleOption(ref __instance, (StringNames)CustomGameOptions.Options[j].Reference, CustomGameOptions.Options[j].Value), Reference = CustomGameOptions.Options[j].Reference });
									break;
							}
						}
					}
				}

				// Includes inactive toggles. Any inactive one is switched on with its
				// PassiveButton disabled. Every toggle's collider is narrowed to 0.5 wide and
				// shifted 1.6 to the right, keeping its height.
				var checkboxes = __instance.GetComponentsInChildren<ToggleOption>(true);
				for (int i = 0; i < checkboxes.Length; ++i)
				{
					if (!checkboxes[i].gameObject.activeSelf)
					{
						checkboxes[i].gameObject.SetActive(true);
						checkboxes[i].GetComponentInChildren<PassiveButton>().enabled = false;
					}
					var box = checkboxes[i].gameObject.GetComponent<BoxCollider2D>();
					if (box != null)
					{
						box.size = new Vector2(0.5f, box.size.y);
						box.offset = new Vector2(1.6f, 0);
					}
				}

				// The game's rows come first, then the cloned rows in creation order.
				// CreateBookmarks must run after this assignment, because it finds each section's
				// header by scanning this list; before it, no header is found and every bookmark
				// would scroll to 0.
				var allOptions = __instance.IGFJIPMAJHF.ToArray().Concat(addedOptions).ToArray();
				__instance.IGFJIPMAJHF = allOptions;
				CreateBookmarks(__instance);
			}

			public static void CreateBookmarks(GameOptionsMenu menu)
			{
				// The strip is parented to the menu, then moved to the menu's grandparent with
				// worldPositionStays false, so the local position and scale below are relative to
				// that grandparent.
				var bookmarkBackground = new GameObject("GameOptionsBookmarkBackground");
				bookmarkBackground.transform.SetParent(menu.transform, false);
				var background = bookmarkBackground.AddComponent<SpriteRenderer>();
				bookmarkBackground.transform.SetParent(bookmarkBackground.transform.parent.parent, false);
				bookmarkBackground.layer = 5;
				bookmarkBackground.transform.localPosition = new Vector3(3.15f, 0f, 0f);
				bookmarkBackground.transform.localScale = new Vector3(2.2f, 9f, 0f);
				background.sprite = GameOptionsPatches.TabBackgroundSprite;
				bookmarkBackground.gameObject.SetActive(true);

				// Bookmark labels reuse the ping tracker's font and material.
				var pingTracker = UnityEngine.Object.FindObjectOfType<PingTracker>();
				var pingText = pingTracker.GetComponent<TextRenderer>();
				var pingMeshRenderer = pingTracker.GetComponent<MeshRenderer>();
				// Each bookmark placed moves the next one 0.2 lower: y = 1.3, 1.1, 0.9 and so on.
				int activeBookmarks = 0;
				for (int i = 0; i < CustomGameOptions.Tabs.Length; ++i)
				{
					// Sections flagged IsOverviewTab get no bookmark, except Settings. Settings
					// always scrolls to the top, at position 0.
					if (CustomGameOptions.Tabs[i].IsOverviewTab && CustomGameOptions.Tabs[i].Section != OptionSection.Settings) continue;

					var bookmark = new GameObject(CustomGameOptions.Tabs[i].Section.ToString() + "_bookmark");
					bookmark.transform.SetParent(menu.transform, false);
					var button = bookmark.AddComponent<ButtonBehavior>();
					var collider = bookmark.AddComponent<BoxCollider2D>();
					var bookmarkText = new GameObject(CustomGameOptions.Tabs[i].Section.ToString() + "_bookmark_text");
					bookmarkText.transform.SetParent(bookmark.transform, false);
					bookmarkText.layer = 5;
					bookmarkText.transform.position += new Vector3(0f, 0.1f, 0f);
					var textDisplay = bookmarkText.AddComponent<TextRenderer>();
					var mesh = bookmarkText.GetComponent<MeshRenderer>();
					mesh.material = pingMeshRenderer.material;
					textDisplay.FontData = pingText.FontData;
					textDisplay.Text = CustomGameOptions.Tabs[i].Section.ToString();
					textDisplay.Color = CustomGameOptions.Tabs[i].Color;
					textDisplay.scale = 0.5f;
					textDisplay.scaleToFit = true;
					textDisplay.maxWidth = 0.6f;
					// Moved to the menu's grandparent after setup, again keeping local values, so
					// bookmarks sit beside the scroll area in the same space as the background
					// strip.
					bookmark.transform.SetParent(bookmark.transform.parent.parent, false);
					bookmark.transform.localPosition = new Vector3(2.8f, 1.3f - 0.2f * activeBookmarks, 0f);
					activeBookmarks += 1;
					collider.isTrigger = true;
					collider.size = new Vector2(0.7f, 0.25f);
					collider.offset = new Vector2(0.2f, 0f);
					bookmark.layer = 5;
					button.OnClick = new Button.ButtonClickedEvent();

					// For other sections, the target is the header's index in IGFJIPMAJHF times
					// 0.5; if several rows match, the last one wins, and if none match it stays 0.
					// For example, a header at index 30 gives 15.
					float scrollPosition = 0f;
					if (CustomGameOptions.Tabs[i].Section == OptionSection.Settings)
					{
						scrollPosition = 0f;
					}
					else
					{
						for (int j = 0; j < menu.IGFJIPMAJHF.Count; j++)
						{
							if ((menu.IGFJIPMAJHF)[j].Title == (StringNames)CustomGameOptions.Tabs[i].Section)
							{
								scrollPosition = j * 0.5f;
							}
						}
					}

					// scrollPosition is declared inside the loop, so each listener captures its
					// own value rather than the last tab's.
					button.OnClick.AddListener((Action)(() => ScrollerSnapTo(scrollPosition)));
					button.OnEnable();
					bookmark.gameObject.SetActive(true);
				}
			}

			/// <summary>
			/// Moves the scroller's inner transform to the given y, keeping x and z; it does not
			/// clamp to YBounds, and it does nothing when no scroller is set.
			/// </summary>
			public static void ScrollerSnapTo(float position)
			{
				if (OptionsScroller != null)
				{
					OptionsScroller.Inner.localPosition = new Vector3(
						OptionsScroller.Inner.localPosition.x,
						position,
						OptionsScroller.Inner.localPosition.z
					);
				}
			}

			/// <summary>
			/// Adds a spacer row: a clone of the GameKillCooldown number row with its second and
			/// third children hidden and a blank title. It takes a row slot and goes into
			/// addedOptions but not customOptions.
			/// </summary>
			public static void AddEmpty(ref GameOptionsMenu menu)
			{
				_optionIndex++;
				var option = UnityEngine.Object.Instantiate(menu.GetComponentsInChildren<NumberOption>(true).Where((NumberOption x) => x.Title == StringNames.GameKillCooldown).ToList().First(), menu.transform);
				option.transform.localPosition = new Vector3(option.transform.localPosition.x, -7.85f - 0.5f * _optionIndex, option.transform.localPosition.z);
				option.transform.GetChild(1).gameObject.SetActive(false);
				option.transform.GetChild(2).gameObject.SetActive(false);
				option.TitleText.Text = "";
				addedOptions.Add(option);
			}

			/// <summary>
			/// Clones the toggle whose Title is (StringNames)275. Its OnValueChanged does nothing,
			/// so clicking a header stores no value.
			/// </summary>
			public static void AddHeader(ref GameOptionsMenu menu, string headerTitle, string hexColor, StringNames title)
			{
				_optionIndex++;
				var option = UnityEngine.Object.Instantiate(menu.GetComponentsInChildren<ToggleOption>(true).Where((ToggleOption x) => x.Title == (StringNames)275).ToList().First(), menu.transform);
				// Captured before any change: when the template was inactive, the clone is
				// activated here with its button disabled, like the checkbox pass in the Start
				// postfix.
				var wasActive = option.gameObject.activeSelf;

				if (option != null)
				{
					option.OnValueChanged = (Il2CppSystem.Action<OptionBehaviour>)new Action<OptionBehaviour>((changedOption) => { });
					option.transform.localPosition = new Vector3(option.transform.localPosition.x, -7.85f - 0.5f * _optionIndex, option.transform.localPosition.z);
					option.transform.GetChild(1).gameObject.SetActive(false);
					option.transform.GetChild(2).gameObject.SetActive(false);
					if (!wasActive)
					{
						option.GetComponentInChildren<PassiveButton>().enabled = false;
						option.gameObject.SetActive(true);
					}
					option.Title = title;
					// The colour tag opens the header text in the section's colour, and FFFFFFFF
					// switches back to white afterwards.
					option.TitleText.Text = string.Format("[{0}]{1}[FFFFFFFF]", hexColor, headerTitle);
				}
				addedOptions.Add(option);
			}

			/// <summary>
			/// Number row fixed to 0 to 100 in steps of 5, cloned from the GameKillCooldown row.
			/// </summary>
			public static OptionBehaviour AddPercentageOption(ref GameOptionsMenu menu, StringNames title, int value)
			{
				_optionIndex++;
				var option = UnityEngine.Object.Instantiate(menu.GetComponentsInChildren<NumberOption>(true).Where((NumberOption x) => x.Title == StringNames.GameKillCooldown).ToList().First(), menu.transform);
				if (option != null)
				{
					option.OnValueChanged = (Il2CppSystem.Action<OptionBehaviour>)new Action<OptionBehaviour>(OnValueChanged);
					option.transform.localPosition = new Vector3(option.transform.localPosition.x, -7.85f - 0.5f * _optionIndex, option.transform.localPosition.z);
					option.Title = title;
					option.Value = value;
					option.ValidRange.min = 0f;
					option.ValidRange.max = 100f;
					option.Increment = 5f;
					string translatedTitle = "";
					// The Title set above is used to look up the display text, so the title must
					// be assigned first.
					TranslationPatch.Prefix(option.Title, ref translatedTitle);
					option.TitleText.Text = translatedTitle;
					option.gameObject.AddComponent<OptionBehaviour>();
				}
				addedOptions.Add(option);
				return option;
			}

			/// <summary>
			/// Uses the caller's range but sets no Increment, so the step is whatever the
			/// GameKillCooldown template has.
			/// </summary>
			public static OptionBehaviour AddNumberOption(ref GameOptionsMenu menu, StringNames title, int value, float minValue, float maxValue)
			{
				_optionIndex++;
				var option = UnityEngine.Object.Instantiate(menu.GetComponentsInChildren<NumberOption>(true).Where((NumberOption x) => x.Title == StringNames.GameKillCooldown).ToList().First(), menu.transform);
				if (option != null)
				{
					option.OnValueChanged = (Il2CppSystem.Action<OptionBehaviour>)new Action<OptionBehaviour>(OnValueChanged);
					option.transform.localPosition = new Vector3(option.transform.localPosition.x, -7.85f - 0.5f * _optionIndex, option.transform.localPosition.z);
					option.Title = title;
					option.Value = value;
					option.ValidRange.min = minValue;
					option.ValidRange.max = maxValue;
					string translatedTitle = "";
					TranslationPatch.Prefix(option.Title, ref translatedTitle);
					option.TitleText.Text = translatedTitle;
					option.gameObject.AddComponent<OptionBehaviour>();
				}
				addedOptions.Add(option);
				return option;
			}

			/// <summary>
			/// Cloned from the GameKillDistance row instead, with range and Increment taken from
			/// the option.
			/// </summary>
			public static OptionBehaviour AddTimerNumberOption(ref GameOptionsMenu menu, StringNames title, int value, float minValue, float maxValue, float increments)
			{
				_optionIndex++;
				var option = UnityEngine.Object.Instantiate(menu.GetComponentsInChildren<NumberOption>(true).Where((NumberOption x) => x.Title == StringNames.GameKillDistance).ToList().First(), menu.transform);
				if (option)
				{
					option.OnValueChanged = (Il2CppSystem.Action<OptionBehaviour>)new Action<OptionBehaviour>(OnValueChanged);
					option.transform.localPosition = new Vector3(option.transform.localPosition.x, -7.85f - 0.5f * _optionIndex, option.transform.localPosition.z);
					option.Title = title;
					option.Value = value;
					option.ValidRange.min = minValue;
					option.ValidRange.max = maxValue;
					option.Increment = increments;
					string translatedTitle = "";
					TranslationPatch.Prefix(option.Title, ref translatedTitle);
					option.TitleText.Text = translatedTitle;
					option.gameObject.AddComponent<OptionBehaviour>();
				}
				addedOptions.Add(option);
				return option;
			}

			/// <summary>
			/// The check mark is on only when value is exactly 1; any other byte shows unchecked,
			/// and the HUD "On" text uses the same rule.
			/// </summary>
			public static OptionBehaviour AddToggleOption(ref GameOptionsMenu menu, StringNames title, int value)
			{
				_optionIndex++;
				var option = UnityEngine.Object.Instantiate(menu.GetComponentsInChildren<ToggleOption>(true).Where((ToggleOption x) => x.Title == (StringNames)275).ToList().First(), menu.transform);
				var wasActive = option.gameObject.activeSelf;
				if (option != null)
				{
					option.OnValueChanged = (Il2CppSystem.Action<OptionBehaviour>)new Action<OptionBehaviour>(OnValueChanged);
					option.transform.localPosition = new Vector3(option.transform.localPosition.x, -7.85f - 0.5f * _optionIndex, option.transform.localPosition.z);
					option.Title = title;
					option.CheckMark.enabled = (value == 1 ? true : false);
					string translatedTitle = "";
					TranslationPatch.Prefix(option.Title, ref translatedTitle);
					option.TitleText.Text = translatedTitle;
					option.gameObject.AddComponent<OptionBehaviour>();
					if (!wasActive)
					{
						option.GetComponentInChildren<PassiveButton>().enabled = false;
						option.gameObject.SetActive(true);
					}
				}
				addedOptions.Add(option);
				return option;
			}
		}

		[HarmonyPatch(typeof(GameSettingMenu), nameof(GameSettingMenu.OnEnable))]
		static class GameSettingMenuOnEnablePatch
		{
			static void Prefix(ref GameSettingMenu __instance)
			{
				// Replaced with an empty array before the game's OnEnable reads it.
				__instance.HideForOnline = new Il2CppReferenceArray<Transform>(0);
			}
		}

		[HarmonyPatch(typeof(NumberOption), nameof(NumberOption.OnEnable))]
		static class NumberOptionOnEnablePatch
		{
			static bool Prefix(ref NumberOption __instance)
			{
				// For a row whose Title is a custom option Reference, this restores its text,
				// handler and stored value, then returns false so the game's own OnEnable is
				// skipped; other rows run normally.
				for (int i = 0; i < CustomGameOptions.Options.Length; i++)
				{
					if (__instance.Title == (StringNames)CustomGameOptions.Options[i].Reference)
					{
						string translatedTitle = "";
						TranslationPatch.Prefix(__instance.Title, ref translatedTitle);
						__instance.TitleText.Text = translatedTitle;
						__instance.OnValueChanged = (Il2CppSystem.Action<OptionBehaviour>)new Action<OptionBehaviour>(GameOptionsMenuStartPatch.OnValueChanged);
						__instance.Value = CustomGameOptions.Options[i].Value;
						__instance.enabled = true;
						return false;
					}
				}
				return true;
			}
		}

		[HarmonyPatch(typeof(ToggleOption), nameof(ToggleOption.OnEnable))]
		static class ToggleOptionOnEnablePatch
		{
			static bool Prefix(ref ToggleOption __instance)
			{
				// Custom toggles are reinitialised as in the number patch, with the check mark
				// shown only for a stored value of 1.
				for (int i = 0; i < CustomGameOptions.Options.Length; i++)
				{
					if (__instance.Title == (StringNames)CustomGameOptions.Options[i].Reference)
					{
						string translatedTitle = "";
						TranslationPatch.Prefix(__instance.Title, ref translatedTitle);
						__instance.TitleText.Text = translatedTitle;
						__instance.CheckMark.enabled = (CustomGameOptions.Options[i].Value == 1 ? true : false);
						__instance.OnValueChanged = (Il2CppSystem.Action<OptionBehaviour>)new Action<OptionBehaviour>(GameOptionsMenuStartPatch.OnValueChanged);
						__instance.enabled = true;
						return false;
					}
				}

				// Header rows get their coloured text back and also skip the game's OnEnable.
				// Their handler is not touched, so the empty one set by AddHeader stays.
				for (int i = 0; i < CustomGameOptions.Tabs.Length; i++)
				{
					if (__instance.Title == (StringNames)CustomGameOptions.Tabs[i].Section)
					{
						__instance.TitleText.Text = string.Format("[{0}]{1}[FFFFFFFF]", CustomGameOptions.Tabs[i].HexColor, CustomGameOptions.Tabs[i].Section.ToString());
						return false;
					}
				}
				return true;
			}
		}

		[HarmonyPatch(typeof(IGDMNKLDEPI), nameof(IGDMNKLDEPI.PGDIEOCAHEK))]
		static class GameOptionsToHudStringPatch
		{
			static void Prefix()
			{
				// Runs before the string is built; it looks up and rescales the "GameSettings"
				// text only while it is not yet cached and HasReactorText is false.
				if (!VersionText.HasReactorText)
				{
					if (GameSettingsText == null)
					{
						var gameSettings = GameObject.Find("GameSettings");
						if (gameSettings != null)
						{
							GameSettingsText = gameSettings.GetComponent<TextRenderer>();
							GameSettingsText.scale = 0.6f;
							GameSettingsText.RefreshMesh();
						}
					}
				}
			}

			/// <summary>
			/// HudPage selects the page. Page 0 shows the game's text under a title.
			/// Page 1 lists spawn chances. Any other page lists each section whose Page
			/// equals that page number.
			/// </summary>
			static void Postfix(ref string __result)
			{
				// Each branch writes a title line with the page counter, for example "(2/5)" for
				// HudPage 2 and MaxHudPage 5, and the whole result is replaced. Only page 0 keeps
				// the game's own text.
				StringBuilder builder;
				if (CustomGameOptions.HudPage == 0)
				{
					builder = new StringBuilder();
					builder.AppendLine(string.Format("[FFA500FF]{0} ({1}/{2})[FFFFFFFF]", "Town Of Impostors", CustomGameOptions.HudPage, CustomGameOptions.MaxHudPage));
					builder.AppendLine(__result);
				}
				else if (CustomGameOptions.HudPage == 1)
				{
					builder = new StringBuilder();
					builder.AppendLine(string.Format("[FFA500FF]{0} ({1}/{2})[FFFFFFFF]", "Town Of Impostors", CustomGameOptions.HudPage, CustomGameOptions.MaxHudPage));
					builder.AppendLine();
					builder.AppendLine(string.Format("Crewmates:"));
					for (int i = 0; i < CustomGameOptions.Tabs.Length; i++)
					{
						// Crewmates are sections whose RoleInfo.IsCrewmate is true, and
						// Neutral are those where it is false. Sections with a null RoleInfo,
						// or flagged IsOverviewTab or IsModifierTab, are left out of both lists.
						if (CustomGameOptions.Tabs[i].IsOverviewTab || CustomGameOptions.Tabs[i].IsModifierTab || CustomGameOptions.Tabs[i].RoleInfo == null || !CustomGameOptions.Tabs[i].RoleInfo.IsCrewmate) continue;

						for (int j = 0; j < CustomGameOptions.Options.Length; j++)
						{
							if (CustomGameOptions.Options[j].Section == CustomGameOptions.Tabs[i].Section)
							{
								// An option whose Title starts with "%" is read as a chance, and
								// the next entry in Options as its maximum, so that pair must be
								// adjacent. For example, values 30 and 2 print "30% (Max: 2)".
								if (CustomGameOptions.Options[j].Title.StartsWith("%"))
								{
									builder.AppendLine(string.Format("[{0}]{1}[FFFFFFFF]: ", CustomGameOptions.Tabs[i].HexColor, CustomGameOptions.Tabs[i].Section) + string.Format("{0}% (Max: {1})", CustomGameOptions.Options[j].Value, CustomGameOptions.Options[j + 1].Value));
								}
							}
						}
					}
					builder.AppendLine();
					builder.AppendLine(string.Format("Neutral:"));
					for (int i = 0; i < CustomGameOptions.Tabs.Length; i++)
					{
						if (CustomGameOptions.Tabs[i].IsOverviewTab || CustomGameOptions.Tabs[i].IsModifierTab || CustomGameOptions.Tabs[i].RoleInfo == null || CustomGameOptions.Tabs[i].RoleInfo.IsCrewmate) continue;

						for (int j = 0; j < CustomGameOptions.Options.Length; j++)
						{
							if (CustomGameOptions.Options[j].Section == CustomGameOptions.Tabs[i].Section)
							{
								if (CustomGameOptions.Options[j].Title.StartsWith("%"))
								{
									builder.AppendLine(string.Format("[{0}]{1}[FFFFFFFF]: ", CustomGameOptions.Tabs[i].HexColor, CustomGameOptions.Tabs[i].Section) + string.Format("{0}% (Max: {1})", CustomGameOptions.Options[j].Value, CustomGameOptions.Options[j + 1].Value));
								}
							}
						}
					}
					builder.AppendLine();
					builder.AppendLine(string.Format("Modifiers:"));
					// For each modifier, the option whose Reference equals ChanceReference gives
					// the percentage, and the next entry gives On when it is 1. For example, 50
					// followed by 1 prints "On (50%)".
					for (int i = 0; i < CustomGameOptions.Modifiers.Length; i++)
					{
						for (int j = 0; j < CustomGameOptions.Options.Length; j++)
						{
							if (CustomGameOptions.Options[j].Reference == CustomGameOptions.Modifiers[i].ChanceReference)
							{
								string onOffText = CustomGameOptions.Options[j + 1].Value == 1 ? "On" : "Off";
								builder.AppendLine("[" + CustomGameOptions.Modifiers[i].HexColor + "]" + CustomGameOptions.Modifiers[i].Name + "[FFFFFFFF]: " + string.Format("{0} ({1}%)", onOffText, CustomGameOptions.Options[j].Value));
							}
						}
					}
				}
				else
				{
					builder = new StringBuilder();
					builder.AppendLine(string.Format("[FFA500FF]{0} ({1}/{2})[FFFFFFFF]", "Town Of Impostors", CustomGameOptions.HudPage, CustomGameOptions.MaxHudPage));
					for (int i = 0; i < CustomGameOptions.Tabs.Length; i++)
					{
						// Sections are grouped by their Page number. Toggles print On or Off,
						// NumberCD values get an "s" suffix, Percentage values a "%", and any
						// other type prints the raw value.
						if (CustomGameOptions.Tabs[i].Page == CustomGameOptions.HudPage)
						{
							builder.AppendLine();
							builder.AppendLine(string.Format("[{0}]{1}[FFFFFFFF]", CustomGameOptions.Tabs[i].HexColor, CustomGameOptions.Tabs[i].Section.ToString()));
							for (int j = 0; j < CustomGameOptions.Options.Length; j++)
							{
								if (CustomGameOptions.Options[j].Section == CustomGameOptions.Tabs[i].Section)
								{
									if (CustomGameOptions.Options[j].OptionType == Composer.OptionType.Toggle)
									{
										string onOffText = CustomGameOptions.Options[j].Value == 1 ? "On" : "Off";
										builder.AppendLine(CustomGameOptions.Options[j].Title + ": " + onOffText);
									}
									else if (CustomGameOptions.Options[j].OptionType == Composer.OptionType.NumberCD)
									{
										builder.AppendLine(string.Format("{0}: {1}s", CustomGameOptions.Options[j].Title, CustomGameOptions.Options[j].Value));
									}
									else if (CustomGameOptions.Options[j].OptionType == Composer.OptionType.Percentage)
									{
										builder.AppendLine(string.Format("{0}: {1}%", CustomGameOptions.Options[j].Title, CustomGameOptions.Options[j].Value));
									}
									else
									{
										builder.AppendLine(string.Format("{0}: {1}", CustomGameOptions.Options[j].Title, CustomGameOptions.Options[j].Value));
									}
								}
							}
						}
					}
				}
				__result = builder.ToString();
			}
		}


		[HarmonyPatch(typeof(IGDMNKLDEPI), nameof(IGDMNKLDEPI.BBEAAOOCKOP), new Type[] { typeof(Il2CppSystem.IO.BinaryReader) })]
		private static class DeserializeBinaryPatch
		{
			static void Postfix([HarmonyArgument(0)] Il2CppSystem.IO.BinaryReader reader)
			{
				// Reads one byte per Options entry, in array order, as SerializePatch
				// writes them. A failed read is swallowed and leaves that entry's value as it was,
				// so short data keeps the current values for the tail.
				for (int i = 0; i < CustomGameOptions.Options.Length; i++)
				{
					try
					{
						CustomGameOptions.Options[i].Value = reader.ReadByte();
					}
					catch { }
				}
				// Pushes the freshly read values into the widgets built in GameOptionsMenuStartPatch.Postfix so
				// the open menu shows them. The GetType() checks compare exact types, so a
				// subclass of NumberOption or ToggleOption matches neither branch and is left
				// unchanged.
				for (int i = 0; i < customOptions.Count; ++i)
				{
					if (customOptions[i].Option != null)
					{
						if (((object)customOptions[i].Option).GetType() == typeof(NumberOption))
						{
							((NumberOption)customOptions[i].Option).Value = CustomGameOptions.GetValueFromReference(customOptions[i].Reference);
						}
						else if (((object)customOptions[i].Option).GetType() == typeof(ToggleOption))
						{
							((ToggleOption)customOptions[i].Option).CheckMark.enabled = (CustomGameOptions.GetValueFromReference(customOptions[i].Reference) == 1 ? true : false);
						}
					}
				}
			}
		}

		[HarmonyPatch(typeof(IGDMNKLDEPI), nameof(IGDMNKLDEPI.BBEAAOOCKOP), new Type[] { typeof(Hazel.MessageReader) })]
		private static class DeserializeMessagePatch
		{
			// Same byte layout as the binary reader, but the open menu's widgets are not refreshed
			// here.
			static void Postfix([HarmonyArgument(0)] Hazel.MessageReader reader)
			{
				for (int i = 0; i < CustomGameOptions.Options.Length; i++)
				{
					try
					{
						// A failed read is swallowed and leaves that entry unchanged, so short
						// data keeps the current values for the remaining entries.
						CustomGameOptions.Options[i].Value = reader.ReadByte();
					}
					catch { }
				}
			}
		}

		[HarmonyPatch(typeof(IGDMNKLDEPI), nameof(IGDMNKLDEPI.BKHEOGPCJNC), new Type[] { typeof(Il2CppSystem.IO.BinaryWriter), typeof(byte) })]
		private static class SerializePatch
		{
			// Appends one byte per entry of Options after the game's own settings, in
			// array order. Both deserialize postfixes read the bytes back in the same order. So
			// adding, removing or reordering entries changes the layout that is read back.
			static void Postfix([HarmonyArgument(0)] Il2CppSystem.IO.BinaryWriter writer)
			{
				for (int i = 0; i < CustomGameOptions.Options.Length; i++)
				{
					// Options order is the only key; no count or id is written before the bytes.
					writer.Write(CustomGameOptions.Options[i].Value);
				}
			}
		}
	}
}
