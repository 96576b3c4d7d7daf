using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TownOfImpostors.Wrappers;
using TownOfImpostors.Workers;
using TownOfImpostors.Queues;

namespace TownOfImpostors.Common
{
    public static class Queue
    {
        private static SpriteRenderer herePointTemplate;
        private static Transform mapRoot;

        /// <summary>
        /// Builds one hidden map point for every player other than the local one, keyed by
        /// PlayerId, each with a half-size name label 0.3 above it. It needs the map's HerePoint
        /// and a RoomNames label, and adds no points if either is missing.
        /// </summary>
        public static void Setup()
        {
            DatabasePredicate.m_SerializerPredicate.OpenMap();
            DatabasePredicate.m_SerializerPredicate.OpenMap();

            if (MapBehaviour.Instance?.HerePoint != null)
            {
                herePointTemplate = MapBehaviour.Instance.HerePoint;
                mapRoot = herePointTemplate.transform.parent;

                var roomNameMask = GameObject.Find("RoomNames");
                TextRenderer roomNameTextMask = null;
                if (roomNameMask != null)
                {
                    roomNameTextMask = roomNameMask.transform.GetChild(0).GetComponent<TextRenderer>();
                }

                if (herePointTemplate != null && roomNameTextMask != null)
                {
                    var count = PlayerControl.AllPlayerControls.Count;
                    for (int i = 0; i < count; i++)
                    {
                        if (TaskTask.IsLocalPlayer(PlayerControl.AllPlayerControls[i]))
                        {
                            continue;
                        }

                        var player = Object.Instantiate(herePointTemplate, mapRoot);
                        // Raising the sorting order draws the copy above the template HerePoint.
                        player.sortingOrder++;
                        TextRenderer playerNameMask = null;
                        if (roomNameTextMask != null)
                        {
                            playerNameMask = Object.Instantiate(roomNameTextMask, player.transform);
                            playerNameMask.GetComponent<TextTranslator>().enabled = false;
                            // The translator is removed so the copied room label keeps the player
                            // name instead of being re-localised.
                            Object.Destroy(playerNameMask.GetComponent<TextTranslator>());
                            playerNameMask.Text = PlayerControl.AllPlayerControls[i].nameText.Text;
                            playerNameMask.Color = roomNameTextMask.Color;
                            playerNameMask.gameObject.layer = 5; //UI layer
                            playerNameMask.transform.position = player.transform.position + new Vector3(0, 0.3f, 0);
                            playerNameMask.transform.localScale *= 0.5f;
                            playerNameMask.enabled = true;
                        }

                        playerPoints.Add(PlayerControl.AllPlayerControls[i].PlayerId, new BasePredicateQueue
                        {
                            m_RequestTask = PlayerControl.AllPlayerControls[i],
                            objectTask = player,
                            mapTask = playerNameMask
                        });
                    }
                }
            }
        }

        public static void UpdateArrows()
        {
            for (int i = 0; i < dic.Count; i++)
            {
                if (dic[i] != null && dic[i]._ParameterTask != null)
                {
                    // Arrows are hidden during meetings and exile screens, and for dead targets
                    // unless dead-body tracking is on.
                    if ((TaskTask.IsDead(dic[i]._ParameterTask) && !EventPredicateWorker.GetBoolFromReference(LcidList.OperativeTrackDeadBodies)) || (MeetingHud.Instance != null || ExileController.Instance != null))
                    {
                        dic[i]._ServiceTask.gameObject.SetActive(false);
                    }
                    else
                    {
                        dic[i]._ServiceTask.gameObject.SetActive(true);
                    }

                    // While the target is alive the cached body is cleared, so a later death looks
                    // the body up again. After death the arrow keeps its last target until a body
                    // is found.
                    if (!TaskTask.IsDead(dic[i]._ParameterTask))
                    {
                        dic[i]._InterceptorTask = null;
                        dic[i]._ServiceTask.target = dic[i]._ParameterTask.transform.position;
                    }
                    else
                    {
                        if (dic[i]._InterceptorTask == null)
                        {
                            var deadBody = IssuerTask.GetDeadBodyById(dic[i]._ParameterTask.PlayerId);
                            if (deadBody != null)
                            {
                                dic[i]._InterceptorTask = deadBody.transform;
                            }
                        }
                        else
                        {
                            dic[i]._ServiceTask.target = dic[i]._InterceptorTask.position;
                        }
                    }

                    if (dic[i]._ServiceTask?.image != null && dic[i]._ServiceTask?.image?.material != null)
                    {
                        if (Setter.val)
                        {
                            dic[i]._ServiceTask.image.material.SetColor("_BackColor", Setter._Client);
                            dic[i]._ServiceTask.image.material.SetColor("_BodyColor", Setter._Client);
                        }
                        else
                        {
                            // The colour tables are indexed by the target's colour id, giving the
                            // back and body shades of the arrow's material.
                            dic[i]._ServiceTask.image.material.SetColor("_BackColor", GlobalPredicate.SearchTests()[TaskTask.GetColorId(dic[i]._ParameterTask)]);
                            dic[i]._ServiceTask.image.material.SetColor("_BodyColor", GlobalPredicate.CloneTests()[TaskTask.GetColorId(dic[i]._ParameterTask)]);
                        }
                    }

                    // The sprite is flipped vertically when the arrow points between 90 and 270
                    // degrees, so it is never drawn upside down.
                    if (dic[i]._ServiceTask.transform.eulerAngles.z > 0 && dic[i]._ServiceTask.transform.eulerAngles.z <= 90)
                    {
                        dic[i]._ServiceTask.image.flipY = false;
                    }
                    else if (dic[i]._ServiceTask.transform.eulerAngles.z > 90 && dic[i]._ServiceTask.transform.eulerAngles.z <= 270)
                    {
                        dic[i]._ServiceTask.image.flipY = true;
                    }
                    else
                    {
                        dic[i]._ServiceTask.image.flipY = false;
                    }
                }
            }
        }

        public static List<PrototypeTask> dic = new List<PrototypeTask>();
        /// <summary>
        /// Creates an arrow under a new parent object on the target player and registers it in dic.
        /// Returns null for a null player. Destroying m_AccountTask removes the arrow as well.
        /// </summary>
        public static PrototypeTask AddArrow(PlayerControl targetPlayer)
        {
            if (targetPlayer != null)
            {
                GameObject ArrowParent = new GameObject("OperativeArrowParent");
                ArrowParent.transform.SetParent(targetPlayer.transform, false);

                GameObject gameObject = new GameObject("OperativeTrackingArrow");
                gameObject.transform.SetParent(ArrowParent.transform, false);

                var arBehaviour = gameObject.AddComponent<ArrowBehaviour>();

                var render = gameObject.AddComponent<SpriteRenderer>();
                arBehaviour.image = render;
                gameObject.layer = 5; //UI layer
                render.sprite = Visitor.state[global::TownOfImpostors.Queues.Thread.SAVE_SPRITE];
                render.sortingOrder = -5;
                // The material is taken from the player's renderer so the arrow accepts the
                // _BackColor and _BodyColor properties.
                render.material = TaskTask.GetPlayerRenderer(targetPlayer).material;
                render.material.SetColor("_BackColor", Setter._Client);
                render.material.SetColor("_BodyColor", Setter._Client);
                render.flipX = true;

                var _processTask = new PrototypeTask
                {
                    _ParameterTask = targetPlayer,
                    m_AccountTask = ArrowParent,
                    _ServiceTask = arBehaviour
                };
                dic.Add(_processTask);

                return _processTask;
            }
            else
                return null;
        }



        private static Vector3 markerOffset = new Vector3(0, 0, 1);
        /// <summary>
        /// The tracker is dropped at the local player's position, pushed 1 unit along z. Its
        /// lifetime comes from the OperativeTrackerDuration option, counted down in UpdateGadgets.
        /// </summary>
        public static void DropTracker()
        {
            GameObject gameObject = new GameObject();
            gameObject.name = "TrackerObject";
            gameObject.transform.localPosition = PlayerControl.LocalPlayer.transform.localPosition + markerOffset;
            var render = gameObject.AddComponent<SpriteRenderer>();
            render.sprite = Visitor.state[global::TownOfImpostors.Queues.Thread.bitIssuer];
            render.color = new Color(1f, 1f, 1f, 0.7f);

            // Needs Setup to have found herePointTemplate and mapRoot first.
            SpriteRenderer gameObject2 = Object.Instantiate(herePointTemplate, mapRoot);
            gameObject2.gameObject.name = "TrackerObject_Map";
            gameObject2.sprite = Visitor.state[global::TownOfImpostors.Queues.Thread.bitIssuer];
            gameObject2.color = new Color(1f, 1f, 1f, 0.7f);
            gameObject2.transform.localScale *= 0.7f;

            trackers.Add(new MessageTask { _InstanceTask = gameObject, _ConfigTask = render, methodTask = gameObject2, processTask = EventPredicateWorker.GetValueFromReference(LcidList.OperativeTrackerDuration), m_ModelTask = null });
        }

        /// <summary>
        /// A scanner reveals any player within OperativeScannerRadius of where it was dropped, for
        /// OperativeScannerDuration seconds. It has a map icon and a map radius ring.
        /// </summary>
        public static void DropScanner()
        {
            GameObject gameObject = new GameObject();
            gameObject.name = "ScannerObject";
            gameObject.transform.localPosition = PlayerControl.LocalPlayer.transform.localPosition + markerOffset;
            var render = gameObject.AddComponent<SpriteRenderer>();
            render.sprite = Visitor.state[global::TownOfImpostors.Queues.Thread._WriterThread];
            render.color = new Color(1f, 1f, 1f, 0.7f);

            SpriteRenderer gameObject2 = Object.Instantiate(herePointTemplate, mapRoot);
            gameObject2.gameObject.name = "ScannerObject_Map";
            gameObject2.sprite = Visitor.state[global::TownOfImpostors.Queues.Thread._WriterThread];
            gameObject2.color = new Color(1f, 1f, 1f, 0.7f);
            gameObject2.transform.localScale *= 0.7f;

            SpriteRenderer gameObject3 = Object.Instantiate(herePointTemplate, mapRoot);
            gameObject3.gameObject.name = "ScannerObject_Map_Radius";
            gameObject3.sprite = Visitor.state[global::TownOfImpostors.Queues.Thread.light_brown];
            gameObject3.color = new Color(1f, 1f, 1f, 0.7f);
            // The radius sprite is scaled from world units into map units. With a radius of 2.5
            // and a MapScale of 5, the factor is 2.5 / (5 / 2.5) = 1.25 times the template's
            // scale.
            gameObject3.transform.localScale *= EventPredicateWorker.GetValueFromReference(LcidList.OperativeScannerRadius) / (ShipStatus.Instance.MapScale / 2.5f);

            scanners.Add(new MockTask { _DatabaseTask = gameObject, m_ParamsTask = render, _ManagerTask = gameObject2, m_SerializerTask = gameObject3, _QueueTask = EventPredicateWorker.GetValueFromReference(LcidList.OperativeScannerDuration), _DicTask = new List<byte>() });
        }

        /// <summary>
        /// Setup runs again while no player points exist, because the map and its HerePoint
        /// template may not be open yet. Timers are advanced before the reveal updates run.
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

        private static void UpdateTrackers()
        {
            for (int i = 0; i < trackers.Count; i++)
            {
                if (trackers[i]._InstanceTask != null)
                {
                    // Once attached, the tracker stops waiting for contact. Its world and map
                    // sprites are made fully transparent, and from then on it follows its player
                    // or that player's body.
                    if (trackers[i].m_ModelTask != null)
                    {
                        if (trackers[i]._ConfigTask != null)
                        {
                            trackers[i]._ConfigTask.color = new Color(1f, 1f, 1f, 0f);
                        }
                        if (trackers[i].methodTask != null)
                        {
                            trackers[i].methodTask.color = new Color(1f, 1f, 1f, 0f);
                        }
                        // A tracked player who dies either hands the tracker over to their body,
                        // when dead-body tracking is on, or the tracker is torn down together with
                        // its arrow.
                        if (TaskTask.IsDead(trackers[i].m_ModelTask))
                        {
                            if (EventPredicateWorker.GetBoolFromReference(LcidList.OperativeTrackDeadBodies))
                            {
                                var deadBody = IssuerTask.GetDeadBodyById(trackers[i].m_ModelTask.PlayerId);
                                if (deadBody != null)
                                {
                                    // If no body is found yet, eventTask keeps its old transform,
                                    // and the check runs again on the next frame.
                                    trackers[i].eventTask = deadBody.transform;
                                }
                            }
                            else
                            {
                                if (trackers[i]._InstanceTask != null) Object.Destroy(trackers[i]._InstanceTask);
                                if (trackers[i].methodTask?.gameObject != null) Object.Destroy(trackers[i].methodTask.gameObject);
                                if (trackers[i].m_CallbackTask?.m_AccountTask != null) Object.Destroy(trackers[i].m_CallbackTask.m_AccountTask);
                                dic.Remove(trackers[i].m_CallbackTask);
                                trackers.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                    else
                    {
                        for (int j = 0; j < PlayerControl.AllPlayerControls.Count; j++)
                        {
                            // The final m_ModelTask == null test stops the loop once one player
                            // has been attached. When several players stand in range on the same
                            // frame, the tracker takes the lowest index among them.
                            if (TaskTask.PlayerDataNotNull(PlayerControl.AllPlayerControls[j]) && !TaskTask.IsDead(PlayerControl.AllPlayerControls[j]) && !TaskTask.IsDisconnected(PlayerControl.AllPlayerControls[j]) && !TaskTask.IsLocalPlayer(PlayerControl.AllPlayerControls[j]) && !PlayerControl.AllPlayerControls[j].inVent && trackers[i].m_ModelTask == null)
                            {
                                // A tracker attaches to a player who comes within 0.75 world units
                                // of it. Players in vents, dead, disconnected or local are
                                // skipped.
                                if (Vector2.Distance(PlayerControl.AllPlayerControls[j].transform.position, trackers[i]._InstanceTask.transform.position) <= 0.75f)
                                {
                                    trackers[i].m_ModelTask = PlayerControl.AllPlayerControls[j];
                                    trackers[i].eventTask = PlayerControl.AllPlayerControls[j].transform;
                                    if (EventPredicateWorker.GetBoolFromReference(LcidList.OperativeShowTrackingArrows))
                                    {
                                        trackers[i].m_CallbackTask = AddArrow(PlayerControl.AllPlayerControls[j]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts down scanner and tracker lifetimes by the frame time. An expired scanner or
        /// tracker has its world object, map object and arrow destroyed and is removed from its
        /// list.
        /// </summary>
        private static void UpdateGadgets()
        {
            for (int i = 0; i < scanners.Count; i++)
            {
                scanners[i]._QueueTask -= Time.deltaTime;
                if (scanners[i]._QueueTask <= 0f)
                {
                    if (scanners[i]._DatabaseTask != null) Object.Destroy(scanners[i]._DatabaseTask);
                    if (scanners[i]._ManagerTask?.gameObject != null) Object.Destroy(scanners[i]._ManagerTask.gameObject);
                    if (scanners[i].m_SerializerTask?.gameObject != null) Object.Destroy(scanners[i].m_SerializerTask.gameObject);
                    scanners.RemoveAt(i);
                    i--;
                }
            }
            for (int i = 0; i < trackers.Count; i++)
            {
                trackers[i].processTask -= Time.deltaTime;
                if (trackers[i].processTask <= 0f)
                {
                    if (trackers[i]._InstanceTask != null) Object.Destroy(trackers[i]._InstanceTask);
                    if (trackers[i].methodTask?.gameObject != null) Object.Destroy(trackers[i].methodTask.gameObject);
                    if (trackers[i].m_CallbackTask?.m_AccountTask != null) Object.Destroy(trackers[i].m_CallbackTask.m_AccountTask);
                    dic.Remove(trackers[i].m_CallbackTask);
                    trackers.RemoveAt(i);
                    i--;
                }
            }
        }

        private static void UpdatePlayerPoints()
        {
            // The keys are copied to a list so the dictionary is only ever read by key while the
            // loop runs.
            List<byte> keys = playerPoints.Keys.ToList();
            for (int k = 0; k < keys.Count; k++)
            {
                // A dead player's name label is blanked first. Their point may still be shown
                // below, as a body, when dead-body tracking is on.
                if (TaskTask.PlayerDataNotNull(playerPoints[keys[k]].m_RequestTask) && TaskTask.IsDead(playerPoints[keys[k]].m_RequestTask))
                {
                    if (playerPoints[keys[k]].mapTask != null)
                    {
                        playerPoints[keys[k]].mapTask.Text = "";
                    }
                }

                if (TaskTask.PlayerDataNotNull(playerPoints[keys[k]].m_RequestTask) && !TaskTask.IsDisconnected(playerPoints[keys[k]].m_RequestTask) && (!TaskTask.IsDead(playerPoints[keys[k]].m_RequestTask) || EventPredicateWorker.GetBoolFromReference(LcidList.OperativeTrackDeadBodies)))
                {
                    var player = playerPoints[keys[k]].m_RequestTask;

                    // For a dead player the point follows their body. Until a body exists,
                    // m_BroadcasterTask is null and the point stays hidden.
                    if (TaskTask.IsDead(player))
                    {
                        var deadBody = IssuerTask.GetDeadBodyById(player.PlayerId);
                        if (deadBody != null)
                        {
                            playerPoints[keys[k]].m_BroadcasterTask = deadBody.transform;
                        }
                        else
                        {
                            playerPoints[keys[k]].m_BroadcasterTask = null;
                        }
                    }
                    else
                    {
                        playerPoints[keys[k]].m_BroadcasterTask = player.transform;
                    }

                    if (playerPoints[keys[k]].m_BroadcasterTask != null)
                    {
                        var pos = playerPoints[keys[k]].m_BroadcasterTask.position;
                        // World position to map position: divide by MapScale, then mirror x when
                        // the ship is flipped. With MapScale 5, world (25, -10) becomes (5, -2),
                        // or (-5, -2) if the ship's x scale is negative. z is pinned to -1 so the
                        // marker draws in front of the map.
                        pos /= ShipStatus.Instance.MapScale;
                        pos.x *= Mathf.Sign(ShipStatus.Instance.transform.localScale.x);
                        pos.z = -1f;
                        if (playerPoints[keys[k]].objectTask != null)
                        {
                            playerPoints[keys[k]].objectTask.transform.localPosition = pos;
                            // Tracker reveals take priority over scanner reveals. A tracked player
                            // is shown in their own colours with their name, and a scanned player
                            // in the client colour with no name.
                            if (RevealedByTracker(player))
                            {
                                playerPoints[keys[k]].objectTask.enabled = true;
                                if (playerPoints[keys[k]].mapTask != null)
                                {
                                    playerPoints[keys[k]].mapTask.Text = TaskTask.GetPlayerName(player);
                                }
                                // When Setter.val is set, a tracked player is also drawn in the
                                // client colour and their name is hidden, the same as a scanner
                                // reveal.
                                if (Setter.val)
                                {
                                    if (playerPoints[keys[k]].mapTask != null)
                                    {
                                        playerPoints[keys[k]].mapTask.Text = "";
                                    }
                                    playerPoints[keys[k]].objectTask.material.SetColor("_BackColor", Setter._Client);
                                    playerPoints[keys[k]].objectTask.material.SetColor("_BodyColor", Setter._Client);
                                }
                                else
                                {
                                    playerPoints[keys[k]].objectTask.material.SetColor("_BackColor", GlobalPredicate.SearchTests()[TaskTask.GetColorId(playerPoints[keys[k]].m_RequestTask)]);
                                    playerPoints[keys[k]].objectTask.material.SetColor("_BodyColor", GlobalPredicate.CloneTests()[TaskTask.GetColorId(playerPoints[keys[k]].m_RequestTask)]);
                                }
                            }
                            else if (RevealedByScanner(player))
                            {
                                playerPoints[keys[k]].objectTask.enabled = true;
                                if (playerPoints[keys[k]].mapTask != null)
                                {
                                    playerPoints[keys[k]].mapTask.Text = "";
                                }
                                playerPoints[keys[k]].objectTask.material.SetColor("_BackColor", Setter._Client);
                                playerPoints[keys[k]].objectTask.material.SetColor("_BodyColor", Setter._Client);
                            }
                            else
                            {
                                playerPoints[keys[k]].objectTask.enabled = false;
                                if (playerPoints[keys[k]].mapTask != null)
                                {
                                    playerPoints[keys[k]].mapTask.Text = "";
                                }
                            }
                        }
                    }
                    else
                    {
                        if (playerPoints[keys[k]].objectTask != null)
                        {
                            playerPoints[keys[k]].objectTask.enabled = false;
                        }
                    }
                }
                else
                {
                    if (playerPoints[keys[k]].objectTask != null)
                    {
                        playerPoints[keys[k]].objectTask.enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// True when an active, attached tracker's target is this player, and that target is
        /// connected and alive, or dead with dead-body tracking on.
        /// </summary>
        private static bool RevealedByTracker(PlayerControl refPlayer)
        {
            for (int i = 0; i < trackers.Count; i++)
            {
                if (trackers[i]._InstanceTask != null && trackers[i].m_ModelTask != null && !TaskTask.IsDisconnected(trackers[i].m_ModelTask) && (!TaskTask.IsDead(trackers[i].m_ModelTask) || EventPredicateWorker.GetBoolFromReference(LcidList.OperativeTrackDeadBodies)))
                {
                    if (refPlayer.PlayerId == trackers[i].m_ModelTask.PlayerId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when the player is within the scanner radius of any live scanner. Distance is
        /// measured in world units, the same as the option.
        /// </summary>
        private static bool RevealedByScanner(PlayerControl refPlayer)
        {
            for (int i = 0; i < scanners.Count; i++)
            {
                if (scanners[i]._DatabaseTask != null && refPlayer != null && !TaskTask.IsDisconnected(refPlayer) && (!TaskTask.IsDead(refPlayer) || EventPredicateWorker.GetBoolFromReference(LcidList.OperativeTrackDeadBodies)))
                {
                    var transform = refPlayer.transform;
                    if (TaskTask.IsDead(refPlayer))
                    {
                        transform = IssuerTask.GetDeadBodyById(refPlayer.PlayerId)?.transform;
                    }

                    if (transform != null)
                    {
                        if (Vector2.Distance(transform.position, scanners[i]._DatabaseTask.transform.position) <= EventPredicateWorker.GetValueFromReference(LcidList.OperativeScannerRadius))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private static void UpdateGadgetPoints()
        {
            for (int i = 0; i < scanners.Count; i++)
            {
                if (scanners[i]._DatabaseTask != null && scanners[i]._ManagerTask != null)
                {
                    var pos = scanners[i]._DatabaseTask.transform.position;
                    pos /= ShipStatus.Instance.MapScale;
                    pos.x *= Mathf.Sign(ShipStatus.Instance.transform.localScale.x);
                    pos.z = -1f;
                    scanners[i]._ManagerTask.transform.localPosition = pos;
                    // The radius ring shares the icon's centre.
                    scanners[i].m_SerializerTask.transform.localPosition = pos;
                }
            }
            for (int i = 0; i < trackers.Count; i++)
            {
                if (trackers[i]._InstanceTask != null && trackers[i].methodTask != null)
                {
                    if (trackers[i].m_ModelTask != null && trackers[i].eventTask != null && !TaskTask.IsDisconnected(trackers[i].m_ModelTask) && (!TaskTask.IsDead(trackers[i].m_ModelTask) || EventPredicateWorker.GetBoolFromReference(LcidList.OperativeTrackDeadBodies)))
                    {
                        // An attached tracker is moved onto its target every frame, plus
                        // markerOffset. Its map point therefore shows where the target is, not
                        // where the tracker was dropped.
                        trackers[i]._InstanceTask.transform.position = trackers[i].eventTask.position + markerOffset;
                    }
                    var pos = trackers[i]._InstanceTask.transform.position;
                    pos /= ShipStatus.Instance.MapScale;
                    pos.x *= Mathf.Sign(ShipStatus.Instance.transform.localScale.x);
                    pos.z = -1f;
                    trackers[i].methodTask.transform.localPosition = pos;
                }
            }
        }

        /// <summary>
        /// Destroys every scanner and tracker along with their map objects and arrows. The i--
        /// keeps the index in step with each RemoveAt.
        /// </summary>
        public static void ClearAllGadgets()
        {
            for (int i = 0; i < scanners.Count; i++)
            {
                if (scanners[i] != null)
                {
                    if (scanners[i]._DatabaseTask != null) Object.Destroy(scanners[i]._DatabaseTask);
                    if (scanners[i]._ManagerTask?.gameObject != null) Object.Destroy(scanners[i]._ManagerTask.gameObject);
                    if (scanners[i].m_SerializerTask?.gameObject != null) Object.Destroy(scanners[i].m_SerializerTask.gameObject);
                    scanners.RemoveAt(i);
                    i--;
                }
            }
            for (int i = 0; i < trackers.Count; i++)
            {
                if (trackers[i] != null)
                {
                    if (trackers[i].m_CallbackTask != null)
                    {
                        dic.Remove(trackers[i].m_CallbackTask);
                    }
                    if (trackers[i]._InstanceTask != null) Object.Destroy(trackers[i]._InstanceTask);
                    if (trackers[i].methodTask?.gameObject != null) Object.Destroy(trackers[i].methodTask.gameObject);
                    if (trackers[i].m_CallbackTask?.m_AccountTask != null) Object.Destroy(trackers[i].m_CallbackTask.m_AccountTask);
                    trackers.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Only clears the references and does not destroy any objects. Call ClearAllGadgets first
        /// if any objects still exist.
        /// </summary>
        public static void Reset()
        {
            playerPoints.Clear();
            scanners.Clear();
            trackers.Clear();
            dic.Clear();
            herePointTemplate = null;
            mapRoot = null;
        }

        private static Dictionary<byte, BasePredicateQueue> playerPoints = new Dictionary<byte, BasePredicateQueue>();
        private static List<MockTask> scanners = new List<MockTask>();
        private static List<MessageTask> trackers = new List<MessageTask>();
        public class BasePredicateQueue
        {
            public PlayerControl m_RequestTask;
            public SpriteRenderer objectTask;
            public TextRenderer mapTask;
            public Transform m_BroadcasterTask;
        }
        public class MessageTask
        {
            public GameObject _InstanceTask;
            public SpriteRenderer _ConfigTask;
            public SpriteRenderer methodTask;
            public float processTask;
            public PlayerControl m_ModelTask;
            public PrototypeTask m_CallbackTask;
            public Transform eventTask;
        }
        public class MockTask
        {
            public GameObject _DatabaseTask;
            public SpriteRenderer m_ParamsTask;
            public SpriteRenderer _ManagerTask;
            public SpriteRenderer m_SerializerTask;
            public float _QueueTask;
            public List<byte> _DicTask;
        }

        public class PrototypeTask
        {
            public PlayerControl _ParameterTask;
            public GameObject m_AccountTask;
            public ArrowBehaviour _ServiceTask;
            public Transform _InterceptorTask;
        }
    }
}
