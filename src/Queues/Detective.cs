/*
 * For a local player who is a detective, leaves fading footprints behind every other living
 * player, and builds the text of a body report. DetectiveUpdate drives the cycle: each frame it
 * fades old prints through UpdateFootprints, and once FootprintTimer reaches FootprintInterval it
 * calls CreateFootprint for each player. CreateFootprint only lays a print after that player has
 * moved more than FootprintDistance since their last print. KillTimes marks recent killers so
 * their prints get a blood layer, and its entries expire according to the BloodyPrintsDuration
 * option. DeadPlayers holds a kill record per victim, which GetReportMessage turns into a report.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Workers;
using TownOfImpostors.Wrappers;

namespace TownOfImpostors.Queues
{
    public static class Detective
    {
        /// <summary>
        /// Seconds between footprint checks; Reset sets it back to 0.25.
        /// </summary>
        public static float FootprintInterval = 0.25f;
        /// <summary>
        /// Adds up frame time, and only AddPrint sets it back to 0. Once the interval has passed,
        /// the check therefore repeats every frame until some player has moved far enough to lay a
        /// print.
        /// </summary>
        public static float FootprintTimer = 0f;
        public static float FootprintDistance = 0.5f;

        public static Color AnonymousFootprintColor = new Color(0.5921569f, 0.62352943f, 0.6784314f, 1f);

        public static Dictionary<byte, DateTime> KillTimes = new Dictionary<byte, DateTime>();
        public static Dictionary<byte, DeadPlayer> DeadPlayers = new Dictionary<byte, DeadPlayer>();

        /// <summary>
        /// Holds each player's position at their last print, or where they were first seen. Both
        /// the distance check and the print direction are measured from it.
        /// </summary>
        public static Dictionary<byte, Vector3> LastPrintPositions = new Dictionary<byte, Vector3>();

        public static List<Footprint> Footprints = new List<Footprint>();

        public class Footprint
        {
            public GameObject PrintObject;
            /// <summary>
            /// Lifetime and RemainingTime both start at 5 seconds, and their ratio gives the
            /// print's alpha.
            /// </summary>
            public float Lifetime;
            public float RemainingTime;
            public SpriteRenderer PrintRenderer;
        }

        public class DeadPlayer
        {
            public byte PlayerId;
            /// <summary>
            /// AddDeadPlayer sets this equal to PlayerId.
            /// </summary>
            public byte BodyId;
            public DateTime KillTime;
            /// <summary>
            /// Chooses between "was" and "was not" in GetReportMessage.
            /// </summary>
            public bool WasMoved;
        }

        /// <summary>
        /// Does nothing when the player already has an entry, so the first recorded time stands
        /// until DetectiveUpdate expires it or Reset clears it.
        /// </summary>
        public static void AddKiller(PlayerControl refPlayer)
        {
            if (refPlayer != null && !Detective.KillTimes.ContainsKey(refPlayer.PlayerId))
            {
                Detective.KillTimes.Add(refPlayer.PlayerId, DateTime.UtcNow);
            }
        }

        public static void DetectiveUpdate()
        {
            if (PlayerControl.LocalPlayer != null && TownOfImpostors.Composer.CustomRoles.IsDetective(PlayerControl.LocalPlayer.PlayerId))
            {
                UpdateFootprints();

                FootprintTimer += Time.deltaTime;
                if (FootprintTimer >= FootprintInterval)
                {
                    // The local player and dead players never get prints.
                    for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                    {
                        if (PlayerControl.AllPlayerControls[i] != null && !PlayerExtensions.IsLocalPlayer(PlayerControl.AllPlayerControls[i]) && !PlayerExtensions.IsDead(PlayerControl.AllPlayerControls[i]))
                        {
                            CreateFootprint(PlayerControl.AllPlayerControls[i]);
                        }
                    }
                }

                for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                {
                    // Removes expired entries from KillTimes, which ends that player's blood
                    // prints.
                    if (KillTimes.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId))
                    {
                        if ((DateTime.UtcNow - KillTimes[PlayerControl.AllPlayerControls[i].PlayerId]).Seconds > CustomGameOptions.GetValueFromReference(OptionReference.BloodyPrintsDuration))
                        {
                            KillTimes.Remove(PlayerControl.AllPlayerControls[i].PlayerId);
                        }
                    }
                }
            }
        }

        public static void CreateFootprint(PlayerControl refPlayer)
        {
            // A player's first sighting only records their position, so no print is laid until
            // they move more than FootprintDistance from there.
            if (!LastPrintPositions.ContainsKey(refPlayer.PlayerId))
            {
                LastPrintPositions.Add(refPlayer.PlayerId, refPlayer.transform.position);

            }

            // A player in a vent lays no print and their last position is not updated, so the next
            // print after they leave is measured from their last print.
            if (!refPlayer.inVent)
            {
                if (Vector3.Distance(refPlayer.transform.position, LastPrintPositions[refPlayer.PlayerId]) > FootprintDistance)
                {
                    AddPrint(refPlayer, false);
                    // A blood print is stacked on the plain one for a recent killer, or for a
                    // jester when LeavingBloodyPrints is set.
                    if (KillTimes.ContainsKey(refPlayer.PlayerId) || (CustomRoles.IsJester(refPlayer.PlayerId) && JesterState.LeavingBloodyPrints))
                    {
                        AddPrint(refPlayer, true);
                    }
                }
            }
        }

        /// <summary>
        /// Lays one print for the player, pointed along their travel since the last print and
        /// placed 0.2 below them, then updates LastPrintPositions and sets FootprintTimer back to
        /// 0.
        /// </summary>
        public static void AddPrint(PlayerControl refPlayer, bool bloodprint)
        {
            GameObject gameObject = new GameObject(refPlayer.transform.name + "_footprint");
            gameObject.transform.SetParent(refPlayer.transform.parent, false);

            Vector3 direction = (new Vector3(refPlayer.transform.position.x, refPlayer.transform.position.y, 0) - new Vector3(LastPrintPositions[refPlayer.PlayerId].x, LastPrintPositions[refPlayer.PlayerId].y, 0)).normalized;
            // Rotates the direction by 90 degrees and uses it as the up vector for LookRotation,
            // then subtracts 90 from z, so the sprite's up axis points along the direction of
            // travel. For example, moving right gives a direction of (1, 0), which rotates to (0,
            // 1). LookRotation then yields z = 0, and the final z of -90 turns the sprite's up
            // axis to face right.
            Vector3 rotation = Quaternion.LookRotation(Vector3.forward, (Quaternion.Euler(0, 0, 90) * direction)).eulerAngles;

            gameObject.transform.eulerAngles = rotation + new Vector3(0, 0, -90);

            // The player's world position is written as a local position under the player's parent
            // and shifted 0.2 down. The next line then moves the print 0.5 further along z.
            gameObject.transform.localPosition = refPlayer.transform.position + new Vector3(0f, -0.2f, 0f);

            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z + 0.5f);

            SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();

            if (!bloodprint)
            {
                // The anonymous option or CommsAnonymity.IsActive makes every print the same grey.
                if (CustomGameOptions.GetBoolFromReference(OptionReference.AnonymousFootprints) || Workers.CommsAnonymity.IsActive)
                {
                    spriteRenderer.color = Detective.AnonymousFootprintColor;
                }
                else
                {
                    // The disguise colour is used only when the DisguisedFootprints option is also
                    // on; otherwise a disguised player's own colour shows.
                    if (Disguises.IsDisguised(refPlayer) && CustomGameOptions.GetBoolFromReference(OptionReference.DisguisedFootprints))
                    {
                        // A disguised player's print takes the colour of the player whose id
                        // Disguises.DisguisedAs holds for them.
                        var disguisePlayer = Utils.GetPlayerById(Disguises.DisguisedAs[refPlayer.PlayerId]);
                        spriteRenderer.color = PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(disguisePlayer)];
                    }
                    else
                    {
                        spriteRenderer.color = PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(refPlayer)];
                    }
                }

                spriteRenderer.sprite = CustomSprites.Sprites[SpriteName._PoolThread];
                spriteRenderer.sortingOrder = 0;
            }
            else
            {
                // The blood print shares sortingOrder 0 with the plain print at the same spot, so
                // its z is lowered by 0.00001 to give the two prints a set depth order.
                spriteRenderer.sprite = CustomSprites.Sprites[SpriteName.m_PredicateThread];
                spriteRenderer.sortingOrder = 0;
                gameObject.transform.localPosition -= new Vector3(0, 0, 0.00001f);
            }

            Detective.LastPrintPositions[refPlayer.PlayerId] = refPlayer.transform.position;
            Detective.FootprintTimer = 0;

            Footprints.Add(new Footprint()
            {
                PrintObject = gameObject,
                Lifetime = 5.0f,
                RemainingTime = 5.0f,
                PrintRenderer = spriteRenderer
            }
           );
        }

        /// <summary>
        /// Alpha falls linearly with RemainingTime / Lifetime, so 2.5 seconds left of 5 gives 0.5.
        /// Expired prints are destroyed and removed, and i steps back so the element that slides
        /// into the freed index is not skipped.
        /// </summary>
        public static void UpdateFootprints()
        {
            for (int i = 0; i < Footprints.Count; i++)
            {
                Footprints[i].RemainingTime -= Time.deltaTime;

                Footprints[i].PrintRenderer.color = new Color(Footprints[i].PrintRenderer.color.r, Footprints[i].PrintRenderer.color.g, Footprints[i].PrintRenderer.color.b, Footprints[i].RemainingTime / Footprints[i].Lifetime);

                if (Footprints[i].RemainingTime <= 0)
                {
                    UnityEngine.Object.Destroy(Footprints[i].PrintObject);
                    Footprints.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Destroys every print object and then empties the list, leaving the timer and the last
        /// positions untouched.
        /// </summary>
        public static void RemoveAllFootprints()
        {
            for (int i = 0; i < Footprints.Count; i++)
            {
                UnityEngine.Object.Destroy(Footprints[i].PrintObject);
            }
            Footprints.Clear();
        }

        public static string GetReportMessage(DeadPlayer info)
        {
            string movedStr;
            if (info.WasMoved)
            {
                movedStr = "<color=red>was</color>";
            }
            else
            {
                movedStr = "<color=red>was not</color>";
            }

            // Elapsed time is rounded to whole seconds, so 12,600 ms becomes 12.6 and rounds to
            // 13.
            return string.Format("<color=#a52a2aff>Body Report:</color> This individual was killed <color=red>{0}</color>s ago. ", Math.Round((float)(DateTime.UtcNow - info.KillTime).TotalMilliseconds / 1000)) + "The body " + movedStr + " moved.";
        }

        /// <summary>
        /// Replaces any earlier record for the same player, which restarts its kill time and sets
        /// WasMoved back to false.
        /// </summary>
        public static void AddDeadPlayer(PlayerControl targetPlayer)
        {
            DeadPlayer deadPlayer = new DeadPlayer()
            {
                PlayerId = targetPlayer.PlayerId,
                BodyId = targetPlayer.PlayerId,
                KillTime = DateTime.UtcNow,
                WasMoved = false
            };

            if (DeadPlayers.ContainsKey(targetPlayer.PlayerId))
            {
                Detective.DeadPlayers[targetPlayer.PlayerId] = deadPlayer;
            }
            else
            {
                Detective.DeadPlayers.Add(targetPlayer.PlayerId, deadPlayer);
            }
        }

        /// <summary>
        /// Besides clearing the lists, this destroys the live print objects. FootprintDistance and
        /// the anonymous colour are left as they are.
        /// </summary>
        public static void Reset()
        {
            Detective.FootprintInterval = 0.25f;
            Detective.FootprintTimer = 0;

            for (int i = 0; i < Footprints.Count; i++)
            {
                UnityEngine.Object.Destroy(Footprints[i].PrintObject);
            }
            Footprints.Clear();

            Detective.LastPrintPositions.Clear();
            Detective.DeadPlayers.Clear();
            Detective.KillTimes.Clear();
        }

    }
}
