/*
 * Tracks dead bodies being dragged by players and moves each body after its dragger on every
 * update. DraggedBodies maps an id to a DragInfo that holds the dragger, the dead player, the
 * body, and their transforms and rigidbodies. AddDragBodyProperty fills an entry,
 * RemoveDragBodyProperty stops the body and drops the entry, and DropAllBodies sends a drop RPC
 * for every key. DragBodySearchUpdate refreshes the closest dead player and body near the local
 * player. Vent blood splats are kept in BloodSplats until Reset destroys them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Workers;
using TownOfImpostors.Wrappers;

namespace TownOfImpostors.Queues
{
    public static class BodyDragging
    {
        /// <summary>
        /// Refreshed by DragBodySearchUpdate only while the local player's data is not null;
        /// otherwise it keeps its last value.
        /// </summary>
        public static PlayerControl ClosestDeadPlayer = null;
        public static DeadBody ClosestDeadBody = null;
        public static bool LocalPlayerInVent = false;

        public class DragInfo
        {
            public PlayerControl DraggingPlayer = null;
            public PlayerControl DeadPlayer = null;
            public DeadBody Body = null;

            public Transform DraggerTransform = null;
            public Transform BodyTransform = null;

            public Rigidbody2D DraggerRigidbody = null;
            public Rigidbody2D BodyRigidbody = null;

            /// <summary>
            /// The point the body is pulled toward. It starts at the value passed to
            /// AddDragBodyProperty and is recomputed by DragBodyMoveUpdate while the dragger moves
            /// or is more than 0.2 units from the body.
            /// </summary>
            public Vector3 TargetPosition = Vector3.zero;

        }

        public static List<GameObject> BloodSplats = new List<GameObject>();
        /// <summary>
        /// Keyed by the id given to AddDragBodyProperty. Dictionary.Add throws if the id is already
        /// present, so an entry must be removed before the same id can drag again.
        /// </summary>
        public static Dictionary<byte, DragInfo> DraggedBodies = new Dictionary<byte, DragInfo>();

        public static void DragBodySearchUpdate()
        {
            if (PlayerExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer))
            {
                ClosestDeadPlayer = Utils.GetClosestDeadPlayer(PlayerControl.LocalPlayer, raycastObjects: true);
                ClosestDeadBody = Utils.GetClosestDeadBody(PlayerControl.LocalPlayer, raycastObjects: true);
            }
        }

        /// <summary>
        /// The dictionary values are copied to a list first, so the loop works over a snapshot. A
        /// dragger who is in a vent leaves the body where it is for that update.
        /// </summary>
        public static void DragBodyMoveUpdate()
        {
            //ensure all dead bodies are handled properly
            if (BodyDragging.DraggedBodies.Count > 0)
            {
                List<DragInfo> drags = BodyDragging.DraggedBodies.Values.ToList();
                for (int i = 0; i < drags.Count; i++)
                {
                    {
                        if (drags[i].DraggingPlayer != null)
                        {
                            if (drags[i].DraggingPlayer.inVent)
                            {
                                continue;
                            }

                            float distance = Vector2.Distance(drags[i].BodyTransform.localPosition, drags[i].DraggingPlayer.transform.localPosition);

                            // The target trails behind the dragger. A dragger at (2, 3) moving
                            // right has a normalized velocity of (1, 0), which gives (2, 3) +
                            // (-0.15, 0) + (0, -0.15) = (1.85, 2.85). A dragger standing still
                            // within 0.2 units keeps the old target, so the body settles.
                            if (drags[i].DraggerRigidbody.velocity.magnitude > 0 || distance > 0.2f)
                            {
                                drags[i].TargetPosition = (drags[i].DraggingPlayer.transform.localPosition + new Vector3(drags[i].DraggerRigidbody.velocity.normalized.x, drags[i].DraggerRigidbody.velocity.normalized.y) * -1 * 0.15f) + new Vector3(0, -0.15f, 0);
                            }

                            // Velocity is proportional to the remaining offset. With a
                            // fixedDeltaTime of 0.02 the factor is 0.02 × 250 = 5, so a 0.3-unit
                            // gap gives 1.5 units per second, and the body slows as it closes in.
                            drags[i].BodyRigidbody.velocity = (drags[i].TargetPosition - drags[i].BodyTransform.localPosition) * Time.fixedDeltaTime * 250;

                            // The body takes the dragger's z, so both share the same depth.
                            drags[i].BodyTransform.position = new Vector3(drags[i].BodyTransform.position.x, drags[i].BodyTransform.position.y, drags[i].DraggerTransform.position.z);

                            drags[i].DeadPlayer.NetTransform.HaxxMode = drags[i].BodyTransform.localPosition;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when GetClosestVent finds no vent; otherwise it compares the player's true
        /// position against the 0.5-unit radius.
        /// </summary>
        public static bool IsNearVent(PlayerControl refPlayer)
        {
            var vent = Utils.GetClosestVent(refPlayer, false);
            if (vent != null)
            {
                return Vector2.Distance(refPlayer.GetTruePosition(), vent.transform.position) < 0.5f;
            }
            return false;
        }

        public static void DropAllBodies()
        {
            // The keys are copied into a list, so the loop does not enumerate the dictionary
            // itself while each drop is sent.
            var playerIds = new List<byte>(BodyDragging.DraggedBodies.Keys);

            for (int i = 0; i < playerIds.Count; i++)
            {
                RpcHandler.RpcDropBody(playerIds[i]);
            }
        }

        /// <summary>
        /// The splat is parented to the vent without keeping its world position, so it starts at
        /// the vent's origin before the (0.3, -0.15) shift. It is recorded so that ClearBloodSplats
        /// can destroy it later.
        /// </summary>
        public static void CreateBloodSplat(Vent targetVent)
        {

            GameObject gameObject = new GameObject("VentBlood");
            gameObject.transform.SetParent(targetVent.transform, false);

            SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = CustomSprites.Sprites[SpriteName.m_WriterThread];

            gameObject.transform.position += new Vector3(0.3f, -0.15f, 0f);

            BodyDragging.BloodSplats.Add(gameObject);
        }
        /// <summary>
        /// Destroys the splat objects but leaves their entries in the list; Reset clears the list
        /// right after calling this.
        /// </summary>
        public static void ClearBloodSplats()
        {
            for (int i = 0; i < BodyDragging.BloodSplats.Count; i++)
            {
                UnityEngine.Object.Destroy(BodyDragging.BloodSplats[i]);
            }
        }

        public static void Reset()
        {
            BodyDragging.ClearBloodSplats();
            BodyDragging.BloodSplats.Clear();
            BodyDragging.DraggedBodies = new Dictionary<byte, DragInfo>();
            BodyDragging.ClosestDeadPlayer = null;
            BodyDragging.ClosestDeadBody = null;
            BodyDragging.LocalPlayerInVent = false;
        }

        /// <summary>
        /// Uses the body's Rigidbody2D, adding one if the body has none, and turns off its gravity
        /// so the body moves only through the velocity set in DragBodyMoveUpdate.
        /// </summary>
        public static void AddDragBodyProperty(byte id, PlayerControl draggingPlayer, PlayerControl deadPlayer, DeadBody deadBody, Vector3 targetPos)
        {
            //Find positions of both transforms
            Transform draggerTransform = draggingPlayer.transform;
            Transform bodyTransform = deadBody.transform;

            //We deliberately use the physics assoc with the player, rather than the body,
            //as we need to keep physics existing for the player at all times. This allows the player
            //to control their own movements as usual, but the body to be moved by us too.
            Rigidbody2D draggerRigidbody = draggingPlayer.GetComponent<Rigidbody2D>();
            Rigidbody2D bodyRigidbody = deadBody.GetComponent<Rigidbody2D>();

            //Ensure deadbody has r2b
            if (bodyRigidbody == null)
            {
                bodyRigidbody = deadBody.gameObject.AddComponent<Rigidbody2D>();
            }

            //Disable dead body gravity
            if (bodyRigidbody != null)
            {
                bodyRigidbody.gravityScale = 0f;
            }

            BodyDragging.DraggedBodies.Add(id, new BodyDragging.DragInfo()
            {
                DraggingPlayer = draggingPlayer,
                DeadPlayer = deadPlayer,
                Body = deadBody,
                DraggerTransform = draggerTransform,
                BodyTransform = bodyTransform,
                DraggerRigidbody = draggerRigidbody,
                BodyRigidbody = bodyRigidbody,
                TargetPosition = targetPos
            });
        }

        /// <summary>
        /// Indexing throws KeyNotFoundException when the id is absent, and an entry whose body
        /// rigidbody is null stays in the dictionary.
        /// </summary>
        public static void RemoveDragBodyProperty(byte id)
        {
            if (DraggedBodies[id] != null && DraggedBodies[id].BodyRigidbody != null)
            {
                //Stop body movement
                DraggedBodies[id].BodyRigidbody.velocity = Vector3.zero;

                //Remove from dictionary
                DraggedBodies.Remove(id);
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an id that is not being dragged.
        /// </summary>
        public static DragInfo GetDragBodyProperty(byte id)
        {
            return DraggedBodies[id];
        }

    }
}
