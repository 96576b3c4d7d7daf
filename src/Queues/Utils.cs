/*
 * Static helpers for game logic: an arsonist win check that runs after the lovers check, reading a
 * whole stream, picking a random list element, and finding the nearest living player, dead player,
 * body or vent to a reference player. The nearest-target searches all follow one pattern. Each
 * keeps a running minimum that starts at double.MaxValue, skips candidates that do not qualify
 * and, when raycastObjects is true, skips any candidate for which AnyObjectsBetween returns true.
 * Dead bodies come from the static DeadBodies cache, which UpdateDeadBodies refills from the scene
 * and Reset clears, so UpdateDeadBodies must run before GetClosestDeadBody or GetDeadBodyById can
 * see new bodies.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Wrappers;
using UnhollowerBaseLib;
using UnityEngine;

namespace TownOfImpostors.Queues {
    public static class Utils {
        /// <summary>
        /// LayerMask.GetMask combines the "Ship" and "Objects" layers into one bit mask, built once
        /// when the type initializes and passed to every test in AnyObjectsBetween.
        /// </summary>
        public static readonly int ShipAndObjectsLayerMask = LayerMask.GetMask(new Il2CppStringArray(new string[] { "Ship", "Objects" }));
        public static List<CBFIAGIGOFA> SabotageTaskTypes = new List<CBFIAGIGOFA>() { (CBFIAGIGOFA)19, (CBFIAGIGOFA)17, (CBFIAGIGOFA)16, (CBFIAGIGOFA)35, (CBFIAGIGOFA)20 };
        /// <summary>
        /// Cache of bodies keyed by DeadBody.ParentId; only UpdateDeadBodies fills it, and
        /// UpdateDeadBodies and Reset clear it, so lookups reflect the scene as of the last update.
        /// </summary>
        public static Dictionary<byte, DeadBody> DeadBodies = new Dictionary<byte, DeadBody>();

        /// <summary>
        /// The lovers check always runs first. The second check applies only while ArsonistState.Arsonist has
        /// player data, is alive and is still connected.
        /// </summary>
        public static void CheckWinConditions() {
            LoversManager.CheckLoverWin();
            if (PlayerExtensions.PlayerDataNotNull(ArsonistState.Arsonist) && !PlayerExtensions.IsDead(ArsonistState.Arsonist) && !PlayerExtensions.IsDisconnected(ArsonistState.Arsonist)) {
                // Stays true only if every player is an arsonist, disconnected or dead; the first
                // living, connected non-arsonist ends the scan.
                bool onlyArsonistLeft = true;
                for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++) {
                    PlayerControl player = PlayerControl.AllPlayerControls[i];
                    if (!CustomRoles.IsArsonist(player.PlayerId) && !PlayerExtensions.IsDisconnected(player) && !PlayerExtensions.IsDead(player)) {
                        onlyArsonistLeft = false;
                        break;
                    }
                }
                if (onlyArsonistLeft) {
                    // The method only sets state here, marking the arsonist as impostor and
                    // raising ArsonistWon; it does not end the game itself.
                    PlayerExtensions.SetImpostor(ArsonistState.Arsonist, true);
                    ArsonistState.ArsonistWon = true;
                }
            }
        }

        /// <summary>
        /// Copies the input from its current position to the end in 16384-byte chunks, writing only
        /// the count each Read returns, since a read may return fewer bytes than asked; e.g. 40000
        /// remaining bytes may arrive as 16384, 16384 and 7232. The input stream is neither closed
        /// nor rewound.
        /// </summary>
        public static byte[] ReadFully(Stream input) {
            byte[] buffer = new byte[16384];
            using (MemoryStream output = new MemoryStream()) {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0) {
                    output.Write(buffer, 0, read);
                }
                return output.ToArray();
            }
        }

        /// <summary>
        /// Extension that picks a uniformly random element; Unity's integer Range excludes its
        /// upper bound, so the index stays within 0..Count-1. An empty list yields default(T),
        /// which is null for reference types.
        /// </summary>
        public static T Random<T>(this IList<T> self) {
            if (self.Count > 0) {
                return self[UnityEngine.Random.Range(0, self.Count)];
            }
            return default(T);
        }

        /// <summary>
        /// Returns false when either player is null; otherwise passes the start point, unit
        /// direction, segment length and ShipAndObjectsLayerMask to IEPBCHBGDOA.HKFKKEKGLHF and
        /// returns its result.
        /// </summary>
        public static bool AnyObjectsBetween(PlayerControl refPlayer, PlayerControl targetPlayer) {
            if (refPlayer != null && targetPlayer != null) {
                Vector2 origin = refPlayer.GetTruePosition();
                Vector2 direction = targetPlayer.GetTruePosition() - origin;
                float distance = direction.magnitude;
                return IEPBCHBGDOA.HKFKKEKGLHF(origin, direction.normalized, distance, ShipAndObjectsLayerMask);
            }
            return false;
        }

        /// <summary>
        /// Same test toward a fixed point, with only refPlayer null-checked; if targetPos equals
        /// the start point, both the normalized direction and the distance are zero.
        /// </summary>
        public static bool AnyObjectsBetween(PlayerControl refPlayer, Vector2 targetPos) {
            if (refPlayer != null) {
                Vector2 origin = refPlayer.GetTruePosition();
                Vector2 direction = targetPos - origin;
                float distance = direction.magnitude;
                return IEPBCHBGDOA.HKFKKEKGLHF(origin, direction.normalized, distance, ShipAndObjectsLayerMask);
            }
            return false;
        }

        /// <summary>
        /// Returns every player whose PlayerId matches no entry of infection, compared through
        /// PlayerExtensions.GetPlayerId; dead and disconnected players are not filtered out, and an
        /// empty infection array returns all players.
        /// </summary>
        public static List<PlayerControl> GetCrewMates(Il2CppReferenceArray<GameData.OFKOJOKOOAK> infection) {
            List<PlayerControl> crewmates = new List<PlayerControl>();
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++) {
                bool infected = false;
                for (int j = 0; j < infection.Count; j++) {
                    if (PlayerControl.AllPlayerControls[i].PlayerId == PlayerExtensions.GetPlayerId(infection[j])) {
                        infected = true;
                        break;
                    }
                }
                if (!infected) {
                    crewmates.Add(PlayerControl.AllPlayerControls[i]);
                }
            }
            return crewmates;
        }

        /// <summary>
        /// The reference player must not be null, because its PlayerId is read for every
        /// candidate. Returns null when no player qualifies.
        /// </summary>
        public static PlayerControl GetClosestPlayer(PlayerControl refPlayer, bool raycastObjects) {
            double closestDistance = double.MaxValue;
            PlayerControl closest = null;
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++) {
                PlayerControl player = PlayerControl.AllPlayerControls[i];
                // Skips players without data, dead ones and those in a vent; only a strictly
                // smaller distance replaces the best, so on a tie the earlier player in the list
                // wins.
                if (!PlayerExtensions.PlayerDataNotNull(player) || PlayerExtensions.IsDead(player) || player.inVent) {
                    continue;
                }
                if (raycastObjects && AnyObjectsBetween(refPlayer, player)) {
                    continue;
                }
                if (player.PlayerId != refPlayer.PlayerId) {
                    double distance = GetTrueDistBetweenPlayers(player, refPlayer);
                    if (distance < closestDistance) {
                        closestDistance = distance;
                        closest = player;
                    }
                }
            }
            return closest;
        }

        /// <summary>
        /// Same search as GetClosestPlayer but keeps only dead players with data, without checking
        /// vent state; refPlayer must not be null, and null is returned when none qualify.
        /// </summary>
        public static PlayerControl GetClosestDeadPlayer(PlayerControl refPlayer, bool raycastObjects) {
            double closestDistance = double.MaxValue;
            PlayerControl closest = null;
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++) {
                PlayerControl player = PlayerControl.AllPlayerControls[i];
                if (!PlayerExtensions.PlayerDataNotNull(player) || !PlayerExtensions.IsDead(player)) {
                    continue;
                }
                if (raycastObjects && AnyObjectsBetween(refPlayer, player)) {
                    continue;
                }
                if (player.PlayerId != refPlayer.PlayerId) {
                    double distance = GetTrueDistBetweenPlayers(player, refPlayer);
                    if (distance < closestDistance) {
                        closestDistance = distance;
                        closest = player;
                    }
                }
            }
            return closest;
        }

        /// <summary>
        /// Reads the DeadBodies cache rather than the scene. Bodies whose ParentId maps to no
        /// player with data, or to refPlayer itself, are skipped. Distance is measured from the
        /// body's local position to refPlayer's true position.
        /// </summary>
        public static DeadBody GetClosestDeadBody(PlayerControl refPlayer, bool raycastObjects) {
            double closestDistance = double.MaxValue;
            DeadBody closest = null;
            List<DeadBody> bodies = new List<DeadBody>();
            if (DeadBodies != null) {
                bodies = DeadBodies.Values.ToList();
            }
            if (bodies != null && bodies.Count > 0) {
                for (int i = 0; i < bodies.Count; i++) {
                    DeadBody body = bodies[i];
                    if (body == null || body.transform == null) {
                        continue;
                    }
                    Vector2 bodyPosition = body.transform.localPosition;
                    if (raycastObjects && AnyObjectsBetween(refPlayer, bodyPosition)) {
                        continue;
                    }
                    PlayerControl owner = GetPlayerById(body.ParentId);
                    if (PlayerExtensions.PlayerDataNotNull(owner) && owner.PlayerId != refPlayer.PlayerId) {
                        double distance = Vector2.Distance(bodyPosition, refPlayer.GetTruePosition());
                        if (distance < closestDistance) {
                            closestDistance = distance;
                            closest = body;
                        }
                    }
                }
            }
            return closest;
        }

        /// <summary>
        /// Lookup by ParentId; returns null when absent, including when UpdateDeadBodies has not
        /// run since the body appeared.
        /// </summary>
        public static DeadBody GetDeadBodyById(byte id) {
            if (DeadBodies.ContainsKey(id)) {
                return DeadBodies[id];
            }
            return null;
        }

        /// <summary>
        /// Clearing first drops bodies that no longer exist; every ParentId must be unique, because
        /// Dictionary.Add throws ArgumentException on a repeated key.
        /// </summary>
        public static void UpdateDeadBodies() {
            DeadBodies.Clear();
            List<DeadBody> bodies = UnityEngine.Object.FindObjectsOfType<DeadBody>().ToList();
            if (bodies != null && bodies.Count > 0) {
                for (int i = 0; i < bodies.Count; i++) {
                    DeadBodies.Add(bodies[i].ParentId, bodies[i]);
                }
            }
        }

        /// <summary>
        /// Extension on byte that scans linearly and returns the first player with that id, or
        /// null.
        /// </summary>
        public static PlayerControl GetPlayerById(this byte id) {
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++) {
                if (PlayerControl.AllPlayerControls[i].PlayerId == id) {
                    return PlayerControl.AllPlayerControls[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Same scan over GameData.Instance.AllPlayers, which must be non-null; returns null when
        /// no entry's id matches.
        /// </summary>
        public static GameData.OFKOJOKOOAK GetPlayerInfoById(byte id) {
            for (int i = 0; i < GameData.Instance.AllPlayers.Count; i++) {
                if (PlayerExtensions.GetPlayerId(GameData.Instance.AllPlayers[i]) == id) {
                    return GameData.Instance.AllPlayers[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the scene for every Vent on each call and keeps the one nearest, by world
        /// position, to refPlayer's true position; refPlayer must not be null, and null is returned
        /// when there are no vents or all are blocked.
        /// </summary>
        public static Vent GetClosestVent(PlayerControl refPlayer, bool raycastObjects) {
            double closestDistance = double.MaxValue;
            Vent closest = null;
            List<Vent> vents = UnityEngine.Object.FindObjectsOfType<Vent>().ToList();
            if (vents != null && vents.Count > 0) {
                for (int i = 0; i < vents.Count; i++) {
                    Vector2 ventPosition = vents[i].transform.position;
                    if (raycastObjects && AnyObjectsBetween(refPlayer, ventPosition)) {
                        continue;
                    }
                    double distance = Vector2.Distance(ventPosition, refPlayer.GetTruePosition());
                    if (distance < closestDistance) {
                        closestDistance = distance;
                        closest = vents[i];
                    }
                }
            }
            return closest;
        }

        /// <summary>
        /// Planar Euclidean distance, e.g. player at (3,4) and body at (0,0) give sqrt(9+16) = 5;
        /// returns 0 when either argument is null, the same value as for coincident positions.
        /// </summary>
        public static double GetDistBetweenBodyAndPlayer(DeadBody body, PlayerControl refPlayer) {
            if (body != null && refPlayer != null) {
                Vector2 playerPosition = refPlayer.GetTruePosition();
                Vector3 bodyPosition = body.transform.localPosition;
                float dx = playerPosition.x - bodyPosition.x;
                float dy = playerPosition.y - bodyPosition.y;
                return System.Math.Sqrt(dx * dx + dy * dy);
            }
            return 0d;
        }

        /// <summary>
        /// Same formula for two players; the order of subtraction does not matter because dx and dy
        /// are squared.
        /// </summary>
        public static double GetTrueDistBetweenPlayers(PlayerControl player, PlayerControl refPlayer) {
            if (player != null && refPlayer != null) {
                Vector2 refPosition = refPlayer.GetTruePosition();
                Vector2 playerPosition = player.GetTruePosition();
                float dx = refPosition.x - playerPosition.x;
                float dy = refPosition.y - playerPosition.y;
                return System.Math.Sqrt(dx * dx + dy * dy);
            }
            return 0d;
        }

        /// <summary>
        /// Clears only the body cache; SabotageTaskTypes is left as it is.
        /// </summary>
        public static void Reset() {
            DeadBodies.Clear();
        }

        /// <summary>
        /// Keeps the text before the first '\n', so "Red" followed by a newline and a tag becomes
        /// "Red"; a name without a newline is returned whole, and a null name throws.
        /// </summary>
        public static string RemoveLineBreakFromName(string name) {
            return name.Split(new char[] { '\n' })[0];
        }
    }
}
