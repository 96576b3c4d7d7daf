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
    public static class Field
    {
        /// <summary>
        /// UI icon for one doused player in the on-screen list.
        /// </summary>
        public class IndexerTaskComp
        {
            public GameObject exceptionTask;
            public SpriteRenderer fieldTask;
            public AspectPosition _IdentifierTask;
        }
        public static bool m_Request = false;
        public static PlayerControl _Object = null;
        public static PlayerControl m_Map = null;
        /// <summary>
        /// Doused players by id. Membership is what CheckDousedPlayers, GetClosestPlayer and
        /// DousingTargetUpdate test.
        /// </summary>
        public static Dictionary<byte, IndexerTaskComp> _Broadcaster = new Dictionary<byte, IndexerTaskComp>();
        /// <summary>
        /// Seconds left on the current douse; counts down to 0.
        /// </summary>
        public static float m_Message = 0f;
        public static SpriteRenderer m_Instance = null;
        public static SpriteRenderer m_Config = null;
        public static Sprite _Method = null;
        public static Material m_Process = null;
        public static bool m_Callback = false;
        /// <summary>
        /// Douses left before a refuel; the refuel arrow shows once it reaches 0 or below.
        /// </summary>
        public static int m_Event = 0;
        public static PlayerControl _Rule;
        public static GameData.OFKOJOKOOAK _Param;
        public static bool initializer;
        public static ArrowBehaviour m_Mock = null;
        public static Transform database = null;
        /// <summary>
        /// Captures the local player's sprite and material, which later serve as the template for
        /// doused-player icons.
        /// </summary>
        public static void Setup()
        {
            _Method = PlayerExtensions.GetPlayerRenderer(PlayerControl.LocalPlayer).sprite;
            m_Process = PlayerExtensions.GetPlayerRenderer(PlayerControl.LocalPlayer).material;

            if (CustomRoles.IsArsonist(PlayerControl.LocalPlayer.PlayerId) && CustomGameOptions.GetBoolFromReference(OptionReference.ArsonistMustRefuel))
            {
                m_Event = CustomGameOptions.GetValueFromReference(OptionReference.ArsonistDouseCount);
                AddArrow();
            }

            // Back and fill of the progress bar both sit 0.8 above the local player; the fill
            // starts 0.297 further left so that scaling its x grows it from the left.
            m_Instance = new GameObject("ProgressBarBack").AddComponent<SpriteRenderer>();
            m_Instance.transform.SetParent(PlayerControl.LocalPlayer.transform, false);
            m_Instance.sprite = Visitor.state[SpriteName.ArsonistProgressBack];
            m_Instance.transform.position += new Vector3(0, 0.8f, 0);
            m_Instance.gameObject.layer = 5;
            m_Instance.sortingOrder = 0;

            m_Config = new GameObject("ProgressBar").AddComponent<SpriteRenderer>();
            m_Config.transform.SetParent(PlayerControl.LocalPlayer.transform, false);
            m_Config.sprite = Visitor.state[SpriteName.ArsonistProgressMid];
            m_Config.transform.position += new Vector3(-0.297f, 0.8f, 0);
            m_Config.color = CustomRoles.Roles[Role.Arsonist].Info.Color;
            m_Config.gameObject.layer = 5;
            m_Config.sortingOrder = 1;

            // Both parts start hidden; StartDousing shows them.
            m_Instance.gameObject.SetActive(false);
            m_Config.gameObject.SetActive(false);
        }
        public static void AddArrow()
        {
            if (CustomGameOptions.GetBoolFromReference(OptionReference.ArsonistMustRefuel))
            {
                // Several object names are tried because the refuel console has a different name
                // depending on the map.
                GameObject gascanConsole = GameObject.Find("gasCanConsole");

                if (gascanConsole == null)
                {
                    gascanConsole = GameObject.Find("panel_gascan");
                }

                if (gascanConsole != null)
                {
                    database = gascanConsole.transform;
                }

                GameObject arrowParent = new GameObject("ArsonistArrowParent");
                arrowParent.transform.SetParent(PlayerControl.LocalPlayer.transform, false);

                GameObject arrow = new GameObject("ArsonistArrow");
                arrow.transform.SetParent(arrowParent.transform, false);

                ArrowBehaviour arrowBehaviour = arrow.AddComponent<ArrowBehaviour>();
                SpriteRenderer sprite = arrow.AddComponent<SpriteRenderer>();
                arrowBehaviour.image = sprite;

                arrow.layer = 5;
                sprite.sprite = Visitor.state[SpriteName.DousingArrow];
                sprite.sortingOrder = -5;
                sprite.flipX = false;
                m_Mock = arrowBehaviour;
            }
        }
        /// <summary>
        /// Runs the target search, douse progress and doused check every frame, then keeps the
        /// refuel arrow pointed at the console.
        /// </summary>
        public static void Update()
        {
            m_Map = GetClosestPlayer(PlayerControl.LocalPlayer, true);
            DousingTargetUpdate();
            CheckDousedPlayers();

            if (CustomGameOptions.GetBoolFromReference(OptionReference.ArsonistMustRefuel))
            {
                if (database != null)
                {
                    // m_Mock is set only in AddArrow; this line assumes AddArrow has already run.
                    m_Mock.target = database.transform.position;

                    if (m_Event <= 0)
                    {
                        m_Mock.gameObject.SetActive(true);
                    }
                    else
                    {
                        m_Mock.gameObject.SetActive(false);
                    }
                }
                else
                {
                    // Retries the search each frame until a console is found; task_gas is tried
                    // here as well.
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
                        database = gascanConsole.transform;
                    }
                }
            }
        }
        public static void ClearArsonistTasks()
        {
            if (_Rule == null)
            {
                return;
            }

            // Tasks are gathered first and removed afterwards, so myTasks is not changed while it
            // is indexed.
            List<PlayerTask> taskList = new List<PlayerTask>();
            for (int i = 0; i < _Rule.myTasks.Count; i++)
            {
                if (!Utils.SabotageTaskTypes.Contains(_Rule.myTasks[i].TaskType))
                {
                    taskList.Add(_Rule.myTasks[i]);
                }
            }

            for (int j = 0; j < taskList.Count; j++)
            {
                _Rule.RemoveTask(taskList[j]);
            }
        }
        /// <summary>
        /// m_Callback ends true only when every living non-local player is already doused; dead
        /// players never clear it.
        /// </summary>
        public static void CheckDousedPlayers()
        {
            m_Callback = true;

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
                        if (_Broadcaster.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (!_Broadcaster.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId))
                        {
                            m_Callback = false;
                        }
                    }
                }
            }

            List<byte> list = _Broadcaster.Keys.ToList();
            for (int i = 0; i < list.Count; i++)
            {
                IndexerTaskComp panel = null;
                if (_Broadcaster.TryGetValue(list[i], out panel))
                {
                    // Icons are laid out five per row: index 7 gives (0.25+0.2*2, 1.3+0.25*1) =
                    // (0.65, 1.55).
                    panel._IdentifierTask.DistanceFromEdge = new Vector3(0.25f + 0.2f * (i % 5), 1.3f + 0.25f * (i / 5), 0);
                    panel._IdentifierTask.AdjustPosition();
                }
            }
        }
        public static void ShowDeadPlayers()
        {
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerExtensions.PlayerDataNotNull(PlayerControl.AllPlayerControls[i]))
                {
                    if (PlayerExtensions.IsDead(PlayerControl.AllPlayerControls[i]))
                    {
                        if (_Broadcaster.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId))
                        {
                            // Doused players who have died keep their icon, drawn at half alpha.
                            _Broadcaster[PlayerControl.AllPlayerControls[i].PlayerId].fieldTask.color = new Color(1f, 1f, 1f, 0.5f);
                        }
                    }
                }
            }
        }
        public static void DousingTargetUpdate()
        {
            if (m_Request && _Object != null)
            {
                m_Message -= Time.deltaTime;

                // Fill ratio is 1 - remaining/total; with a total of 3 and 1 left the scale is
                // about 0.67. A total of 0 divides by zero.
                m_Config.transform.localScale = new Vector3(1f - m_Message / CustomGameOptions.GetValueFromReference(OptionReference.ArsonistDouseTime), 1f, 1f);

                // Dousing stops if the target vents or dies, the local player dies, or the gap
                // goes past 1.0.
                if (_Object.inVent || PlayerExtensions.IsDead(_Object) || PlayerExtensions.IsDead(PlayerControl.LocalPlayer) || Utils.GetTrueDistBetweenPlayers(PlayerControl.LocalPlayer, _Object) > 1.0)
                {
                    StopDousing();
                }

                // _Object is checked again because the StopDousing call above may have cleared it.
                if (m_Message <= 0f && _Object != null)
                {
                    if (!_Broadcaster.ContainsKey(_Object.PlayerId))
                    {
                        // Each new douse uses up one refuel charge.
                        m_Event--;

                        GameObject holder = _Object.transform.GetComponentInChildren<TextRenderer>().gameObject;
                        GameObject indicator = new GameObject("DousedIndicator");
                        indicator.transform.SetParent(holder.transform, false);
                        SpriteRenderer sprite = indicator.AddComponent<SpriteRenderer>();
                        sprite.sprite = Visitor.state[SpriteName.DousingIndicator];
                        indicator.transform.localPosition = new Vector3(-0.5f, -0.4f, 0f);

                        GameObject ind = new GameObject("DousedPlayerIcon");
                        ind.transform.SetParent(HudPatches.Hud.transform, false);
                        ind.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
                        SpriteRenderer sprit = ind.AddComponent<SpriteRenderer>();
                        AspectPosition aspectPosition = ind.AddComponent<AspectPosition>();
                        sprit.sprite = _Method;
                        sprit.material = m_Process;
                        // Icons share one material instance, so these colour sets may tint every
                        // icon made from it.
                        sprit.material.SetColor("_BackColor", PaletteAndSettings.GetShadowColors()[PlayerExtensions.GetColorId(_Object)]);
                        sprit.material.SetColor("_BodyColor", PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(_Object)]);
                        aspectPosition.Alignment = AspectPosition.FMKHPBKCONH.LeftTop;
                        // Uses the count before the Add below as this icon's index, matching the
                        // layout in CheckDousedPlayers.
                        aspectPosition.DistanceFromEdge = new Vector3(0.25f + 0.2f * (_Broadcaster.Count % 5), 1.3f + 0.25f * (_Broadcaster.Count / 5), 0);
                        aspectPosition.AdjustPosition();

                        _Broadcaster.Add(_Object.PlayerId, new IndexerTaskComp()
                        {
                            exceptionTask = ind,
                            fieldTask = sprit,
                            _IdentifierTask = aspectPosition
                        });

                        // Ends a completed douse; a player already doused is not stopped here and
                        // ends only through the checks above.
                        StopDousing();
                    }
                }
            }
            else
            {
                StopDousing();
            }
        }

        /// <summary>
        /// Returns the nearest living, non-venting, not-yet-doused player other than refPlayer, or
        /// null. With raycastObjects, players with anything in between are skipped.
        /// </summary>
        public static PlayerControl GetClosestPlayer(PlayerControl refplayer, bool raycastObjects)
        {
            double num = double.MaxValue;
            PlayerControl result = null;

            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (!PlayerExtensions.PlayerDataNotNull(PlayerControl.AllPlayerControls[i]) || PlayerExtensions.IsDead(PlayerControl.AllPlayerControls[i]) || PlayerControl.AllPlayerControls[i].inVent || _Broadcaster.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId))
                {
                    continue;
                }
                else
                {
                    if (raycastObjects && Utils.AnyObjectsBetween(refplayer, PlayerControl.AllPlayerControls[i]))
                    {
                        continue;
                    }

                    if (PlayerControl.AllPlayerControls[i].PlayerId != refplayer.PlayerId)
                    {
                        double distance = Utils.GetTrueDistBetweenPlayers(PlayerControl.AllPlayerControls[i], refplayer);
                        if (distance < num)
                        {
                            num = distance;
                            result = PlayerControl.AllPlayerControls[i];
                        }
                    }
                }
            }
            return result;
        }
        public static void StartDousing(PlayerControl targetPlayer)
        {
            m_Request = true;
            _Object = targetPlayer;
            m_Message = CustomGameOptions.GetValueFromReference(OptionReference.ArsonistDouseTime);
            // Fill begins empty. m_Config is used without a null check here, so Setup must have
            // run.
            m_Config.transform.localScale = new Vector3(0f, 1f, 1f);
            m_Instance?.gameObject?.SetActive(true);
            m_Config?.gameObject?.SetActive(true);
        }
        public static void StopDousing()
        {
            m_Request = false;
            _Object = null;
            m_Instance?.gameObject?.SetActive(false);
            m_Config?.gameObject?.SetActive(false);
        }
        /// <summary>
        /// Drops references without destroying the objects; Setup must run again before dousing.
        /// </summary>
        public static void GameEndReset()
        {
            _Broadcaster.Clear();
            m_Map = null;
            _Object = null;
            m_Callback = false;
            m_Request = false;
            _Method = null;
            m_Process = null;
            m_Event = 0;
            database = null;
            m_Mock = null;

            m_Instance = null;
            m_Config = null;
        }
        public static void GameStartReset()
        {
            initializer = false;
        }
    }
}
