using System;
using System.Collections.Generic;
using UnityEngine;
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Workers;
using TownOfImpostors.Wrappers;

namespace TownOfImpostors.Queues
{
    /// <summary>
    /// Footprint trails for the detective, the window in which killers leave bloody prints, and
    /// body-report records. All are keyed by PlayerId.
    /// </summary>
    public static class SingletonPredicateQueue
    {
        /// <summary>
        /// Seconds between footprint checks.
        /// </summary>
        public static float _ConnectionPredicate = 0.25f;
        /// <summary>
        /// Time gathered towards the next check. Only AddPrint resets it.
        /// </summary>
        public static float m_OrderPredicate = 0f;
        /// <summary>
        /// World units a player must move from their last print before a new one is laid.
        /// </summary>
        public static float m_PagePredicate = 0.5f;

        public static Color _ErrorPredicate = new Color(0.5921569f, 0.62352943f, 0.6784314f, 1f);

        /// <summary>
        /// Killer PlayerId mapped to the UTC time of the kill. While an entry exists, that player's
        /// prints also get a blood print.
        /// </summary>
        public static Dictionary<byte, DateTime> _ListPredicate = new Dictionary<byte, DateTime>();
        public static Dictionary<byte, PageIssuer> _BasePredicate = new Dictionary<byte, PageIssuer>();

        public static Dictionary<byte, Vector3> collectionPredicate = new Dictionary<byte, Vector3>();

        public static List<FacadeIssuerWrapper> _PoolPredicate = new List<FacadeIssuerWrapper>();

        /// <summary>
        /// One footprint: its object, its full lifetime, its remaining lifetime and its renderer.
        /// </summary>
        public class FacadeIssuerWrapper
        {
            public GameObject attributeIssuer;
            public float regIssuer;
            public float m_ConnectionIssuer;
            public SpriteRenderer m_OrderIssuer;
        }

        /// <summary>
        /// Record of a dead body: when the kill happened and whether the body was moved.
        /// </summary>
        public class PageIssuer
        {
            public byte errorIssuer;
            public byte m_ListIssuer;
            public DateTime baseIssuer;
            public bool _CollectionIssuer;
        }

        /// <summary>
        /// Only the first kill time is kept, so another kill before expiry does not extend the
        /// window.
        /// </summary>
        public static void AddKiller(PlayerControl refPlayer)
        {
            if (refPlayer != null && !SingletonPredicateQueue._ListPredicate.ContainsKey(refPlayer.PlayerId))
            {
                SingletonPredicateQueue._ListPredicate.Add(refPlayer.PlayerId, DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Runs only for a local player who is the detective. Fading happens every frame; new
        /// prints are laid only after the interval.
        /// </summary>
        public static void DetectiveUpdate()
        {
            if (PlayerControl.LocalPlayer != null && TownOfImpostors.Composer.CustomRoles.IsDetective(PlayerControl.LocalPlayer.PlayerId))
            {
                UpdateFootprints();

                m_OrderPredicate += Time.deltaTime;
                // Once the interval has passed, players are checked every frame until one lays a
                // print, because only AddPrint resets the timer.
                if (m_OrderPredicate >= _ConnectionPredicate)
                {
                    for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                    {
                        if (PlayerControl.AllPlayerControls[i] != null && !PlayerExtensions.IsLocalPlayer(PlayerControl.AllPlayerControls[i]) && !PlayerExtensions.IsDead(PlayerControl.AllPlayerControls[i]))
                        {
                            CreateFootprint(PlayerControl.AllPlayerControls[i]);
                        }
                    }
                }

                // Killer expiry runs every frame, whether or not the interval has passed.
                for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                {
                    if (_ListPredicate.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId))
                    {
                        if ((DateTime.UtcNow - _ListPredicate[PlayerControl.AllPlayerControls[i].PlayerId]).Seconds > EventPredicateWorker.GetValueFromReference(LcidList.BloodyPrintsDuration))
                        {
                            _ListPredicate.Remove(PlayerControl.AllPlayerControls[i].PlayerId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On first sight this only records the position, so no print appears until the player
        /// moves more than 0.5 units.
        /// </summary>
        public static void CreateFootprint(PlayerControl refPlayer)
        {
            if (!collectionPredicate.ContainsKey(refPlayer.PlayerId))
            {
                collectionPredicate.Add(refPlayer.PlayerId, refPlayer.transform.position);

            }

            // Players in a vent leave no prints, and their last print spot is kept.
            if (!refPlayer.inVent)
            {
                if (Vector3.Distance(refPlayer.transform.position, collectionPredicate[refPlayer.PlayerId]) > m_PagePredicate)
                {
                    AddPrint(refPlayer, false);
                    // A blood print is stacked on the plain one for a recent killer, or for a
                    // jester when LeavingBloodyPrints is set.
                    if (_ListPredicate.ContainsKey(refPlayer.PlayerId) || (CustomRoles.IsJester(refPlayer.PlayerId) && ProcessPredicateWorker.LeavingBloodyPrints))
                    {
                        AddPrint(refPlayer, true);
                    }
                }
            }
        }

        public static void AddPrint(PlayerControl refPlayer, bool bloodprint)
        {
            GameObject gameObject = new GameObject(refPlayer.transform.name + "_footprint");
            gameObject.transform.SetParent(refPlayer.transform.parent, false);

            // Direction of travel in the XY plane. Moving along +x gives Quaternion.Euler(0,0,90)
            // * (1,0,0) = (0,1,0). LookRotation then returns angle 0, and the offset below makes
            // it -90.
            Vector3 perpendicular = (new Vector3(refPlayer.transform.position.x, refPlayer.transform.position.y, 0) - new Vector3(collectionPredicate[refPlayer.PlayerId].x, collectionPredicate[refPlayer.PlayerId].y, 0)).normalized;
            Vector3 rotation = Quaternion.LookRotation(Vector3.forward, (Quaternion.Euler(0, 0, 90) * perpendicular)).eulerAngles;

            gameObject.transform.eulerAngles = rotation + new Vector3(0, 0, -90);

            // Placed 0.2 units below the player's position.
            gameObject.transform.localPosition = refPlayer.transform.position + new Vector3(0f, -0.2f, 0f);

            // z is raised by 0.5 so the print draws behind the player.
            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z + 0.5f);

            SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();

            if (!bloodprint)
            {
                // The anonymous option or Setter.val makes every print the same grey.
                if (EventPredicateWorker.GetBoolFromReference(LcidList.AnonymousFootprints) || Workers.Setter.val)
                {
                    spriteRenderer.color = SingletonPredicateQueue._ErrorPredicate;
                }
                else
                {
                    if (Mapping.IsDisguised(refPlayer) && EventPredicateWorker.GetBoolFromReference(LcidList.DisguisedFootprints))
                    {
                        // A disguised player's print takes the colour of the player whose id
                        // Mapping.m_Comparator holds for them.
                        var pl = IssuerTask.GetPlayerById(Mapping.m_Comparator[refPlayer.PlayerId]);
                        spriteRenderer.color = PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(pl)];
                    }
                    else
                    {
                        spriteRenderer.color = PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(refPlayer)];
                    }
                }

                spriteRenderer.sprite = Visitor.state[Thread._PoolThread];
                spriteRenderer.sortingOrder = 0;
            }
            else
            {
                spriteRenderer.sprite = Visitor.state[Thread.m_PredicateThread];
                spriteRenderer.sortingOrder = 0;
                // The blood print is nudged slightly toward the camera so it draws over the plain
                // print at the same spot.
                gameObject.transform.localPosition -= new Vector3(0, 0, 0.00001f);
            }

            // The print spot is updated and the shared timer reset here, so the interval counts
            // from the last print laid by anyone.
            SingletonPredicateQueue.collectionPredicate[refPlayer.PlayerId] = refPlayer.transform.position;
            SingletonPredicateQueue.m_OrderPredicate = 0;

            // Lives 5 seconds. Both values start equal, so alpha starts at 1.
            _PoolPredicate.Add(new FacadeIssuerWrapper()
            {
                attributeIssuer = gameObject,
                regIssuer = 5.0f,
                m_ConnectionIssuer = 5.0f,
                m_OrderIssuer = spriteRenderer
            }
           );
        }

        public static void UpdateFootprints()
        {
            for (int i = 0; i < _PoolPredicate.Count; i++)
            {
                _PoolPredicate[i].m_ConnectionIssuer -= Time.deltaTime;

                // Alpha is remaining over total: 2.5 s left of 5 gives 0.5.
                _PoolPredicate[i].m_OrderIssuer.color = new Color(_PoolPredicate[i].m_OrderIssuer.color.r, _PoolPredicate[i].m_OrderIssuer.color.g, _PoolPredicate[i].m_OrderIssuer.color.b, _PoolPredicate[i].m_ConnectionIssuer / _PoolPredicate[i].regIssuer);

                if (_PoolPredicate[i].m_ConnectionIssuer <= 0)
                {
                    UnityEngine.Object.Destroy(_PoolPredicate[i].attributeIssuer);
                    _PoolPredicate.RemoveAt(i);
                    i--;
                }
            }
        }

        public static void RemoveAllFootprints()
        {
            for (int i = 0; i < _PoolPredicate.Count; i++)
            {
                UnityEngine.Object.Destroy(_PoolPredicate[i].attributeIssuer);
            }
            _PoolPredicate.Clear();
        }

        /// <summary>
        /// Elapsed time is rounded to whole seconds, e.g. 12.6 s shows as 13.
        /// </summary>
        public static string GetReportMessage(PageIssuer info)
        {
            string movedStr;
            if (info._CollectionIssuer)
            {
                movedStr = "<color=red>was</color>";
            }
            else
            {
                movedStr = "<color=red>was not</color>";
            }

            return string.Format("<color=#a52a2aff>Body Report:</color> This individual was killed <color=red>{0}</color>s ago. ", Math.Round((float)(DateTime.UtcNow - info.baseIssuer).TotalMilliseconds / 1000)) + "The body " + movedStr + " moved.";
        }

        /// <summary>
        /// Adding the same player again replaces the record, which resets the kill time and the
        /// moved flag.
        /// </summary>
        public static void AddDeadPlayer(PlayerControl targetPlayer)
        {
            PageIssuer deadPlayer = new PageIssuer()
            {
                errorIssuer = targetPlayer.PlayerId,
                m_ListIssuer = targetPlayer.PlayerId,
                baseIssuer = DateTime.UtcNow,
                _CollectionIssuer = false
            };

            if (_BasePredicate.ContainsKey(targetPlayer.PlayerId))
            {
                SingletonPredicateQueue._BasePredicate[targetPlayer.PlayerId] = deadPlayer;
            }
            else
            {
                SingletonPredicateQueue._BasePredicate.Add(targetPlayer.PlayerId, deadPlayer);
            }
        }

        public static void Reset()
        {
            // Only the interval and the timer are restored. The spawn distance is left as it is.
            SingletonPredicateQueue._ConnectionPredicate = 0.25f;
            SingletonPredicateQueue.m_OrderPredicate = 0;

            // Print objects are destroyed before the list is cleared so none stay in the scene.
            for (int i = 0; i < _PoolPredicate.Count; i++)
            {
                UnityEngine.Object.Destroy(_PoolPredicate[i].attributeIssuer);
            }
            _PoolPredicate.Clear();

            SingletonPredicateQueue.collectionPredicate.Clear();
            SingletonPredicateQueue._BasePredicate.Clear();
            SingletonPredicateQueue._ListPredicate.Clear();
        }

    }
}
