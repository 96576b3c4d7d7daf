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
    /// <summary>
    /// Bodies being dragged, keyed by the id of the player dragging them, plus the blood splats
    /// left at vents.
    /// </summary>
    public static class ThreadPredicate
    {
        public static PlayerControl observerPredicate = null;
        public static DeadBody _StrategyPredicate = null;
        public static bool m_DescriptorPredicate = false;

        /// <summary>
        /// One drag: the dragger, the dead player, the body, their transforms and rigidbodies, and
        /// the spot the body is pulled toward.
        /// </summary>
        public class MapperTaskComp
        {
            public PlayerControl m_PoolIssuer = null;
            public PlayerControl m_WriterIssuer = null;
            public DeadBody _HelperIssuer = null;

            public Transform adapterIssuer = null;
            public Transform _TestIssuer = null;

            public Rigidbody2D utilsIssuer = null;
            public Rigidbody2D _ProductIssuer = null;

            public Vector3 _MerchantIssuer = Vector3.zero;

        }

        public static List<GameObject> m_RefPredicate = new List<GameObject>();
        public static Dictionary<byte, MapperTaskComp> systemPredicate = new Dictionary<byte, MapperTaskComp>();

        /// <summary>
        /// Refreshes the nearest drag candidates every frame.
        /// </summary>
        public static void DragBodySearchUpdate()
        {
            if (PlayerExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer))
            {
                observerPredicate = IssuerTask.GetClosestDeadPlayer(PlayerControl.LocalPlayer, raycastObjects: true);
                _StrategyPredicate = IssuerTask.GetClosestDeadBody(PlayerControl.LocalPlayer, raycastObjects: true);
            }
        }

        public static void DragBodyMoveUpdate()
        {
            //ensure all dead bodies are handled properly
            if (ThreadPredicate.systemPredicate.Count > 0)
            {
                // Works on a snapshot of the entries.
                List<MapperTaskComp> info = ThreadPredicate.systemPredicate.Values.ToList();
                for (int i = 0; i < info.Count; i++)
                {
                    {
                        if (info[i].m_PoolIssuer != null)
                        {
                            // While the dragger is in a vent, this body's update is skipped.
                            if (info[i].m_PoolIssuer.inVent)
                            {
                                continue;
                            }

                            float distance = Vector2.Distance(info[i]._TestIssuer.localPosition, info[i].m_PoolIssuer.transform.localPosition);

                            // The target is moved only when the dragger moves or the body is more
                            // than 0.2 away. It sits 0.15 behind the direction of motion and 0.15
                            // lower: moving right gives the player position plus (-0.15, -0.15).
                            if (info[i].utilsIssuer.velocity.magnitude > 0 || distance > 0.2f)
                            {
                                info[i]._MerchantIssuer = (info[i].m_PoolIssuer.transform.localPosition + new Vector3(info[i].utilsIssuer.velocity.normalized.x, info[i].utilsIssuer.velocity.normalized.y) * -1 * 0.15f) + new Vector3(0, -0.15f, 0);
                            }

                            // Speed grows with the gap: a 0.3 gap with a fixedDeltaTime of 0.02
                            // gives 0.3 × 0.02 × 250 = 1.5 units per second.
                            info[i]._ProductIssuer.velocity = (info[i]._MerchantIssuer - info[i]._TestIssuer.localPosition) * Time.fixedDeltaTime * 250;

                            // Copies the dragger's z so the body sorts at the same depth.
                            info[i]._TestIssuer.position = new Vector3(info[i]._TestIssuer.position.x, info[i]._TestIssuer.position.y, info[i].adapterIssuer.position.z);

                            info[i].m_WriterIssuer.NetTransform.HaxxMode = info[i]._TestIssuer.localPosition;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only within 0.5 units of the closest vent.
        /// </summary>
        public static bool IsNearVent(PlayerControl refPlayer)
        {
            var vent = IssuerTask.GetClosestVent(refPlayer, false);
            if (vent != null)
            {
                return Vector2.Distance(refPlayer.GetTruePosition(), vent.transform.position) < 0.5f;
            }
            return false;
        }

        public static void DropAllBodies()
        {
            // Keys are copied first, so entries can change while bodies are dropped without
            // breaking the loop.
            var playerIds = new List<byte>(ThreadPredicate.systemPredicate.Keys);

            for (int i = 0; i < playerIds.Count; i++)
            {
                RpcHandler.RpcDropBody(playerIds[i]);
            }
        }

        public static void CreateBloodSplat(Vent targetVent)
        {

            GameObject gameObject = new GameObject("VentBlood");
            gameObject.transform.SetParent(targetVent.transform, false);

            SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = Visitor.state[Thread.m_WriterThread];

            // The splat is offset from the vent's centre.
            gameObject.transform.position += new Vector3(0.3f, -0.15f, 0f);

            ThreadPredicate.m_RefPredicate.Add(gameObject);
        }
        /// <summary>
        /// Destroys the splat objects but leaves the list. Reset clears it.
        /// </summary>
        public static void ClearBloodSplats()
        {
            for (int i = 0; i < ThreadPredicate.m_RefPredicate.Count; i++)
            {
                UnityEngine.Object.Destroy(ThreadPredicate.m_RefPredicate[i]);
            }
        }

        public static void Reset()
        {
            ThreadPredicate.ClearBloodSplats();
            ThreadPredicate.m_RefPredicate.Clear();
            // A new dictionary replaces the old one, so snapshots taken earlier are not touched.
            ThreadPredicate.systemPredicate = new Dictionary<byte, MapperTaskComp>();
            ThreadPredicate.observerPredicate = null;
            ThreadPredicate._StrategyPredicate = null;
            ThreadPredicate.m_DescriptorPredicate = false;
        }

        /// <summary>
        /// Dictionary.Add throws if this id is already dragging, so the old drag must be removed
        /// first.
        /// </summary>
        public static void AddDragBodyProperty(byte id, PlayerControl draggingPlayer, PlayerControl deadPlayer, DeadBody deadBody, Vector3 targetPos)
        {
            //Find positions of both transforms
            Transform drpos = draggingPlayer.transform;
            Transform depos = deadBody.transform;

            //We deliberately use the physics assoc with the player, rather than the body,
            //as we need to keep physics existing for the player at all times. This allows the player
            //to control their own movements as usual, but the body to be moved by us too.
            Rigidbody2D drr2d = draggingPlayer.GetComponent<Rigidbody2D>();
            Rigidbody2D der2d = deadBody.GetComponent<Rigidbody2D>();

            //Ensure deadbody has r2b
            if (der2d == null)
            {
                der2d = deadBody.gameObject.AddComponent<Rigidbody2D>();
            }

            //Disable dead body gravity
            if (der2d != null)
            {
                // Zero gravity keeps the body from falling under 2D physics.
                der2d.gravityScale = 0f;
            }

            ThreadPredicate.systemPredicate.Add(id, new ThreadPredicate.MapperTaskComp()
            {
                m_PoolIssuer = draggingPlayer,
                m_WriterIssuer = deadPlayer,
                _HelperIssuer = deadBody,
                adapterIssuer = drpos,
                _TestIssuer = depos,
                utilsIssuer = drr2d,
                _ProductIssuer = der2d,
                _MerchantIssuer = targetPos
            });
        }

        public static void RemoveDragBodyProperty(byte id)
        {
            // The indexer throws KeyNotFoundException for an unknown id. An entry whose body has
            // no rigidbody is not removed.
            if (systemPredicate[id] != null && systemPredicate[id]._ProductIssuer != null)
            {
                //Stop body movement
                systemPredicate[id]._ProductIssuer.velocity = Vector3.zero;

                //Remove from dictionary
                systemPredicate.Remove(id);
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException if the id is not dragging.
        /// </summary>
        public static MapperTaskComp GetDragBodyProperty(byte id)
        {
            return systemPredicate[id];
        }

    }
}
