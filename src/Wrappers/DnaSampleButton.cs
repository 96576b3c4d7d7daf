/*
 * Adds a sampling button built on the kill button: clicking it picks the nearest living player,
 * dead body or decoy within 0.75 units, stores that player in Disguises.SampledPlayer and tints
 * preview sprites with that player's palette colours. Setup runs the base setup, then stacks
 * outline, flash layer, text and liquid sprites on the button and, through CreatePlayerSprite, two
 * hidden silhouettes. OnClickAction dereferences the renderer fields these create, so Setup must
 * run first. The silhouettes copy the local player's sprite and material lazily, on the first
 * sample in range, and later samples only recolour them.
 */
using HarmonyLib;
using UnityEngine;
using TownOfImpostors.Workers;
using TownOfImpostors.Common;
using TownOfImpostors.Queues;
using System.Linq;

namespace TownOfImpostors.Wrappers
{
    public class DnaSampleButton : CustomButton
    {
        public DnaSampleButton(ButtonCategory category, HudManager hudManager, OptionReference cooldownReference, 
            SpriteName spriteName, Vector2 positionOffset) 
            : base(category, hudManager, cooldownReference, spriteName, positionOffset) { }

        /// <summary>
        /// Both silhouettes are created fully transparent in CreatePlayerSprite and become visible
        /// only once a sample in range recolours them.
        /// </summary>
        public SpriteRenderer playerSpriteRenderer = null;
        public SpriteRenderer biggerPlayerSpriteRenderer = null;
        /// <summary>
        /// Kept as a field because OnClickAction tints it with the sampled player's body colour; it
        /// stays null until Setup runs, which OnClickAction checks for.
        /// </summary>
        public SpriteRenderer liquidRenderer = null;
        /// <summary>
        /// Null until GetPlayerSpriteAndMaterial succeeds; OnClickAction treats null as the cue to
        /// try the copy again.
        /// </summary>
        public Sprite playerSprite = null;
        public Material playerMaterial = null;
        /// <summary>
        /// Copies the local player's sprite and material into both preview renderers, so it must
        /// run after CreatePlayerSprite has made them. If the local player has no data or renderer,
        /// playerSprite stays null and OnClickAction calls this again on the next sample.
        /// </summary>
        public void GetPlayerSpriteAndMaterial()
        {
            if (PlayerExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer) && 
            PlayerExtensions.GetPlayerRenderer(PlayerControl.LocalPlayer) != null)
            {
                playerSprite = PlayerExtensions.GetPlayerRenderer(PlayerControl.LocalPlayer).sprite;
                playerMaterial = PlayerExtensions.GetPlayerRenderer(PlayerControl.LocalPlayer).material;
                playerSpriteRenderer.sprite = playerSprite;
                playerSpriteRenderer.material = playerMaterial;
                biggerPlayerSpriteRenderer.sprite = playerSprite;
                biggerPlayerSpriteRenderer.material = playerMaterial;
            }
        }

        private void CreatePlayerSprite()
        {
            GameObject playerSpriteObject = new GameObject("DNAPlayerSprite");
            playerSpriteObject.transform.SetParent(killButtonManager.transform, false);
            playerSpriteRenderer = playerSpriteObject.AddComponent<SpriteRenderer>();
            // Layer 5 is Unity's built-in UI layer, so the sprite is drawn with the HUD like the
            // button itself.
            playerSpriteObject.layer = 5;
            // Each child of the button gets its own local z, from -1 for these silhouettes to -5
            // for the text, which sets their depth order among the button's sprites.
            playerSpriteObject.transform.localPosition = new Vector3(0f, -0.1f, -1f);
            playerSpriteObject.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
            playerSpriteObject.transform.eulerAngles = new Vector3(0f, 0f, 30f);
            // Alpha 0 hides the silhouette until OnClickAction sets its colour to opaque white.
            playerSpriteRenderer.color = new Color(0, 0, 0, 0);

            GameObject biggerPlayerSpriteObject = new GameObject("DNABiggerPlayerSprite");
            biggerPlayerSpriteObject.transform.SetParent(killButtonManager.transform, false);
            biggerPlayerSpriteRenderer = biggerPlayerSpriteObject.AddComponent<SpriteRenderer>();
            biggerPlayerSpriteObject.layer = 5;
            // Unlike the small silhouette, the bigger one is offset up and left, scaled to 0.4 and
            // not tilted.
            biggerPlayerSpriteObject.transform.localPosition = new Vector3(-0.27f, 0.25f, -1f);
            biggerPlayerSpriteObject.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            biggerPlayerSpriteObject.transform.eulerAngles = new Vector3(0f, 0f, 0f);
            biggerPlayerSpriteRenderer.color = new Color(0, 0, 0, 0);
        }

        public override void Setup()
        {
            base.Setup();
            // The shift is relative to where base.Setup left the timer text, so it must follow the
            // base call, and each extra call to Setup would move the text another 0.15 left and
            // 0.1 up.
            killButtonManager.TimerText.transform.localPosition = killButtonManager.TimerText.transform.localPosition + new Vector3(-0.15f, 0.1f, 0f);
            killButtonManager.TimerText.transform.localScale = new Vector3(0.6f, 0.6f);

            GameObject outlineObject = new GameObject("DNAFlashOutlineSprite");
            outlineObject.transform.SetParent(killButtonManager.transform, false);
            SpriteRenderer outlineRenderer = outlineObject.AddComponent<SpriteRenderer>();
            outlineRenderer.sprite = CustomSprites.Sprites[SpriteName.DNAFlashOutlineSprite];
            outlineObject.layer = 5;
            // The world position set here is replaced at once by the local position on the next
            // line, so only the local offset takes effect.
            outlineObject.transform.position = new Vector3(0f, 0f, 0f);
            outlineObject.transform.localPosition = new Vector3(0f, 0f, -4f);

            GameObject flashLayerObject = new GameObject("DNAFlashLayerSprite");
            flashLayerObject.transform.SetParent(killButtonManager.transform, false);
            SpriteRenderer flashLayerRenderer = flashLayerObject.AddComponent<SpriteRenderer>();
            flashLayerRenderer.sprite = CustomSprites.Sprites[SpriteName.DNAFlashLayerSprite];
            flashLayerObject.layer = 5;
            flashLayerObject.transform.position = new Vector3(0f, 0f, 0f);
            flashLayerObject.transform.localPosition = new Vector3(0f, 0f, -3f);

            GameObject sampleTextObject = new GameObject("DNASampleTextSprite");
            sampleTextObject.transform.SetParent(killButtonManager.transform, false);
            SpriteRenderer sampleTextRenderer = sampleTextObject.AddComponent<SpriteRenderer>();
            sampleTextRenderer.sprite = CustomSprites.Sprites[SpriteName.DNASampleTextSprite];
            sampleTextObject.layer = 5;
            sampleTextObject.transform.position = new Vector3(0f, 0f, 0f);
            sampleTextObject.transform.localPosition = new Vector3(0f, 0f, -5f);

            GameObject liquidObject = new GameObject("DNAFlashLiquidSprite");
            liquidObject.transform.SetParent(killButtonManager.transform, false);
            // Only this renderer is stored: OnClickAction recolours it, while the outline, flash
            // layer and text sprites are not changed after Setup.
            liquidRenderer = liquidObject.AddComponent<SpriteRenderer>();
            liquidRenderer.sprite = CustomSprites.Sprites[SpriteName.DNAFlashLiquidSprite];
            liquidObject.layer = 5;
            liquidObject.transform.position = new Vector3(0f, 0f, 0f);
            liquidObject.transform.localPosition = new Vector3(0f, 0f, -2f);
            // Must come after base.Setup, since the sprites are parented to killButtonManager.
            CreatePlayerSprite();
        }

        public override void OnClickAction()
        {
            if (CanUse() && !IsCoolingDown())
            {
                // float.MaxValue remains when neither a player nor a body is found, so any decoy
                // found then passes the distance comparison below.
                float targetDistance = float.MaxValue;
                PlayerControl closestPlayer = Utils.GetClosestPlayer(PlayerControl.LocalPlayer, true);
                DeadBody deadBody = Utils.GetClosestDeadBody(PlayerControl.LocalPlayer, true);
                PlayerControl decoy = DecoyManager.GetClosestDecoy(PlayerControl.LocalPlayer, true);
                PlayerControl target = null;
                // A dead body stands for the player whose ParentId it carries, so sampling a body
                // records that player.
                if (closestPlayer == null && deadBody != null)
                {
                    target = Utils.GetPlayerById(deadBody.ParentId);
                    targetDistance = Vector3.Distance(PlayerControl.LocalPlayer.GetTruePosition(), 
                    deadBody.transform.localPosition);
                }
                else if (closestPlayer != null && deadBody == null)
                {
                    target = closestPlayer;
                    targetDistance = Vector3.Distance(PlayerControl.LocalPlayer.GetTruePosition(), 
                    closestPlayer.GetTruePosition());
                }
                else if (closestPlayer != null && deadBody != null)
                {
                    float playerDistance = Vector3.Distance(PlayerControl.LocalPlayer.GetTruePosition(), 
                    closestPlayer.GetTruePosition());
                    float bodyDistance = Vector3.Distance(PlayerControl.LocalPlayer.GetTruePosition(), 
                    deadBody.transform.localPosition);
                    if (playerDistance > bodyDistance)
                    {
                        target = Utils.GetPlayerById(deadBody.ParentId);
                        targetDistance = bodyDistance;
                    }
                    else
                    {
                        target = closestPlayer;
                        targetDistance = playerDistance;
                    }
                }
                if (decoy != null)
                {
                    float decoyDistance = Vector3.Distance(PlayerControl.LocalPlayer.GetTruePosition(), 
                    decoy.transform.localPosition);
                    // The comparison is strict, so a decoy at exactly the same distance leaves the
                    // player or body as the target.
                    if (decoyDistance < targetDistance)
                    {
                        targetDistance = decoyDistance;
                        // The decoy's PlayerId is offset by DecoyManager.DecoyIdOffset, and subtracting it
                        // gives the id that is looked up.
                        target = Utils.GetPlayerById((byte)(decoy.PlayerId - DecoyManager.DecoyIdOffset));
                    }
                }
                // The renderer checked is the local player's, because that is the one
                // GetPlayerSpriteAndMaterial copies into the previews.
                if (target != null && PlayerExtensions.PlayerDataNotNull(target) && 
                PlayerExtensions.GetPlayerRenderer(PlayerControl.LocalPlayer) != null)
                {
                    // A target beyond 0.75 units does nothing and leaves any earlier sample in
                    // Disguises.SampledPlayer.
                    if (targetDistance < 0.75f)
                    {
                        PluginLog.Log.LogMessage("Taken DNA from player " + target.PlayerId);
                        // Only one sample is held, so this replaces the previous one.
                        Disguises.SampledPlayer = target;
                        if (playerSprite == null)
                        {
                            GetPlayerSpriteAndMaterial();
                        }
                        if (liquidRenderer != null)
                        {
                            // The colour id indexes two palettes: GetBodyColors supplies the body
                            // colour and GetShadowColors the back colour.
                            liquidRenderer.color = PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(target)];
                        }
                        // The target's colour id picks the same index in both palettes. For
                        // example, id 2 gives shadow colour 2 as _BackColor and body colour 2 as
                        // _BodyColor. Opaque white reveals the silhouette hidden at alpha 0.
                        if (playerSpriteRenderer.material != null)
                        {
                            playerSpriteRenderer.color = new Color(1f, 1f, 1f, 1f);
                            playerSpriteRenderer.material.SetColor("_BackColor", PaletteAndSettings.GetShadowColors()[PlayerExtensions.GetColorId(target)]);
                            playerSpriteRenderer.material.SetColor("_BodyColor", PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(target)]);
                        }
                        if (biggerPlayerSpriteRenderer.material != null)
                        {
                            biggerPlayerSpriteRenderer.color = new Color(1f, 1f, 1f, 1f);
                            biggerPlayerSpriteRenderer.material.SetColor("_BackColor", PaletteAndSettings.GetShadowColors()[PlayerExtensions.GetColorId(target)]);
                            biggerPlayerSpriteRenderer.material.SetColor("_BodyColor", PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(target)]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports the button as disabled when there is no local player or the DisguiseAbility
        /// option is off; otherwise the base class decides.
        /// </summary>
        public override bool ButtonEnabled()
        {
            if (PlayerControl.LocalPlayer == null || 
            !CustomGameOptions.GetBoolFromReference(OptionReference.DisguiseAbility))
            {
                return false;
            }
            return base.ButtonEnabled();
        }

        /// <summary>
        /// This guard matters because OnClickAction uses PlayerControl.LocalPlayer right after
        /// CanUse returns true.
        /// </summary>
        public override bool CanUse()
        {
            if (PlayerControl.LocalPlayer == null)
            {
                return false;
            }
            return base.CanUse();
        }
    }
}
