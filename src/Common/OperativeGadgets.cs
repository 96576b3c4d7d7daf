/*
 * Draws the operative's gadgets on the map and in the world: map points for other players, dropped
 * trackers that attach to the first player who walks near them, timed scanners that reveal anyone
 * inside a radius, and arrows pointing at tracked players. Update drives everything each frame. It
 * calls Setup while no player points exist, ages and removes expired gadgets, attaches trackers,
 * decides which player points show, moves gadget icons and finally steers arrows. All state is
 * static, so DropTracker and DropScanner need Setup to have found the map, and Reset drops every
 * reference so the next Update rebuilds the points.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TownOfImpostors.Wrappers;
using TownOfImpostors.Workers;
using TownOfImpostors.Queues;

namespace TownOfImpostors.Common
{
    public static class OperativeGadgets
    {
        /// <summary>
        /// The map's own HerePoint renderer. Every player point and gadget map icon is an
        /// Instantiate copy of it, parented under mapRoot so they share its map coordinate space.
        /// </summary>
        private static SpriteRenderer herePointTemplate;
        private static Transform mapRoot;

        /// <summary>
        /// Builds one PlayerPoint per non-local player, keyed by PlayerId. If the map has no
        /// instance or HerePoint yet, no RoomNames object is found, or only the local player
        /// exists, nothing is added and playerPoints stays empty, so Update tries again on the next
        /// frame. Dictionary.Add throws on a repeated PlayerId, so calls must come while
        /// playerPoints is empty, as Update's guard ensures.
        /// </summary>
        public static void Setup()
        {
            HudPatches.Hud.OpenMap();
            HudPatches.Hud.OpenMap();

            if (MapBehaviour.Instance?.HerePoint != null)
            {
                herePointTemplate = MapBehaviour.Instance.HerePoint;
                mapRoot = herePointTemplate.transform.parent;

                var roomNames = GameObject.Find("RoomNames");
                TextRenderer roomNameLabel = null;
                if (roomNames != null)
                {
                    // The first child's label is the template for name labels, which copy its
                    // style and colour.
                    roomNameLabel = roomNames.transform.GetChild(0).GetComponent<TextRenderer>();
                }

                if (herePointTemplate != null && roomNameLabel != null)
                {
                    var count = PlayerControl.AllPlayerControls.Count;
                    for (int i = 0; i < count; i++)
                    {
                        if (PlayerExtensions.IsLocalPlayer(PlayerControl.AllPlayerControls[i]))
                        {
                            continue;
                        }

                        var point = Object.Instantiate(herePointTemplate, mapRoot);
                        // Raising sortingOrder by one draws each copy above renderers at the
                        // template's order.
                        point.sortingOrder++;
                        TextRenderer nameLabel = null;
                        if (roomNameLabel != null)
                        {
                            // Each name label is parented to its point, placed 0.3 units above it
                            // and scaled to half the copied label's size. Its TextTranslator is
                            // switched off and destroyed before Text is set to the player's
                            // current name.
                            nameLabel = Object.Instantiate(roomNameLabel, point.transform);
                            nameLabel.GetComponent<TextTranslator>().enabled = false;
                            Object.Destroy(nameLabel.GetComponent<TextTranslator>());
                            nameLabel.Text = PlayerControl.AllPlayerControls[i].nameText.Text;
                            nameLabel.Color = roomNameLabel.Color;
                            nameLabel.gameObject.layer = 5; //UI layer
                            nameLabel.transform.position = point.transform.position + new Vector3(0, 0.3f, 0);
                            nameLabel.transform.localScale *= 0.5f;
                            nameLabel.enabled = true;
                        }

                        // UpdatePlayerPoints later fills Target and toggles this entry's point
                        // each frame.
                        playerPoints.Add(PlayerControl.AllPlayerControls[i].PlayerId, new PlayerPoint
                        {
                            Player = PlayerControl.AllPlayerControls[i],
                            Point = point,
                            NameLabel = nameLabel
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Steers every registered arrow each frame. An arrow is hidden while a meeting or exile
        /// screen is up, or when its target is dead and OperativeTrackDeadBodies is off, and shown
        /// otherwise. A hidden arrow still has its aim and colours updated.
        /// </summary>
        public static void UpdateArrows()
        {
            for (int i = 0; i < Arrows.Count; i++)
            {
                if (Arrows[i] != null && Arrows[i].TargetPlayer != null)
                {
                    if ((PlayerExtensions.IsDead(Arrows[i].TargetPlayer) && !CustomGameOptions.GetBoolFromReference(OptionReference.OperativeTrackDeadBodies)) || (MeetingHud.Instance != null || ExileController.Instance != null))
                    {
                        Arrows[i].Arrow.gameObject.SetActive(false);
                    }
                    else
                    {
                        Arrows[i].Arrow.gameObject.SetActive(true);
                    }

                    // A living target clears the cached body and aims at the player. For a dead
                    // target the body is looked up and cached in DeadBody. On the frame it is
                    // first found only the cache is filled, and the aim moves to the body from the
                    // next call, keeping the last aimed position until then.
                    if (!PlayerExtensions.IsDead(Arrows[i].TargetPlayer))
                    {
                        Arrows[i].DeadBody = null;
                        Arrows[i].Arrow.target = Arrows[i].TargetPlayer.transform.position;
                    }
                    else
                    {
                        if (Arrows[i].DeadBody == null)
                        {
                            var deadBody = Utils.GetDeadBodyById(Arrows[i].TargetPlayer.PlayerId);
                            if (deadBody != null)
                            {
                                Arrows[i].DeadBody = deadBody.transform;
                            }
                        }
                        else
                        {
                            Arrows[i].Arrow.target = Arrows[i].DeadBody.position;
                        }
                    }

                    // Colour comes from the target's colour id looked up in the shadow and body
                    // palettes, or is the anonymous colour while CommsAnonymity.IsActive is set.
                    // This replaces the anonymous colour the arrow starts with in AddArrow.
                    if (Arrows[i].Arrow?.image != null && Arrows[i].Arrow?.image?.material != null)
                    {
                        if (CommsAnonymity.IsActive)
                        {
                            Arrows[i].Arrow.image.material.SetColor("_BackColor", CommsAnonymity.AnonymousColor);
                            Arrows[i].Arrow.image.material.SetColor("_BodyColor", CommsAnonymity.AnonymousColor);
                        }
                        else
                        {
                            Arrows[i].Arrow.image.material.SetColor("_BackColor", PaletteAndSettings.GetShadowColors()[PlayerExtensions.GetColorId(Arrows[i].TargetPlayer)]);
                            Arrows[i].Arrow.image.material.SetColor("_BodyColor", PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(Arrows[i].TargetPlayer)]);
                        }
                    }

                    // flipY follows the z rotation: above 90 and up to 270 degrees flips. For
                    // example, 180 flips, while 45, 300 or exactly 0 do not.
                    if (Arrows[i].Arrow.transform.eulerAngles.z > 0 && Arrows[i].Arrow.transform.eulerAngles.z <= 90)
                    {
                        Arrows[i].Arrow.image.flipY = false;
                    }
                    else if (Arrows[i].Arrow.transform.eulerAngles.z > 90 && Arrows[i].Arrow.transform.eulerAngles.z <= 270)
                    {
                        Arrows[i].Arrow.image.flipY = true;
                    }
                    else
                    {
                        Arrows[i].Arrow.image.flipY = false;
                    }
                }
            }
        }

        /// <summary>
        /// Arrows shared by trackers. UpdateArrows walks this list, and each tracker removal takes
        /// its arrow out of it and destroys the arrow's ParentObject.
        /// </summary>
        public static List<TrackingArrow> Arrows = new List<TrackingArrow>();
        /// <summary>
        /// Creates an arrow under a new parent object on the target player and registers it in Arrows.
        /// Returns null for a null player. Destroying ParentObject removes the arrow as well.
        /// </summary>
        public static TrackingArrow AddArrow(PlayerControl targetPlayer)
        {
            if (targetPlayer != null)
            {
                // Both new objects are parented with worldPositionStays false, so they start at
                // their parent's local origin.
                GameObject arrowParent = new GameObject("OperativeArrowParent");
                arrowParent.transform.SetParent(targetPlayer.transform, false);

                GameObject gameObject = new GameObject("OperativeTrackingArrow");
                gameObject.transform.SetParent(arrowParent.transform, false);

                var arBehaviour = gameObject.AddComponent<ArrowBehaviour>();

                var render = gameObject.AddComponent<SpriteRenderer>();
                arBehaviour.image = render;
                gameObject.layer = 5; //UI layer
                render.sprite = CustomSprites.Sprites[global::TownOfImpostors.Queues.SpriteName.SAVE_SPRITE];
                render.sortingOrder = -5;
                // The material is taken from the target player's renderer. Both colour properties
                // start anonymous until UpdateArrows assigns the real colours.
                render.material = PlayerExtensions.GetPlayerRenderer(targetPlayer).material;
                render.material.SetColor("_BackColor", CommsAnonymity.AnonymousColor);
                render.material.SetColor("_BodyColor", CommsAnonymity.AnonymousColor);
                render.flipX = true;

                var trackingArrow = new TrackingArrow
                {
                    TargetPlayer = targetPlayer,
                    ParentObject = arrowParent,
                    Arrow = arBehaviour
                };
                Arrows.Add(trackingArrow);

                return trackingArrow;
            }
            else
                return null;
        }



        /// <summary>
        /// Adds one unit of z only, so x and y are unchanged, and with them 2D distances and map
        /// positions.
        /// </summary>
        private static Vector3 markerOffset = new Vector3(0, 0, 1);
        /// <summary>
        /// Leaves a tracker at the local player's position, shown in the world and as a map icon
        /// scaled to 0.7, both at 70% alpha. It starts unattached, with TimeLeft taken from
        /// OperativeTrackerDuration, and UpdateTrackers attaches it later. herePointTemplate and
        /// mapRoot must already have been set by Setup.
        /// </summary>
        public static void DropTracker()
        {
            GameObject gameObject = new GameObject();
            gameObject.name = "TrackerObject";
            gameObject.transform.localPosition = PlayerControl.LocalPlayer.transform.localPosition + markerOffset;
            var render = gameObject.AddComponent<SpriteRenderer>();
            render.sprite = CustomSprites.Sprites[global::TownOfImpostors.Queues.SpriteName.bitIssuer];
            render.color = new Color(1f, 1f, 1f, 0.7f);

            SpriteRenderer mapIcon = Object.Instantiate(herePointTemplate, mapRoot);
            mapIcon.gameObject.name = "TrackerObject_Map";
            mapIcon.sprite = CustomSprites.Sprites[global::TownOfImpostors.Queues.SpriteName.bitIssuer];
            mapIcon.color = new Color(1f, 1f, 1f, 0.7f);
            mapIcon.transform.localScale *= 0.7f;

            trackers.Add(new Tracker { WorldObject = gameObject, WorldRenderer = render, MapIcon = mapIcon, TimeLeft = CustomGameOptions.GetValueFromReference(OptionReference.OperativeTrackerDuration), TrackedPlayer = null });
        }

        /// <summary>
        /// Works like DropTracker and also adds a radius sprite on the map. Scanners never attach
        /// to a player; they only count down until UpdateGadgets removes them.
        /// </summary>
        public static void DropScanner()
        {
            GameObject gameObject = new GameObject();
            gameObject.name = "ScannerObject";
            gameObject.transform.localPosition = PlayerControl.LocalPlayer.transform.localPosition + markerOffset;
            var render = gameObject.AddComponent<SpriteRenderer>();
            render.sprite = CustomSprites.Sprites[global::TownOfImpostors.Queues.SpriteName._WriterThread];
            render.color = new Color(1f, 1f, 1f, 0.7f);

            SpriteRenderer mapIcon = Object.Instantiate(herePointTemplate, mapRoot);
            mapIcon.gameObject.name = "ScannerObject_Map";
            mapIcon.sprite = CustomSprites.Sprites[global::TownOfImpostors.Queues.SpriteName._WriterThread];
            mapIcon.color = new Color(1f, 1f, 1f, 0.7f);
            mapIcon.transform.localScale *= 0.7f;

            SpriteRenderer mapRadius = Object.Instantiate(herePointTemplate, mapRoot);
            mapRadius.gameObject.name = "ScannerObject_Map_Radius";
            mapRadius.sprite = CustomSprites.Sprites[global::TownOfImpostors.Queues.SpriteName.light_brown];
            mapRadius.color = new Color(1f, 1f, 1f, 0.7f);
            // The radius sprite's scale is multiplied by OperativeScannerRadius / (MapScale /
            // 2.5). For example, radius 2 and MapScale 4 give 2 / 1.6 = 1.25 times the template's
            // scale.
            mapRadius.transform.localScale *= CustomGameOptions.GetValueFromReference(OptionReference.OperativeScannerRadius) / (ShipStatus.Instance.MapScale / 2.5f);

            scanners.Add(new Scanner { WorldObject = gameObject, WorldRenderer = render, MapIcon = mapIcon, MapRadius = mapRadius, TimeLeft = CustomGameOptions.GetValueFromReference(OptionReference.OperativeScannerDuration), PlayerIds = new List<byte>() });
        }

        /// <summary>
        /// Order matters. Expired gadgets are removed first so the later steps no longer see them,
        /// trackers attach before player points read them, and gadget icons move after tracker
        /// Targets are set. Setup runs again on every frame while playerPoints is empty.
        /// </summary>
        public static void Update()
        {
            if (playerPoints.Count == 0)
            {
                Setup();
            }

            UpdateGadgets();
            UpdateTrackers();
            UpdatePlayerPoints();
            UpdateGadgetPoints();
            UpdateArrows();
        }

        /// <summary>
        /// An attached tracker makes both its renderers fully transparent but keeps its objects, so
        /// UpdateGadgetPoints can still move them onto Target. If the tracked player dies, Target
        /// switches to the body when OperativeTrackDeadBodies is on. Otherwise the tracker, its map
        /// icon and any arrow are destroyed at once. An unattached tracker checks every player for
        /// one within 0.75 units.
        /// </summary>
        private static void UpdateTrackers()
        {
            for (int i = 0; i < trackers.Count; i++)
            {
                if (trackers[i].WorldObject != null)
                {
                    if (trackers[i].TrackedPlayer != null)
                    {
                        if (trackers[i].WorldRenderer != null)
                        {
                            trackers[i].WorldRenderer.color = new Color(1f, 1f, 1f, 0f);
                        }
                        if (trackers[i].MapIcon != null)
                        {
                            trackers[i].MapIcon.color = new Color(1f, 1f, 1f, 0f);
                        }
                        if (PlayerExtensions.IsDead(trackers[i].TrackedPlayer))
                        {
                            if (CustomGameOptions.GetBoolFromReference(OptionReference.OperativeTrackDeadBodies))
                            {
                                var deadBody = Utils.GetDeadBodyById(trackers[i].TrackedPlayer.PlayerId);
                                if (deadBody != null)
                                {
                                    // If no body is found yet, Target keeps its old transform,
                                    // and the check runs again on the next frame.
                                    trackers[i].Target = deadBody.transform;
                                }
                            }
                            else
                            {
                                if (trackers[i].WorldObject != null) Object.Destroy(trackers[i].WorldObject);
                                if (trackers[i].MapIcon?.gameObject != null) Object.Destroy(trackers[i].MapIcon.gameObject);
                                if (trackers[i].Arrow?.ParentObject != null) Object.Destroy(trackers[i].Arrow.ParentObject);
                                Arrows.Remove(trackers[i].Arrow);
                                // RemoveAt shifts later entries down, so i is decremented to visit
                                // the entry that moved into this slot.
                                trackers.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                    else
                    {
                        for (int j = 0; j < PlayerControl.AllPlayerControls.Count; j++)
                        {
                            // The final TrackedPlayer == null test stops the loop once one player
                            // has been attached. When several players stand in range on the same
                            // frame, the tracker takes the lowest index among them.
                            if (PlayerExtensions.PlayerDataNotNull(PlayerControl.AllPlayerControls[j]) && !PlayerExtensions.IsDead(PlayerControl.AllPlayerControls[j]) && !PlayerExtensions.IsDisconnected(PlayerControl.AllPlayerControls[j]) && !PlayerExtensions.IsLocalPlayer(PlayerControl.AllPlayerControls[j]) && !PlayerControl.AllPlayerControls[j].inVent && trackers[i].TrackedPlayer == null)
                            {
                                // Distance is measured in x and y only. For example, a player 0.75
                                // units away attaches and one 0.76 away does not.
                                if (Vector2.Distance(PlayerControl.AllPlayerControls[j].transform.position, trackers[i].WorldObject.transform.position) <= 0.75f)
                                {
                                    trackers[i].TrackedPlayer = PlayerControl.AllPlayerControls[j];
                                    trackers[i].Target = PlayerControl.AllPlayerControls[j].transform;
                                    // The arrow is made only when OperativeShowTrackingArrows is
                                    // on. Otherwise Arrow stays null, which every removal path
                                    // allows for.
                                    if (CustomGameOptions.GetBoolFromReference(OptionReference.OperativeShowTrackingArrows))
                                    {
                                        trackers[i].Arrow = AddArrow(PlayerControl.AllPlayerControls[j]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts every scanner and tracker down by the frame time and removes it once TimeLeft
        /// reaches zero or below. For example, a 10-second duration at 60 frames per second loses
        /// about 0.0167 per frame and ends after roughly 600 frames.
        /// </summary>
        private static void UpdateGadgets()
        {
            for (int i = 0; i < scanners.Count; i++)
            {
                scanners[i].TimeLeft -= Time.deltaTime;
                if (scanners[i].TimeLeft <= 0f)
                {
                    if (scanners[i].WorldObject != null) Object.Destroy(scanners[i].WorldObject);
                    if (scanners[i].MapIcon?.gameObject != null) Object.Destroy(scanners[i].MapIcon.gameObject);
                    if (scanners[i].MapRadius?.gameObject != null) Object.Destroy(scanners[i].MapRadius.gameObject);
                    scanners.RemoveAt(i);
                    i--;
                }
            }
            for (int i = 0; i < trackers.Count; i++)
            {
                trackers[i].TimeLeft -= Time.deltaTime;
                if (trackers[i].TimeLeft <= 0f)
                {
                    if (trackers[i].WorldObject != null) Object.Destroy(trackers[i].WorldObject);
                    if (trackers[i].MapIcon?.gameObject != null) Object.Destroy(trackers[i].MapIcon.gameObject);
                    if (trackers[i].Arrow?.ParentObject != null) Object.Destroy(trackers[i].Arrow.ParentObject);
                    // When Arrow is null this Remove finds nothing, since Arrows only receives
                    // non-null arrows from AddArrow.
                    Arrows.Remove(trackers[i].Arrow);
                    trackers.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Decides for each other player whether their map point shows and in which colour. A point
        /// is hidden when player data is missing, the player has disconnected, the player is dead
        /// with OperativeTrackDeadBodies off, no body exists yet, or no tracker or scanner reveals
        /// them.
        /// </summary>
        private static void UpdatePlayerPoints()
        {
            // The loop reads from a fixed key list and changes only PlayerPoint fields, never the
            // dictionary itself.
            List<byte> keys = playerPoints.Keys.ToList();
            for (int k = 0; k < keys.Count; k++)
            {
                // A dead player's name is cleared first. A tracker reveal further down can still
                // write it back.
                if (PlayerExtensions.PlayerDataNotNull(playerPoints[keys[k]].Player) && PlayerExtensions.IsDead(playerPoints[keys[k]].Player))
                {
                    if (playerPoints[keys[k]].NameLabel != null)
                    {
                        playerPoints[keys[k]].NameLabel.Text = "";
                    }
                }

                if (PlayerExtensions.PlayerDataNotNull(playerPoints[keys[k]].Player) && !PlayerExtensions.IsDisconnected(playerPoints[keys[k]].Player) && (!PlayerExtensions.IsDead(playerPoints[keys[k]].Player) || CustomGameOptions.GetBoolFromReference(OptionReference.OperativeTrackDeadBodies)))
                {
                    var player = playerPoints[keys[k]].Player;

                    // For a dead player the point follows their body. Until a body exists,
                    // Target is null and the point stays hidden.
                    if (PlayerExtensions.IsDead(player))
                    {
                        var deadBody = Utils.GetDeadBodyById(player.PlayerId);
                        if (deadBody != null)
                        {
                            playerPoints[keys[k]].Target = deadBody.transform;
                        }
                        else
                        {
                            playerPoints[keys[k]].Target = null;
                        }
                    }
                    else
                    {
                        playerPoints[keys[k]].Target = player.transform;
                    }

                    if (playerPoints[keys[k]].Target != null)
                    {
                        var pos = playerPoints[keys[k]].Target.position;
                        // World position becomes map position: it is divided by MapScale, x is
                        // negated when the ship's x scale is negative, and z is fixed at -1. For
                        // example, (10, -5) with MapScale 4 and scale.x -1 gives (-2.5, -1.25,
                        // -1).
                        pos /= ShipStatus.Instance.MapScale;
                        pos.x *= Mathf.Sign(ShipStatus.Instance.transform.localScale.x);
                        pos.z = -1f;
                        if (playerPoints[keys[k]].Point != null)
                        {
                            playerPoints[keys[k]].Point.transform.localPosition = pos;
                            // Tracker reveals take priority over scanner reveals. A tracked player
                            // is shown in their own colours with their name, and a scanned player
                            // in the anonymous colour with no name.
                            if (RevealedByTracker(player))
                            {
                                playerPoints[keys[k]].Point.enabled = true;
                                if (playerPoints[keys[k]].NameLabel != null)
                                {
                                    playerPoints[keys[k]].NameLabel.Text = PlayerExtensions.GetPlayerName(player);
                                }
                                // When CommsAnonymity.IsActive is set, a tracked player is also drawn in the
                                // anonymous colour and their name is hidden, the same as a scanner
                                // reveal.
                                if (CommsAnonymity.IsActive)
                                {
                                    if (playerPoints[keys[k]].NameLabel != null)
                                    {
                                        playerPoints[keys[k]].NameLabel.Text = "";
                                    }
                                    playerPoints[keys[k]].Point.material.SetColor("_BackColor", CommsAnonymity.AnonymousColor);
                                    playerPoints[keys[k]].Point.material.SetColor("_BodyColor", CommsAnonymity.AnonymousColor);
                                }
                                else
                                {
                                    playerPoints[keys[k]].Point.material.SetColor("_BackColor", PaletteAndSettings.GetShadowColors()[PlayerExtensions.GetColorId(playerPoints[keys[k]].Player)]);
                                    playerPoints[keys[k]].Point.material.SetColor("_BodyColor", PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(playerPoints[keys[k]].Player)]);
                                }
                            }
                            else if (RevealedByScanner(player))
                            {
                                playerPoints[keys[k]].Point.enabled = true;
                                if (playerPoints[keys[k]].NameLabel != null)
                                {
                                    playerPoints[keys[k]].NameLabel.Text = "";
                                }
                                playerPoints[keys[k]].Point.material.SetColor("_BackColor", CommsAnonymity.AnonymousColor);
                                playerPoints[keys[k]].Point.material.SetColor("_BodyColor", CommsAnonymity.AnonymousColor);
                            }
                            else
                            {
                                playerPoints[keys[k]].Point.enabled = false;
                                if (playerPoints[keys[k]].NameLabel != null)
                                {
                                    playerPoints[keys[k]].NameLabel.Text = "";
                                }
                            }
                        }
                    }
                    else
                    {
                        if (playerPoints[keys[k]].Point != null)
                        {
                            playerPoints[keys[k]].Point.enabled = false;
                        }
                    }
                }
                else
                {
                    if (playerPoints[keys[k]].Point != null)
                    {
                        playerPoints[keys[k]].Point.enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when a tracker that still has its world object is attached to a player with
        /// the same PlayerId, and that player is connected and either alive or
        /// OperativeTrackDeadBodies is on. Unattached trackers never reveal anyone.
        /// </summary>
        private static bool RevealedByTracker(PlayerControl refPlayer)
        {
            for (int i = 0; i < trackers.Count; i++)
            {
                if (trackers[i].WorldObject != null && trackers[i].TrackedPlayer != null && !PlayerExtensions.IsDisconnected(trackers[i].TrackedPlayer) && (!PlayerExtensions.IsDead(trackers[i].TrackedPlayer) || CustomGameOptions.GetBoolFromReference(OptionReference.OperativeTrackDeadBodies)))
                {
                    if (refPlayer.PlayerId == trackers[i].TrackedPlayer.PlayerId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when the player, or their body if dead, is within OperativeScannerRadius of
        /// a scanner that still has its world object. Distance uses x and y only and includes the
        /// bound. For example, with radius 3, a player 3.0 away is revealed and one 3.1 away is
        /// not. A dead player whose body is not found is not revealed.
        /// </summary>
        private static bool RevealedByScanner(PlayerControl refPlayer)
        {
            for (int i = 0; i < scanners.Count; i++)
            {
                if (scanners[i].WorldObject != null && refPlayer != null && !PlayerExtensions.IsDisconnected(refPlayer) && (!PlayerExtensions.IsDead(refPlayer) || CustomGameOptions.GetBoolFromReference(OptionReference.OperativeTrackDeadBodies)))
                {
                    var transform = refPlayer.transform;
                    if (PlayerExtensions.IsDead(refPlayer))
                    {
                        transform = Utils.GetDeadBodyById(refPlayer.PlayerId)?.transform;
                    }

                    if (transform != null)
                    {
                        if (Vector2.Distance(transform.position, scanners[i].WorldObject.transform.position) <= CustomGameOptions.GetValueFromReference(OptionReference.OperativeScannerRadius))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Places scanner icons and radius sprites on the map with the same conversion used for
        /// player points. An attached tracker's world object is first moved onto its Target plus
        /// markerOffset, so its map icon follows the tracked player or body. Otherwise the tracker
        /// stays where it was dropped.
        /// </summary>
        private static void UpdateGadgetPoints()
        {
            for (int i = 0; i < scanners.Count; i++)
            {
                if (scanners[i].WorldObject != null && scanners[i].MapIcon != null)
                {
                    var pos = scanners[i].WorldObject.transform.position;
                    pos /= ShipStatus.Instance.MapScale;
                    pos.x *= Mathf.Sign(ShipStatus.Instance.transform.localScale.x);
                    pos.z = -1f;
                    scanners[i].MapIcon.transform.localPosition = pos;
                    scanners[i].MapRadius.transform.localPosition = pos;
                }
            }
            for (int i = 0; i < trackers.Count; i++)
            {
                if (trackers[i].WorldObject != null && trackers[i].MapIcon != null)
                {
                    if (trackers[i].TrackedPlayer != null && trackers[i].Target != null && !PlayerExtensions.IsDisconnected(trackers[i].TrackedPlayer) && (!PlayerExtensions.IsDead(trackers[i].TrackedPlayer) || CustomGameOptions.GetBoolFromReference(OptionReference.OperativeTrackDeadBodies)))
                    {
                        trackers[i].WorldObject.transform.position = trackers[i].Target.position + markerOffset;
                    }
                    var pos = trackers[i].WorldObject.transform.position;
                    pos /= ShipStatus.Instance.MapScale;
                    pos.x *= Mathf.Sign(ShipStatus.Instance.transform.localScale.x);
                    pos.z = -1f;
                    trackers[i].MapIcon.transform.localPosition = pos;
                }
            }
        }

        /// <summary>
        /// Destroys the objects of every scanner and tracker, including tracker arrows, and removes
        /// them from both lists. Null entries are skipped and left in place. Player points and the
        /// map template are kept.
        /// </summary>
        public static void ClearAllGadgets()
        {
            for (int i = 0; i < scanners.Count; i++)
            {
                if (scanners[i] != null)
                {
                    if (scanners[i].WorldObject != null) Object.Destroy(scanners[i].WorldObject);
                    if (scanners[i].MapIcon?.gameObject != null) Object.Destroy(scanners[i].MapIcon.gameObject);
                    if (scanners[i].MapRadius?.gameObject != null) Object.Destroy(scanners[i].MapRadius.gameObject);
                    scanners.RemoveAt(i);
                    i--;
                }
            }
            for (int i = 0; i < trackers.Count; i++)
            {
                if (trackers[i] != null)
                {
                    if (trackers[i].Arrow != null)
                    {
                        Arrows.Remove(trackers[i].Arrow);
                    }
                    if (trackers[i].WorldObject != null) Object.Destroy(trackers[i].WorldObject);
                    if (trackers[i].MapIcon?.gameObject != null) Object.Destroy(trackers[i].MapIcon.gameObject);
                    if (trackers[i].Arrow?.ParentObject != null) Object.Destroy(trackers[i].Arrow.ParentObject);
                    trackers.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Drops all state without destroying any object. With playerPoints now empty, the next
        /// Update runs Setup again and builds fresh points.
        /// </summary>
        public static void Reset()
        {
            playerPoints.Clear();
            scanners.Clear();
            trackers.Clear();
            Arrows.Clear();
            herePointTemplate = null;
            mapRoot = null;
        }

        private static Dictionary<byte, PlayerPoint> playerPoints = new Dictionary<byte, PlayerPoint>();
        private static List<Scanner> scanners = new List<Scanner>();
        private static List<Tracker> trackers = new List<Tracker>();
        /// <summary>
        /// One other player's map point. Point and NameLabel are copies made in Setup, and Target
        /// is the transform being followed: the player, their body, or null while the point is
        /// hidden.
        /// </summary>
        public class PlayerPoint
        {
            public PlayerControl Player;
            public SpriteRenderer Point;
            public TextRenderer NameLabel;
            public Transform Target;
        }
        /// <summary>
        /// A dropped tracker. TrackedPlayer and Target stay null until a player comes within range,
        /// and TimeLeft is the seconds remaining, counted down in UpdateGadgets.
        /// </summary>
        public class Tracker
        {
            public GameObject WorldObject;
            public SpriteRenderer WorldRenderer;
            public SpriteRenderer MapIcon;
            public float TimeLeft;
            public PlayerControl TrackedPlayer;
            public TrackingArrow Arrow;
            public Transform Target;
        }
        public class Scanner
        {
            public GameObject WorldObject;
            public SpriteRenderer WorldRenderer;
            public SpriteRenderer MapIcon;
            public SpriteRenderer MapRadius;
            public float TimeLeft;
            public List<byte> PlayerIds;
        }

        /// <summary>
        /// DeadBody caches the target's body transform once it is found and is cleared while the
        /// target is alive.
        /// </summary>
        public class TrackingArrow
        {
            public PlayerControl TargetPlayer;
            public GameObject ParentObject;
            public ArrowBehaviour Arrow;
            public Transform DeadBody;
        }
    }
}
