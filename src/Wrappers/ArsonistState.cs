/*
 * Keeps the local Arsonist's dousing state in static fields and advances it on each call to
 * Update. Update picks the nearest eligible player, advances any douse in progress, recomputes
 * AllDoused and lays out the HUD icons, and, when the must-refuel option is on, points an arrow at
 * a gas-can console. StartDousing begins a timed douse that DousingTargetUpdate counts down and
 * ends through StopDousing; a finished douse adds a name-tag marker and a HUD icon to
 * DousedPlayers and decrements DousesLeft. Setup must run before StartDousing and Update, since
 * both use the progress-bar renderers and sprite it creates. GameEndReset clears the state between
 * games, and GameStartReset clears only the win flag.
 */
using System.Collections.Generic;
using System.Linq;
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;
using UnhollowerBaseLib;
using UnityEngine;

namespace TownOfImpostors.Wrappers
{
    public static class ArsonistState
    {
        /// <summary>
        /// HUD entry for one doused player: the icon object, its renderer (tinted by
        /// ShowDeadPlayers) and the AspectPosition that CheckDousedPlayers re-slots.
        /// </summary>
        public class DousedIcon
        {
            public GameObject GameObject;
            public SpriteRenderer Renderer;
            public AspectPosition Position;
        }
        /// <summary>
        /// True from StartDousing until StopDousing; DousingTargetUpdate counts down only while
        /// this is set and DousingTarget is non-null.
        /// </summary>
        public static bool IsDousing = false;
        public static PlayerControl DousingTarget = null;
        /// <summary>
        /// Recomputed by Update on each call; null when no player qualifies.
        /// </summary>
        public static PlayerControl ClosestTarget = null;
        /// <summary>
        /// Doused players by id. Membership is what CheckDousedPlayers, GetClosestPlayer and
        /// DousingTargetUpdate check.
        /// </summary>
        public static Dictionary<byte, DousedIcon> DousedPlayers = new Dictionary<byte, DousedIcon>();
        /// <summary>
        /// Seconds left in the current douse; StartDousing loads it from the ArsonistDouseTime
        /// option and DousingTargetUpdate subtracts Time.deltaTime.
        /// </summary>
        public static float DouseTimeLeft = 0f;
        public static SpriteRenderer ProgressBarBack = null;
        public static SpriteRenderer ProgressBar = null;
        /// <summary>
        /// Taken from the local player's renderer in Setup and reused as the sprite and material of
        /// every doused-player icon.
        /// </summary>
        public static Sprite PlayerSprite = null;
        public static Material PlayerMaterial = null;
        public static bool AllDoused = false;
        /// <summary>
        /// Douses allowed before a refuel. It is loaded only when the local player is the Arsonist
        /// and refuelling is required, it drops by one per finished douse, and the refuel arrow
        /// shows once it is zero or below.
        /// </summary>
        public static int DousesLeft = 0;
        public static PlayerControl Arsonist;
        public static GameData.OFKOJOKOOAK ArsonistInfo;
        public static bool ArsonistWon;
        public static ArrowBehaviour RefuelArrow = null;
        public static Transform RefuelConsole = null;
        /// <summary>
        /// Must run before StartDousing or Update, because those use ProgressBar and PlayerSprite
        /// without creating them. Both bars are parented to the local player, raised 0.8 units, put
        /// on layer 5 (Unity's built-in UI layer), and start hidden.
        /// </summary>
        public static void Setup()
        {
            PlayerSprite = PlayerExtensions.GetPlayerRenderer(PlayerControl.LocalPlayer).sprite;
            PlayerMaterial = PlayerExtensions.GetPlayerRenderer(PlayerControl.LocalPlayer).material;

            if (CustomRoles.IsArsonist(PlayerControl.LocalPlayer.PlayerId) && CustomGameOptions.GetBoolFromReference(OptionReference.ArsonistMustRefuel))
            {
                DousesLeft = CustomGameOptions.GetValueFromReference(OptionReference.ArsonistDouseCount);
                AddArrow();
            }

            ProgressBarBack = new GameObject("ProgressBarBack").AddComponent<SpriteRenderer>();
            ProgressBarBack.transform.SetParent(PlayerControl.LocalPlayer.transform, false);
            ProgressBarBack.sprite = CustomSprites.Sprites[SpriteName.ArsonistProgressBack];
            ProgressBarBack.transform.position += new Vector3(0, 0.8f, 0);
            ProgressBarBack.gameObject.layer = 5;
            ProgressBarBack.sortingOrder = 0;

            ProgressBar = new GameObject("ProgressBar").AddComponent<SpriteRenderer>();
            ProgressBar.transform.SetParent(PlayerControl.LocalPlayer.transform, false);
            ProgressBar.sprite = CustomSprites.Sprites[SpriteName.ArsonistProgressMid];
            // The fill sits 0.297 units left of the back, and its sortingOrder of 1 draws it over
            // the back's 0.
            ProgressBar.transform.position += new Vector3(-0.297f, 0.8f, 0);
            ProgressBar.color = CustomRoles.Roles[Role.Arsonist].Info.Color;
            ProgressBar.gameObject.layer = 5;
            ProgressBar.sortingOrder = 1;

            ProgressBarBack.gameObject.SetActive(false);
            ProgressBar.gameObject.SetActive(false);
        }
        /// <summary>
        /// Creates the refuel arrow under a holder object on the local player and looks up the
        /// gas-can console by two object names. RefuelArrow is set even when neither name is found;
        /// RefuelConsole then keeps its old value and Update keeps searching.
        /// </summary>
        public static void AddArrow()
        {
            if (CustomGameOptions.GetBoolFromReference(OptionReference.ArsonistMustRefuel))
            {
                GameObject gascanConsole = GameObject.Find("gasCanConsole");

                if (gascanConsole == null)
                {
                    gascanConsole = GameObject.Find("panel_gascan");
                }

                if (gascanConsole != null)
                {
                    RefuelConsole = gascanConsole.transform;
                }

                GameObject arrowParent = new GameObject("ArsonistArrowParent");
                arrowParent.transform.SetParent(PlayerControl.LocalPlayer.transform, false);

                GameObject arrow = new GameObject("ArsonistArrow");
                arrow.transform.SetParent(arrowParent.transform, false);

                ArrowBehaviour arrowBehaviour = arrow.AddComponent<ArrowBehaviour>();
                SpriteRenderer arrowRenderer = arrow.AddComponent<SpriteRenderer>();
                arrowBehaviour.image = arrowRenderer;

                arrow.layer = 5;
                arrowRenderer.sprite = CustomSprites.Sprites[SpriteName.DousingArrow];
                arrowRenderer.sortingOrder = -5;
                arrowRenderer.flipX = false;
                RefuelArrow = arrowBehaviour;
            }
        }
        /// <summary>
        /// Order matters: the closest target is found before the douse step, and AllDoused is
        /// computed after it, so a douse finished in this call already counts.
        /// </summary>
        public static void Update()
        {
            ClosestTarget = GetClosestPlayer(PlayerControl.LocalPlayer, true);
            DousingTargetUpdate();
            CheckDousedPlayers();

            if (CustomGameOptions.GetBoolFromReference(OptionReference.ArsonistMustRefuel))
            {
                if (RefuelConsole != null)
                {
                    // RefuelArrow is set only in AddArrow; this line assumes AddArrow has already run.
                    RefuelArrow.target = RefuelConsole.transform.position;

                    // Example: with ArsonistDouseCount 3, after three finished douses DousesLeft
                    // is 0 and the arrow appears; it stays hidden while any douses remain.
                    if (DousesLeft <= 0)
                    {
                        RefuelArrow.gameObject.SetActive(true);
                    }
                    else
                    {
                        RefuelArrow.gameObject.SetActive(false);
                    }
                }
                else
                {
                    // Until a console is found, each call retries the lookup, with a third name,
                    // task_gas, beyond the two AddArrow tries. The arrow target is only set from
                    // the next call on.
                    GameObject gascanConsole = GameObject.Find("gasCanConsole");

                    if (gascanConsole == null)
                    {
                        gascanConsole = GameObject.Find("panel_gascan");
                    }

                    if (gascanConsole == null)
                    {
                        gascanConsole = GameObject.Find("task_gas");
                    }

                    if (gascanConsole != null)
                    {
                        RefuelConsole = gascanConsole.transform;
                    }
                }
            }
        }
        /// <summary>
        /// Removes every task of the Arsonist whose type is not in Utils.SabotageTaskTypes, so
        /// sabotage tasks remain; does nothing when Arsonist is null.
        /// </summary>
        public static void ClearArsonistTasks()
        {
            if (Arsonist == null)
            {
                return;
            }

            // Tasks are gathered into a separate list first so myTasks is not changed while it is
            // being indexed.
            List<PlayerTask> taskList = new List<PlayerTask>();
            for (int i = 0; i < Arsonist.myTasks.Count; i++)
            {
                if (!Utils.SabotageTaskTypes.Contains(Arsonist.myTasks[i].TaskType))
                {
                    taskList.Add(Arsonist.myTasks[i]);
                }
            }

            for (int j = 0; j < taskList.Count; j++)
            {
                Arsonist.RemoveTask(taskList[j]);
            }
        }
        /// <summary>
        /// AllDoused ends true only when every living non-local player is already doused; dead
        /// players never clear it.
        /// </summary>
        public static void CheckDousedPlayers()
        {
            // Players with null data are skipped, so with no other living players nothing clears
            // this and AllDoused stays true.
            AllDoused = true;

            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerExtensions.PlayerDataNotNull(PlayerControl.AllPlayerControls[i]))
                {
                    if (PlayerExtensions.IsLocalPlayer(PlayerControl.AllPlayerControls[i]))
                    {
                        continue;
                    }
                    else if (PlayerExtensions.IsDead(PlayerControl.AllPlayerControls[i]))
                    {
                        // A dead player changes nothing either way; this branch only skips ahead.
                        if (DousedPlayers.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (!DousedPlayers.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId))
                        {
                            AllDoused = false;
                        }
                    }
                }
            }

            // Keys are copied to a list so each icon gets a slot index i in the dictionary's
            // enumeration order: five per row, 0.2 apart across and 0.25 apart down from the
            // offset (0.25, 1.3). Example: i = 7 gives x = 0.25 + 0.2*2 = 0.65 and y = 1.3 +
            // 0.25*1 = 1.55.
            List<byte> dousedIds = DousedPlayers.Keys.ToList();
            for (int i = 0; i < dousedIds.Count; i++)
            {
                DousedIcon icon = null;
                if (DousedPlayers.TryGetValue(dousedIds[i], out icon))
                {
                    icon.Position.DistanceFromEdge = new Vector3(0.25f + 0.2f * (i % 5), 1.3f + 0.25f * (i / 5), 0);
                    icon.Position.AdjustPosition();
                }
            }
        }
        /// <summary>
        /// Dims the HUD icon of each dead, doused player to half-transparent white; living or
        /// undoused players are left as they are, and nothing here restores the tint.
        /// </summary>
        public static void ShowDeadPlayers()
        {
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerExtensions.PlayerDataNotNull(PlayerControl.AllPlayerControls[i]))
                {
                    if (PlayerExtensions.IsDead(PlayerControl.AllPlayerControls[i]))
                    {
                        if (DousedPlayers.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId))
                        {
                            DousedPlayers[PlayerControl.AllPlayerControls[i].PlayerId].Renderer.color = new Color(1f, 1f, 1f, 0.5f);
                        }
                    }
                }
            }
        }
        public static void DousingTargetUpdate()
        {
            if (IsDousing && DousingTarget != null)
            {
                DouseTimeLeft -= Time.deltaTime;

                // The fill grows from 0 to 1 as time runs out. Example: with a douse time of 3 and
                // 1.5 seconds left, the x scale is 1 - 1.5/3 = 0.5.
                ProgressBar.transform.localScale = new Vector3(1f - DouseTimeLeft / CustomGameOptions.GetValueFromReference(OptionReference.ArsonistDouseTime), 1f, 1f);

                // The douse is abandoned if the target vents or dies, the local player dies, or
                // the two are more than 1.0 apart; progress is not kept, so the next StartDousing
                // restarts the timer.
                if (DousingTarget.inVent || PlayerExtensions.IsDead(DousingTarget) || PlayerExtensions.IsDead(PlayerControl.LocalPlayer) || Utils.GetTrueDistBetweenPlayers(PlayerControl.LocalPlayer, DousingTarget) > 1.0)
                {
                    StopDousing();
                }

                // DousingTarget is checked again because the StopDousing call above may have cleared it.
                if (DouseTimeLeft <= 0f && DousingTarget != null)
                {
                    // On completion, the target gets a marker under its name text at local offset
                    // (-0.5, -0.4) and a quarter-size HUD icon coloured with its body and shadow
                    // colours.
                    if (!DousedPlayers.ContainsKey(DousingTarget.PlayerId))
                    {
                        DousesLeft--;

                        GameObject nameTextObject = DousingTarget.transform.GetComponentInChildren<TextRenderer>().gameObject;
                        GameObject indicator = new GameObject("DousedIndicator");
                        indicator.transform.SetParent(nameTextObject.transform, false);
                        SpriteRenderer indicatorRenderer = indicator.AddComponent<SpriteRenderer>();
                        indicatorRenderer.sprite = CustomSprites.Sprites[SpriteName.DousingIndicator];
                        indicator.transform.localPosition = new Vector3(-0.5f, -0.4f, 0f);

                        GameObject iconObject = new GameObject("DousedPlayerIcon");
                        iconObject.transform.SetParent(HudPatches.Hud.transform, false);
                        iconObject.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
                        SpriteRenderer iconRenderer = iconObject.AddComponent<SpriteRenderer>();
                        AspectPosition aspectPosition = iconObject.AddComponent<AspectPosition>();
                        iconRenderer.sprite = PlayerSprite;
                        iconRenderer.material = PlayerMaterial;
                        iconRenderer.material.SetColor("_BackColor", PaletteAndSettings.GetShadowColors()[PlayerExtensions.GetColorId(DousingTarget)]);
                        iconRenderer.material.SetColor("_BodyColor", PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(DousingTarget)]);
                        aspectPosition.Alignment = AspectPosition.FMKHPBKCONH.LeftTop;
                        // The slot index is the count before adding. Example: the sixth doused
                        // player (count 5) starts a second row at (0.25, 1.55).
                        aspectPosition.DistanceFromEdge = new Vector3(0.25f + 0.2f * (DousedPlayers.Count % 5), 1.3f + 0.25f * (DousedPlayers.Count / 5), 0);
                        aspectPosition.AdjustPosition();

                        DousedPlayers.Add(DousingTarget.PlayerId, new DousedIcon()
                        {
                            GameObject = iconObject,
                            Renderer = iconRenderer,
                            Position = aspectPosition
                        });

                        // Ends the douse so the next Update starts idle.
                        StopDousing();
                    }
                }
            }
            else
            {
                // When no douse is active, this keeps both bars hidden on every call.
                StopDousing();
            }
        }

        /// <summary>
        /// Returns the nearest living, non-venting, not-yet-doused player other than refPlayer, or
        /// null. With raycastObjects, players with anything in between are skipped.
        /// </summary>
        public static PlayerControl GetClosestPlayer(PlayerControl refPlayer, bool raycastObjects)
        {
            // refPlayer is excluded by id only after the raycast check. Because the comparison is
            // strict less-than, on equal distance the earlier player in AllPlayerControls is kept.
            double closestDistance = double.MaxValue;
            PlayerControl result = null;

            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (!PlayerExtensions.PlayerDataNotNull(PlayerControl.AllPlayerControls[i]) || PlayerExtensions.IsDead(PlayerControl.AllPlayerControls[i]) || PlayerControl.AllPlayerControls[i].inVent || DousedPlayers.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId))
                {
                    continue;
                }
                else
                {
                    if (raycastObjects && Utils.AnyObjectsBetween(refPlayer, PlayerControl.AllPlayerControls[i]))
                    {
                        continue;
                    }

                    if (PlayerControl.AllPlayerControls[i].PlayerId != refPlayer.PlayerId)
                    {
                        double distance = Utils.GetTrueDistBetweenPlayers(PlayerControl.AllPlayerControls[i], refPlayer);
                        if (distance < closestDistance)
                        {
                            closestDistance = distance;
                            result = PlayerControl.AllPlayerControls[i];
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Resets the timer to the full ArsonistDouseTime and shows both bars; calling it mid-douse
        /// restarts the timer with the new target.
        /// </summary>
        public static void StartDousing(PlayerControl targetPlayer)
        {
            IsDousing = true;
            DousingTarget = targetPlayer;
            DouseTimeLeft = CustomGameOptions.GetValueFromReference(OptionReference.ArsonistDouseTime);
            // Fill begins empty. ProgressBar is used without a null check here, so Setup must have
            // run.
            ProgressBar.transform.localScale = new Vector3(0f, 1f, 1f);
            ProgressBarBack?.gameObject?.SetActive(true);
            ProgressBar?.gameObject?.SetActive(true);
        }
        /// <summary>
        /// Clears the target and hides the bars but leaves DouseTimeLeft and DousedPlayers as they
        /// are; the null-conditionals let it run before Setup or after GameEndReset.
        /// </summary>
        public static void StopDousing()
        {
            IsDousing = false;
            DousingTarget = null;
            ProgressBarBack?.gameObject?.SetActive(false);
            ProgressBar?.gameObject?.SetActive(false);
        }
        /// <summary>
        /// Drops the references to the state objects and empties DousedPlayers, so Setup must run
        /// again before the next douse. Arsonist, ArsonistInfo and ArsonistWon are not touched
        /// here.
        /// </summary>
        public static void GameEndReset()
        {
            DousedPlayers.Clear();
            ClosestTarget = null;
            DousingTarget = null;
            AllDoused = false;
            IsDousing = false;
            PlayerSprite = null;
            PlayerMaterial = null;
            DousesLeft = 0;
            RefuelConsole = null;
            RefuelArrow = null;

            ProgressBarBack = null;
            ProgressBar = null;
        }
        /// <summary>
        /// Only the win flag is cleared at game start.
        /// </summary>
        public static void GameStartReset()
        {
            ArsonistWon = false;
        }
    }
}
