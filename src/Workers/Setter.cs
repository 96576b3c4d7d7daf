using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;
using TownOfImpostors.Common;
using TownOfImpostors.Queues;
using TownOfImpostors.Wrappers;

namespace TownOfImpostors.Workers
{
    /// <summary>
    /// Fades the local view to grey during a comms sabotage and back afterwards. _Value counts down
    /// from _Container (1) by deltaTime each frame, so each fade lasts about one second.
    /// </summary>
    public static class Setter
    {
        /// <summary>
        /// Flat grey that every player, decoy and body colour is lerped towards while anonymous.
        /// </summary>
        public static Color _Client = new Color(0.5921569f, 0.62352943f, 0.6784314f, 1f);
        public static bool val = false;
        public static bool dispatcher = false;
        public static bool _Bridge = false;
        public static float _Container = 1f;
        public static float _Value = 0f;
        public static List<SpriteRenderer> _Composer = new List<SpriteRenderer>();
        public static List<SpriteRenderer> reader = new List<SpriteRenderer>();
        public static List<SpriteRenderer> _Record = new List<SpriteRenderer>();
        public static Dictionary<byte, SpriteRenderer> server = new Dictionary<byte, SpriteRenderer>();
        /// <summary>
        /// Runs every frame. val follows whether the local player holds a FixComms task, and
        /// dispatcher makes the start and end transitions fire only once each.
        /// </summary>
        public static void CheckCommsSabotageActive()
        {
            if (PlayerControl.LocalPlayer != null && PlayerControl.LocalPlayer.myTasks != null)
            {
                for (int i = 0; i < PlayerControl.LocalPlayer.myTasks.Count; i++)
                {
                    PlayerTask playerTask = PlayerControl.LocalPlayer.myTasks[i];
                    if (playerTask.TaskType == CBFIAGIGOFA.FixComms)
                    {
                        val = true;
                        if (!dispatcher)
                        {
                            dispatcher = true;
                            SetEveryPlayerAnonymous();
                        }
                        // Returning here keeps the reset path below from running while the
                        // sabotage continues.
                        return;
                    }
                }
            }
            val = false;
            if (dispatcher)
            {
                dispatcher = false;
                ResetEveryone();
            }
        }
        public static void SetEveryPlayerAnonymous()
        {
            // Original looks are stored before any renderer is collected or recoloured.
            Mapping.StoreOriginalLooks();
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i] != null)
                {
                    SetAnonymous(PlayerControl.AllPlayerControls[i]);
                }
            }
            var list = Wrapper.Decoys.Values.ToList();
            for (int i = 0; i < list.Count; i++)
            {
                SetDecoyAnonymous(list[i]);
            }
            // Bodies are keyed by the id of their dead player, so each body is registered only
            // once even across repeated sabotages.
            var list2 = Object.FindObjectsOfType<DeadBody>().ToList();
            for (int i = 0; i < list2.Count; i++)
            {
                if (!server.ContainsKey(list2[i].ParentId))
                {
                    server.Add(list2[i].ParentId, list2[i].gameObject.GetComponent<SpriteRenderer>());
                }
            }
            // Starting the countdown makes SetAnonymouseRoutine fade out over the next frames.
            _Value = _Container;
        }
        public static void Update()
        {
            if (val)
            {
                // Runs every frame in one direction or the other. Once _Value drops to 0, only the
                // cheap end branch runs.
                SetAnonymouseRoutine();
            }
            else
            {
                ResetEveryoneRoutine();
            }
        }
        public static void SetAnonymouseRoutine()
        {
            if (_Value > 0f)
            {
                for (int i = 0; i < _Composer.Count; i++)
                {
                    if (_Composer[i] != null && _Composer[i].material != null)
                    {
                        // Cosmetic layers fade from alpha 1 to 0 as _Value falls. For example, at
                        // _Value 0.25 they sit at alpha 0.25.
                        _Composer[i].color = new Color(1f, 1f, 1f, _Value / 1f);
                    }
                }
                for (int i = 0; i < reader.Count; i++)
                {
                    if (reader[i] != null && reader[i].material != null)
                    {
                        reader[i].color = new Color(1f, 1f, 1f, _Value / 1f);
                    }
                }
                var list = Wrapper.Decoys.Values.ToList();
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] != null)
                    {
                        if (list[i].BodyRenderer != null && list[i].BodyRenderer.material != null)
                        {
                            // A lerp weight of 1 - _Value moves decoy colours from the colour for
                            // their id to grey. At _Value 0.5 the colour is halfway between.
                            list[i].BodyRenderer.material.SetColor("_BackColor", Color.Lerp(PaletteAndSettings.GetShadowColors()[PlayerExtensions.GetColorId(list[i].SourcePlayer)], _Client, 1 - _Value));
                            list[i].BodyRenderer.material.SetColor("_BodyColor", Color.Lerp(PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(list[i].SourcePlayer)], _Client, 1 - _Value));
                        }
                        if (list[i].NameText != null)
                        {
                            // The scrambled name shrinks with the fade. At _Value 1 it has 7
                            // random characters, at 0.5 it has 3 (truncated), and at 0 it is
                            // empty.
                            int num = (int)(_Value * 7);
                            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder("", num);
                            for (int j = 0; j < num; j++)
                            {
                                stringBuilder.Append("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789,./;'#[]<>?:@~{}!-=_+`¬"[Random.Range(0, "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789,./;'#[]<>?:@~{}!-=_+`¬".Length)]);
                            }
                            list[i].NameText.Text = stringBuilder.ToString();
                        }
                    }
                }
                for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                {
                    if (PlayerExtensions.PlayerDataNotNull(PlayerControl.AllPlayerControls[i]) && PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]) != null && PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]).material != null)
                    {
                        PlayerControl refPlayer = PlayerControl.AllPlayerControls[i];
                        // A disguised player fades from the disguise's colours, so the fade starts
                        // from what is actually shown.
                        if (Mapping.IsDisguised(PlayerControl.AllPlayerControls[i]))
                        {
                            refPlayer = Mapping.GetDisguise(PlayerControl.AllPlayerControls[i]);

                        }
                        if (refPlayer != null && PlayerExtensions.PlayerDataNotNull(refPlayer))
                        {
                            PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]).material.SetColor("_BackColor", Color.Lerp(PaletteAndSettings.GetShadowColors()[PlayerExtensions.GetColorId(refPlayer)], _Client, 1 - _Value));
                            PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]).material.SetColor("_BodyColor", Color.Lerp(PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(refPlayer)], _Client, 1 - _Value));
                        }
                    }
                    int num = (int)(_Value * 7);
                    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder("", num);
                    for (int j = 0; j < num; j++)
                    {
                        stringBuilder.Append("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789,./;'#[]<>?:@~{}!-=_+`¬"[Random.Range(0, "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789,./;'#[]<>?:@~{}!-=_+`¬".Length)]);
                    }
                    // Runs even for players whose renderer was skipped, so every name is
                    // scrambled.
                    PlayerControl.AllPlayerControls[i].nameText.Text = stringBuilder.ToString();
                }
                var list2 = server.Keys.ToList();
                for (int i = 0; i < list2.Count; i++)
                {
                    server.TryGetValue(list2[i], out SpriteRenderer sr);
                    if (sr != null)
                    {
                        if (sr.material != null)
                        {
                            // Body colours are looked up through the dead player's id, which is
                            // the key stored when the body was registered.
                            sr.material.SetColor("_BackColor", Color.Lerp(PaletteAndSettings.GetShadowColors()[PlayerExtensions.GetColorId(Utils.GetPlayerById(list2[i]))], _Client, 1 - _Value));
                            sr.material.SetColor("_BodyColor", Color.Lerp(PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(Utils.GetPlayerById(list2[i]))], _Client, 1 - _Value));
                        }
                    }
                }
                _Value -= Time.deltaTime;
            }
            else
            {
                // After the fade, this branch reapplies full grey, hidden hats and blank names
                // every frame, overriding anything the game redraws.
                for (int i = 0; i < reader.Count; i++)
                {
                    if (reader[i] != null)
                    {
                        reader[i].color = new Color(1f, 1f, 1f, 0f);
                    }
                }
                for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                {
                    if (PlayerControl.AllPlayerControls[i] != null && PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]) != null && PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]).material != null)
                    {
                        PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]).material.SetColor("_BackColor", _Client);
                        PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]).material.SetColor("_BodyColor", _Client);
                    }
                    if (PlayerControl.AllPlayerControls[i] != null)
                    {
                        PlayerControl.AllPlayerControls[i].nameText.Text = "";
                    }
                }
            }
        }
        public static void ResetEveryoneRoutine()
        {
            if (_Value > 0f)
            {
                for (int i = 0; i < _Composer.Count; i++)
                {
                    if (_Composer[i] != null && _Composer[i].material != null)
                    {
                        // Mirror of the anonymous fade. Alpha rises as _Value falls, and the lerp
                        // runs from grey back to each player's own colour.
                        _Composer[i].color = new Color(1f, 1f, 1f, (1 - _Value) / 1f);
                    }
                }
                for (int i = 0; i < reader.Count; i++)
                {
                    if (reader[i] != null && reader[i].material != null)
                    {
                        reader[i].color = new Color(1f, 1f, 1f, (1 - _Value) / 1f);
                    }
                }
                var list = Wrapper.Decoys.Values.ToList();
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] != null && list[i].BodyRenderer != null && list[i].BodyRenderer.material != null)
                    {
                        list[i].BodyRenderer.material.SetColor("_BackColor", Color.Lerp(_Client, PaletteAndSettings.GetShadowColors()[PlayerExtensions.GetColorId(list[i].SourcePlayer)], 1 - _Value));
                        list[i].BodyRenderer.material.SetColor("_BodyColor", Color.Lerp(_Client, PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(list[i].SourcePlayer)], 1 - _Value));
                    }
                }
                for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                {
                    if (PlayerExtensions.PlayerDataNotNull(PlayerControl.AllPlayerControls[i]) && PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]) != null && PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]).material != null)
                    {
                        PlayerControl refPlayer = PlayerControl.AllPlayerControls[i];
                        if (Mapping.IsDisguised(PlayerControl.AllPlayerControls[i]))
                        {
                            refPlayer = Mapping.GetDisguise(PlayerControl.AllPlayerControls[i]);

                        }
                        if (refPlayer != null && PlayerExtensions.PlayerDataNotNull(refPlayer))
                        {
                            PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]).material.SetColor("_BackColor", Color.Lerp(_Client, PaletteAndSettings.GetShadowColors()[PlayerExtensions.GetColorId(refPlayer)], 1 - _Value));
                            PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]).material.SetColor("_BodyColor", Color.Lerp(_Client, PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(refPlayer)], 1 - _Value));
                        }
                    }
                }
                var list2 = server.Keys.ToList();
                for (int i = 0; i < list2.Count; i++)
                {
                    server.TryGetValue(list2[i], out SpriteRenderer sr);
                    if (sr != null)
                    {
                        if (sr.material != null)
                        {
                            sr.material.SetColor("_BackColor", Color.Lerp(_Client, PaletteAndSettings.GetShadowColors()[PlayerExtensions.GetColorId(Utils.GetPlayerById(list2[i]))], 1 - _Value));
                            sr.material.SetColor("_BodyColor", Color.Lerp(_Client, PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(Utils.GetPlayerById(list2[i]))], 1 - _Value));
                        }
                    }
                }
                // Decoy names stay scrambled during this fade and are restored only when it ends.
                _Value -= Time.deltaTime;
            }
            else
            {
                // _Bridge makes the final restore run once per sabotage. ResetEveryone clears it
                // again.
                if (!_Bridge)
                {
                    for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                    {
                        if (PlayerExtensions.PlayerDataNotNull(PlayerControl.AllPlayerControls[i]))
                        {
                            // Only blank names are refilled, so a name that something else has set
                            // in the meantime is kept.
                            if (PlayerControl.AllPlayerControls[i].nameText.Text == "")
                            {
                                PlayerControl.AllPlayerControls[i].nameText.Text = PlayerExtensions.GetPlayerName(PlayerControl.AllPlayerControls[i]);
                            }
                        }
                    }
                    var list = Wrapper.Decoys.Values.ToList();
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] != null)
                        {
                            if (list[i].NameText != null && list[i].SourcePlayer != null)
                            {
                                list[i].NameText.Text = PlayerExtensions.GetPlayerName(list[i].SourcePlayer);
                            }
                        }
                    }
                    // The tracked renderers are dropped so the next sabotage collects fresh ones.
                    // The lists would otherwise keep growing with duplicates.
                    _Composer.Clear();
                    reader.Clear();
                    _Record.Clear();
                    server.Clear();
                    _Bridge = true;
                }
            }
        }
        /// <summary>
        /// Only tracks the decoy's renderers. The colour and name changes happen each frame in the
        /// routines.
        /// </summary>
        public static void SetDecoyAnonymous(Wrapper.DecoyInfo decoyData)
        {
            if (decoyData.SkinRenderer != null)
            {
                _Composer.Add(decoyData.SkinRenderer);
            }
            if (decoyData.HatFrontRenderer != null)
            {
                reader.Add(decoyData.HatFrontRenderer);
            }
            if (decoyData.HatBackRenderer != null)
            {
                reader.Add(decoyData.HatBackRenderer);
            }
            if (decoyData.Pet != null)
            {
                _Composer.Add(decoyData.Pet.rend);
                _Composer.Add(decoyData.Pet.shadowRend);
            }
        }
        public static void SetAnonymous(PlayerControl refPlayer)
        {
            SpriteRenderer[] componentsInChildren = refPlayer.transform.GetComponentsInChildren<SpriteRenderer>();
            if (componentsInChildren != null)
            {
                for (int i = 0; i < componentsInChildren.Length; i++)
                {
                    // Only children named "Skin" are faded. Other child renderers keep their
                    // alpha.
                    if (componentsInChildren[i].gameObject.name == "Skin")
                    {
                        _Composer.Add(componentsInChildren[i]);
                    }
                }
            }
            if (refPlayer.HatRenderer != null)
            {
                reader.Add(refPlayer.HatRenderer.FrontLayer);
                reader.Add(refPlayer.HatRenderer.BackLayer);
            }
            if (refPlayer.CurrentPet != null)
            {
                _Composer.Add(refPlayer.CurrentPet.rend);
                _Composer.Add(refPlayer.CurrentPet.shadowRend);
            }
            if (refPlayer.NetTransform != null)
            {
                // Stops the player's network movement when they are made anonymous.
                refPlayer.NetTransform.Halt();
            }
        }
        /// <summary>
        /// Only restarts the countdown, and ResetEveryoneRoutine then fades back over about one
        /// second.
        /// </summary>
        public static void ResetEveryone()
        {
            _Bridge = false;
            _Value = _Container;
        }
        public static void AddRenderer(SpriteRenderer sr)
        {
            _Composer.Add(sr);
        }
        public static void AddHatRenderer(SpriteRenderer sr)
        {
            reader.Add(sr);
        }
        /// <summary>
        /// Puts every field back to its starting value. _Value 0 means neither routine runs its
        /// fade branch until a new transition sets it.
        /// </summary>
        public static void Reset()
        {
            _Composer.Clear();
            reader.Clear();
            _Record.Clear();
            server.Clear();
            val = false;
            dispatcher = false;
            _Bridge = false;
            _Container = 1f;
            _Value = 0f;
        }
        [HarmonyPatch(typeof(PlayerPhysics), nameof(PlayerPhysics.ResetAnimState))]
        public static class ConnectionPredicateQueue
        {
            /// <summary>
            /// Resetting the animation state would redraw hats, so while anonymous they are forced
            /// back to invisible.
            /// </summary>
            public static void Postfix(PlayerPhysics __instance)
            {
                if (__instance.BADPLKHHINK?.HatRenderer != null)
                {
                    if (val)
                    {
                        if (__instance.BADPLKHHINK.HatRenderer.FrontLayer != null)
                        {
                            __instance.BADPLKHHINK.HatRenderer.FrontLayer.color = new Color(1f, 1f, 1f, 0f);
                        }
                        if (__instance.BADPLKHHINK.HatRenderer.BackLayer != null)
                        {
                            __instance.BADPLKHHINK.HatRenderer.BackLayer.color = new Color(1f, 1f, 1f, 0f);
                        }
                    }
                }
            }
        }
        [HarmonyPatch(typeof(MapRoom), nameof(MapRoom.SabotageComms))]
        public static class OrderPredicateQueue
        {
            public static void Prefix(MapRoom __instance)
            {
                
            }
        }
    }
}
