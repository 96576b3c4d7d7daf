/*
 * Greys out the players, decoys and dead bodies on the local screen during a comms sabotage and
 * scrambles their names. CheckCommsSabotageActive watches the local player's task list. When a
 * sabotage starts, it collects the renderers to fade and starts the countdown; when one ends, it
 * restarts the countdown for the way back. Update then drives one of two routines each frame:
 * SetAnonymousRoutine lerps colours toward AnonymousColor, fades hats and cosmetics out and
 * shortens random names, while ResetEveryoneRoutine runs the reverse and, at its end, restores
 * names and empties the renderer lists. State is shared through static fields, and a Harmony patch
 * keeps hats hidden while the sabotage is active.
 */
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
    /// Fades the local view to grey during a comms sabotage and back afterwards. FadeTimeLeft counts down
    /// from FadeDuration (1) by deltaTime each frame, so each fade lasts about one second.
    /// </summary>
    public static class CommsAnonymity
    {
        /// <summary>
        /// Target of the colour lerps, written to both the _BackColor and _BodyColor material
        /// properties, so shadow and body end as the same flat grey.
        /// </summary>
        public static Color AnonymousColor = new Color(0.5921569f, 0.62352943f, 0.6784314f, 1f);
        /// <summary>
        /// Chooses the routine Update runs: true fades toward grey, false fades back.
        /// </summary>
        public static bool IsActive = false;
        public static bool EveryoneAnonymous = false;
        public static bool RestoreDone = false;
        /// <summary>
        /// Only used to restart FadeTimeLeft; the alpha and lerp weights treat FadeTimeLeft
        /// directly as a 0 to 1 fraction, which matches this value of 1.
        /// </summary>
        public static float FadeDuration = 1f;
        /// <summary>
        /// Seconds left in the current fade. A positive value makes the running routine take a fade
        /// step this frame, and zero or below selects its end branch.
        /// </summary>
        public static float FadeTimeLeft = 0f;
        /// <summary>
        /// Skin and pet renderers faded through their alpha. Filled by SetAnonymous,
        /// SetDecoyAnonymous and AddRenderer, and emptied when the restore finishes or by Reset.
        /// </summary>
        public static List<SpriteRenderer> CosmeticRenderers = new List<SpriteRenderer>();
        /// <summary>
        /// Hat front and back layers, faded by alpha like cosmetics; unlike cosmetics, they are
        /// also pinned to alpha 0 every frame once the fade out has finished.
        /// </summary>
        public static List<SpriteRenderer> HatRenderers = new List<SpriteRenderer>();
        public static List<SpriteRenderer> UnusedRenderers = new List<SpriteRenderer>();
        /// <summary>
        /// Dead bodies keyed by their ParentId, which the routines pass to Utils.GetPlayerById to
        /// find the colour to fade from or back to.
        /// </summary>
        public static Dictionary<byte, SpriteRenderer> BodyRenderers = new Dictionary<byte, SpriteRenderer>();
        /// <summary>
        /// Runs every frame. IsActive follows whether the local player holds a FixComms task, and
        /// EveryoneAnonymous makes the start and end transitions fire only once each.
        /// </summary>
        public static void CheckCommsSabotageActive()
        {
            // A missing local player or task list counts as no sabotage and falls through to the
            // deactivation below.
            if (PlayerControl.LocalPlayer != null && PlayerControl.LocalPlayer.myTasks != null)
            {
                for (int i = 0; i < PlayerControl.LocalPlayer.myTasks.Count; i++)
                {
                    PlayerTask playerTask = PlayerControl.LocalPlayer.myTasks[i];
                    // The first FixComms task found is enough; the return skips the rest of the
                    // list and the deactivation.
                    if (playerTask.TaskType == CBFIAGIGOFA.FixComms)
                    {
                        IsActive = true;
                        if (!EveryoneAnonymous)
                        {
                            EveryoneAnonymous = true;
                            SetEveryPlayerAnonymous();
                        }
                        return;
                    }
                }
            }
            // Reached every frame without a FixComms task; ResetEveryone fires only on the frame
            // EveryoneAnonymous drops from true.
            IsActive = false;
            if (EveryoneAnonymous)
            {
                EveryoneAnonymous = false;
                ResetEveryone();
            }
        }
        public static void SetEveryPlayerAnonymous()
        {
            Disguises.StoreOriginalLooks();
            // Renderers are appended to the existing lists, which are emptied only at the end of
            // ResetEveryoneRoutine or by Reset.
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i] != null)
                {
                    SetAnonymous(PlayerControl.AllPlayerControls[i]);
                }
            }
            var decoys = DecoyManager.Decoys.Values.ToList();
            for (int i = 0; i < decoys.Count; i++)
            {
                SetDecoyAnonymous(decoys[i]);
            }
            // Only bodies present when the sabotage starts are recorded, and the ContainsKey check
            // stops a second body with the same ParentId from making Add throw.
            var bodies = Object.FindObjectsOfType<DeadBody>().ToList();
            for (int i = 0; i < bodies.Count; i++)
            {
                if (!BodyRenderers.ContainsKey(bodies[i].ParentId))
                {
                    BodyRenderers.Add(bodies[i].ParentId, bodies[i].gameObject.GetComponent<SpriteRenderer>());
                }
            }
            // Starting the countdown makes SetAnonymousRoutine fade out over the next frames.
            FadeTimeLeft = FadeDuration;
        }
        public static void Update()
        {
            if (IsActive)
            {
                // Runs every frame in one direction or the other. Once FadeTimeLeft drops to 0, only the
                // cheap end branch runs.
                SetAnonymousRoutine();
            }
            else
            {
                ResetEveryoneRoutine();
            }
        }
        public static void SetAnonymousRoutine()
        {
            // Each step draws with the current FadeTimeLeft before subtracting deltaTime, so the
            // first frame, at FadeTimeLeft 1, still shows full alpha and the original colours.
            if (FadeTimeLeft > 0f)
            {
                for (int i = 0; i < CosmeticRenderers.Count; i++)
                {
                    if (CosmeticRenderers[i] != null && CosmeticRenderers[i].material != null)
                    {
                        // Cosmetic layers fade from alpha 1 to 0 as FadeTimeLeft falls. For example, at
                        // FadeTimeLeft 0.25 they sit at alpha 0.25.
                        CosmeticRenderers[i].color = new Color(1f, 1f, 1f, FadeTimeLeft / 1f);
                    }
                }
                for (int i = 0; i < HatRenderers.Count; i++)
                {
                    if (HatRenderers[i] != null && HatRenderers[i].material != null)
                    {
                        HatRenderers[i].color = new Color(1f, 1f, 1f, FadeTimeLeft / 1f);
                    }
                }
                // Decoys are read from DecoyManager on each step, so decoys made after the
                // sabotage began still get the colour and name fade, though only registered
                // renderers get the alpha fade.
                var decoys = DecoyManager.Decoys.Values.ToList();
                for (int i = 0; i < decoys.Count; i++)
                {
                    if (decoys[i] != null)
                    {
                        if (decoys[i].BodyRenderer != null && decoys[i].BodyRenderer.material != null)
                        {
                            // A lerp weight of 1 - FadeTimeLeft moves decoy colours from the colour for
                            // their id to grey. At FadeTimeLeft 0.5 the colour is halfway between.
                            decoys[i].BodyRenderer.material.SetColor("_BackColor", Color.Lerp(PaletteAndSettings.GetShadowColors()[PlayerExtensions.GetColorId(decoys[i].SourcePlayer)], AnonymousColor, 1 - FadeTimeLeft));
                            decoys[i].BodyRenderer.material.SetColor("_BodyColor", Color.Lerp(PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(decoys[i].SourcePlayer)], AnonymousColor, 1 - FadeTimeLeft));
                        }
                        if (decoys[i].NameText != null)
                        {
                            // The scrambled name shrinks with the fade. At FadeTimeLeft 1 it has 7
                            // random characters, at 0.5 it has 3 (truncated), and at 0 it is
                            // empty.
                            int nameLength = (int)(FadeTimeLeft * 7);
                            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder("", nameLength);
                            for (int j = 0; j < nameLength; j++)
                            {
                                stringBuilder.Append("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789,./;'#[]<>?:@~{}!-=_+`¬"[Random.Range(0, "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789,./;'#[]<>?:@~{}!-=_+`¬".Length)]);
                            }
                            decoys[i].NameText.Text = stringBuilder.ToString();
                        }
                    }
                }
                // Each current player gets the colour fade only when its data, renderer and
                // material exist, but its name is scrambled whether or not that check passes.
                for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                {
                    if (PlayerExtensions.PlayerDataNotNull(PlayerControl.AllPlayerControls[i]) && PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]) != null && PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]).material != null)
                    {
                        PlayerControl refPlayer = PlayerControl.AllPlayerControls[i];
                        // A disguised player fades from the disguise's colour id, the colour
                        // actually shown, rather than from its own.
                        if (Disguises.IsDisguised(PlayerControl.AllPlayerControls[i]))
                        {
                            refPlayer = Disguises.GetDisguise(PlayerControl.AllPlayerControls[i]);

                        }
                        if (refPlayer != null && PlayerExtensions.PlayerDataNotNull(refPlayer))
                        {
                            PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]).material.SetColor("_BackColor", Color.Lerp(PaletteAndSettings.GetShadowColors()[PlayerExtensions.GetColorId(refPlayer)], AnonymousColor, 1 - FadeTimeLeft));
                            PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]).material.SetColor("_BodyColor", Color.Lerp(PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(refPlayer)], AnonymousColor, 1 - FadeTimeLeft));
                        }
                    }
                    // Same length rule as for decoys: FadeTimeLeft 0.6 gives (int)4.2 = 4
                    // characters, picked again each frame so the name flickers.
                    int nameLength = (int)(FadeTimeLeft * 7);
                    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder("", nameLength);
                    for (int j = 0; j < nameLength; j++)
                    {
                        stringBuilder.Append("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789,./;'#[]<>?:@~{}!-=_+`¬"[Random.Range(0, "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789,./;'#[]<>?:@~{}!-=_+`¬".Length)]);
                    }
                    PlayerControl.AllPlayerControls[i].nameText.Text = stringBuilder.ToString();
                }
                // Keys are copied to a list first, and each body starts from the colour of the
                // player whose id is its ParentId.
                var bodyIds = BodyRenderers.Keys.ToList();
                for (int i = 0; i < bodyIds.Count; i++)
                {
                    BodyRenderers.TryGetValue(bodyIds[i], out SpriteRenderer bodyRenderer);
                    if (bodyRenderer != null)
                    {
                        if (bodyRenderer.material != null)
                        {
                            bodyRenderer.material.SetColor("_BackColor", Color.Lerp(PaletteAndSettings.GetShadowColors()[PlayerExtensions.GetColorId(Utils.GetPlayerById(bodyIds[i]))], AnonymousColor, 1 - FadeTimeLeft));
                            bodyRenderer.material.SetColor("_BodyColor", Color.Lerp(PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(Utils.GetPlayerById(bodyIds[i]))], AnonymousColor, 1 - FadeTimeLeft));
                        }
                    }
                }
                // The last step can leave FadeTimeLeft below zero, and any value not above zero
                // selects the end branch.
                FadeTimeLeft -= Time.deltaTime;
            }
            else
            {
                // Runs every frame after the fade and pins exact final values, because the last
                // fade step can stop short of them: if that step ran at FadeTimeLeft 0.03, hats
                // were left at alpha 0.03 until this branch.
                for (int i = 0; i < HatRenderers.Count; i++)
                {
                    if (HatRenderers[i] != null)
                    {
                        HatRenderers[i].color = new Color(1f, 1f, 1f, 0f);
                    }
                }
                // Players get flat grey and blank names here, while skins, pets, decoys and dead
                // bodies keep the values from the last fade step.
                for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                {
                    if (PlayerControl.AllPlayerControls[i] != null && PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]) != null && PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]).material != null)
                    {
                        PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]).material.SetColor("_BackColor", AnonymousColor);
                        PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]).material.SetColor("_BodyColor", AnonymousColor);
                    }
                    if (PlayerControl.AllPlayerControls[i] != null)
                    {
                        PlayerControl.AllPlayerControls[i].nameText.Text = "";
                    }
                }
            }
        }
        /// <summary>
        /// Runs whenever IsActive is false, including before any sabotage. At the start of a game,
        /// FadeTimeLeft is 0 and RestoreDone is false, so the first frame goes straight to the
        /// restore branch and then idles.
        /// </summary>
        public static void ResetEveryoneRoutine()
        {
            if (FadeTimeLeft > 0f)
            {
                for (int i = 0; i < CosmeticRenderers.Count; i++)
                {
                    if (CosmeticRenderers[i] != null && CosmeticRenderers[i].material != null)
                    {
                        // Mirror of the anonymous fade. Alpha rises as FadeTimeLeft falls, and the lerp
                        // runs from grey back to each player's own colour.
                        CosmeticRenderers[i].color = new Color(1f, 1f, 1f, (1 - FadeTimeLeft) / 1f);
                    }
                }
                for (int i = 0; i < HatRenderers.Count; i++)
                {
                    if (HatRenderers[i] != null && HatRenderers[i].material != null)
                    {
                        HatRenderers[i].color = new Color(1f, 1f, 1f, (1 - FadeTimeLeft) / 1f);
                    }
                }
                var decoys = DecoyManager.Decoys.Values.ToList();
                for (int i = 0; i < decoys.Count; i++)
                {
                    // Decoys without a renderer or material are skipped. Decoy names are not faded
                    // back; they are only set in the restore branch.
                    if (decoys[i] != null && decoys[i].BodyRenderer != null && decoys[i].BodyRenderer.material != null)
                    {
                        decoys[i].BodyRenderer.material.SetColor("_BackColor", Color.Lerp(AnonymousColor, PaletteAndSettings.GetShadowColors()[PlayerExtensions.GetColorId(decoys[i].SourcePlayer)], 1 - FadeTimeLeft));
                        decoys[i].BodyRenderer.material.SetColor("_BodyColor", Color.Lerp(AnonymousColor, PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(decoys[i].SourcePlayer)], 1 - FadeTimeLeft));
                    }
                }
                // Player names are left as the anonymous routine last wrote them until the restore
                // branch runs.
                for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                {
                    if (PlayerExtensions.PlayerDataNotNull(PlayerControl.AllPlayerControls[i]) && PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]) != null && PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]).material != null)
                    {
                        PlayerControl refPlayer = PlayerControl.AllPlayerControls[i];
                        if (Disguises.IsDisguised(PlayerControl.AllPlayerControls[i]))
                        {
                            refPlayer = Disguises.GetDisguise(PlayerControl.AllPlayerControls[i]);

                        }
                        if (refPlayer != null && PlayerExtensions.PlayerDataNotNull(refPlayer))
                        {
                            PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]).material.SetColor("_BackColor", Color.Lerp(AnonymousColor, PaletteAndSettings.GetShadowColors()[PlayerExtensions.GetColorId(refPlayer)], 1 - FadeTimeLeft));
                            PlayerExtensions.GetPlayerRenderer(PlayerControl.AllPlayerControls[i]).material.SetColor("_BodyColor", Color.Lerp(AnonymousColor, PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(refPlayer)], 1 - FadeTimeLeft));
                        }
                    }
                }
                var bodyIds = BodyRenderers.Keys.ToList();
                for (int i = 0; i < bodyIds.Count; i++)
                {
                    BodyRenderers.TryGetValue(bodyIds[i], out SpriteRenderer bodyRenderer);
                    if (bodyRenderer != null)
                    {
                        if (bodyRenderer.material != null)
                        {
                            bodyRenderer.material.SetColor("_BackColor", Color.Lerp(AnonymousColor, PaletteAndSettings.GetShadowColors()[PlayerExtensions.GetColorId(Utils.GetPlayerById(bodyIds[i]))], 1 - FadeTimeLeft));
                            bodyRenderer.material.SetColor("_BodyColor", Color.Lerp(AnonymousColor, PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(Utils.GetPlayerById(bodyIds[i]))], 1 - FadeTimeLeft));
                        }
                    }
                }
                FadeTimeLeft -= Time.deltaTime;
            }
            else
            {
                // RestoreDone makes the final restore run once per sabotage. ResetEveryone clears it
                // again.
                if (!RestoreDone)
                {
                    for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                    {
                        if (PlayerExtensions.PlayerDataNotNull(PlayerControl.AllPlayerControls[i]))
                        {
                            // Only names that are still empty are refilled; any non-empty text is
                            // left as it is.
                            if (PlayerControl.AllPlayerControls[i].nameText.Text == "")
                            {
                                PlayerControl.AllPlayerControls[i].nameText.Text = PlayerExtensions.GetPlayerName(PlayerControl.AllPlayerControls[i]);
                            }
                        }
                    }
                    var decoys = DecoyManager.Decoys.Values.ToList();
                    for (int i = 0; i < decoys.Count; i++)
                    {
                        if (decoys[i] != null)
                        {
                            if (decoys[i].NameText != null && decoys[i].SourcePlayer != null)
                            {
                                // Decoys take the name of the player they copy, whatever text they
                                // currently show.
                                decoys[i].NameText.Text = PlayerExtensions.GetPlayerName(decoys[i].SourcePlayer);
                            }
                        }
                    }
                    // Emptying the lists makes the next sabotage collect renderers afresh instead
                    // of adding the same ones a second time.
                    CosmeticRenderers.Clear();
                    HatRenderers.Clear();
                    UnusedRenderers.Clear();
                    BodyRenderers.Clear();
                    RestoreDone = true;
                }
            }
        }
        /// <summary>
        /// Registers a decoy's skin, hat layers and pet layers for the alpha fades; its body colour
        /// and name are handled by the routines straight from DecoyManager.Decoys.
        /// </summary>
        public static void SetDecoyAnonymous(DecoyManager.DecoyInfo decoyData)
        {
            if (decoyData.SkinRenderer != null)
            {
                CosmeticRenderers.Add(decoyData.SkinRenderer);
            }
            if (decoyData.HatFrontRenderer != null)
            {
                HatRenderers.Add(decoyData.HatFrontRenderer);
            }
            if (decoyData.HatBackRenderer != null)
            {
                HatRenderers.Add(decoyData.HatBackRenderer);
            }
            if (decoyData.Pet != null)
            {
                CosmeticRenderers.Add(decoyData.Pet.rend);
                CosmeticRenderers.Add(decoyData.Pet.shadowRend);
            }
        }
        /// <summary>
        /// Only child renderers on a GameObject named Skin count as cosmetics, plus both hat layers
        /// and both pet layers; the body renderer is recoloured through GetPlayerRenderer instead.
        /// </summary>
        public static void SetAnonymous(PlayerControl refPlayer)
        {
            SpriteRenderer[] childRenderers = refPlayer.transform.GetComponentsInChildren<SpriteRenderer>();
            if (childRenderers != null)
            {
                for (int i = 0; i < childRenderers.Length; i++)
                {
                    if (childRenderers[i].gameObject.name == "Skin")
                    {
                        CosmeticRenderers.Add(childRenderers[i]);
                    }
                }
            }
            if (refPlayer.HatRenderer != null)
            {
                HatRenderers.Add(refPlayer.HatRenderer.FrontLayer);
                HatRenderers.Add(refPlayer.HatRenderer.BackLayer);
            }
            if (refPlayer.CurrentPet != null)
            {
                CosmeticRenderers.Add(refPlayer.CurrentPet.rend);
                CosmeticRenderers.Add(refPlayer.CurrentPet.shadowRend);
            }
            if (refPlayer.NetTransform != null)
            {
                refPlayer.NetTransform.Halt();
            }
        }
        /// <summary>
        /// Called from CheckCommsSabotageActive after IsActive has gone false, so the restarted
        /// countdown drives the fade back in ResetEveryoneRoutine.
        /// </summary>
        public static void ResetEveryone()
        {
            RestoreDone = false;
            FadeTimeLeft = FadeDuration;
        }
        /// <summary>
        /// Lets other code add renderers to the fades; a renderer added twice is simply faded
        /// twice.
        /// </summary>
        public static void AddRenderer(SpriteRenderer renderer)
        {
            CosmeticRenderers.Add(renderer);
        }
        public static void AddHatRenderer(SpriteRenderer renderer)
        {
            HatRenderers.Add(renderer);
        }
        /// <summary>
        /// Puts every field back to its starting value. FadeTimeLeft 0 means neither routine runs its
        /// fade branch until a new transition sets it.
        /// </summary>
        public static void Reset()
        {
            CosmeticRenderers.Clear();
            HatRenderers.Clear();
            UnusedRenderers.Clear();
            BodyRenderers.Clear();
            IsActive = false;
            EveryoneAnonymous = false;
            RestoreDone = false;
            FadeDuration = 1f;
            FadeTimeLeft = 0f;
        }
        [HarmonyPatch(typeof(PlayerPhysics), nameof(PlayerPhysics.ResetAnimState))]
        public static class ResetAnimStatePatch
        {
            /// <summary>
            /// While active, both hat layers are set back to alpha 0 after each ResetAnimState, so
            /// that call leaves hats hidden; a null BADPLKHHINK skips the patch through the
            /// null-conditional.
            /// </summary>
            public static void Postfix(PlayerPhysics __instance)
            {
                if (__instance.BADPLKHHINK?.HatRenderer != null)
                {
                    if (IsActive)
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
        public static class SabotageCommsPatch
        {
            public static void Prefix(MapRoom __instance)
            {
                
            }
        }
    }
}
