using HarmonyLib;
using UnityEngine;
using TownOfImpostors.Workers;
using TownOfImpostors.Common;
using TownOfImpostors.Queues;
using System.Linq;

namespace TownOfImpostors.Wrappers
{
    /// <summary>
    /// Ability button that samples DNA from the nearest living player, body or decoy and tints its
    /// preview sprites with that target's colours.
    /// </summary>
    public class RefIssuerWrapper : CustomButton
    {
        public RefIssuerWrapper(ButtonCategory category, HudManager hudManager, OptionReference cooldownReference, 
            SpriteName spriteName, Vector2 positionOffset) 
            : base(category, hudManager, cooldownReference, spriteName, positionOffset) { }

        public SpriteRenderer writer = null;
        public SpriteRenderer m_Helper = null;
        public SpriteRenderer adapter = null;
        public Sprite test = null;
        public Material _Utils = null;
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
                test = PlayerExtensions.GetPlayerRenderer(PlayerControl.LocalPlayer).sprite;
                _Utils = PlayerExtensions.GetPlayerRenderer(PlayerControl.LocalPlayer).material;
                writer.sprite = test;
                writer.material = _Utils;
                m_Helper.sprite = test;
                m_Helper.material = _Utils;
            }
        }

        /// <summary>
        /// Builds two preview silhouettes under the button, a small one tilted 30 degrees and a
        /// larger upright one. Alpha 0 keeps both invisible until a sample is taken.
        /// </summary>
        private void CreatePlayerSprite()
        {
            GameObject SilencerOutlineSpaceObject = new GameObject("DNAPlayerSprite");
            SilencerOutlineSpaceObject.transform.SetParent(killButtonManager.transform, false);
            writer = SilencerOutlineSpaceObject.AddComponent<SpriteRenderer>();
            // Layer 5 is Unity's built-in UI layer, so these render with the HUD.
            SilencerOutlineSpaceObject.layer = 5;
            SilencerOutlineSpaceObject.transform.localPosition = new Vector3(0f, -0.1f, -1f);
            SilencerOutlineSpaceObject.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
            SilencerOutlineSpaceObject.transform.eulerAngles = new Vector3(0f, 0f, 30f);
            writer.color = new Color(0, 0, 0, 0);

            GameObject SilencerOutlineSpaceObject2 = new GameObject("DNABiggerPlayerSprite");
            SilencerOutlineSpaceObject2.transform.SetParent(killButtonManager.transform, false);
            m_Helper = SilencerOutlineSpaceObject2.AddComponent<SpriteRenderer>();
            SilencerOutlineSpaceObject2.layer = 5;
            SilencerOutlineSpaceObject2.transform.localPosition = new Vector3(-0.27f, 0.25f, -1f);
            SilencerOutlineSpaceObject2.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            SilencerOutlineSpaceObject2.transform.eulerAngles = new Vector3(0f, 0f, 0f);
            m_Helper.color = new Color(0, 0, 0, 0);
        }

        /// <summary>
        /// The overlays differ only in local z, from -5 for the text to -2 for the liquid, and the
        /// player sprites sit at -1. This keeps their depth order fixed relative to each other.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            killButtonManager.TimerText.transform.localPosition = killButtonManager.TimerText.transform.localPosition + new Vector3(-0.15f, 0.1f, 0f);
            killButtonManager.TimerText.transform.localScale = new Vector3(0.6f, 0.6f);

            GameObject SilencerOutlineSpaceObject = new GameObject("DNAFlashOutlineSprite");
            SilencerOutlineSpaceObject.transform.SetParent(killButtonManager.transform, false);
            SpriteRenderer DNAFlashOutlineSprite = SilencerOutlineSpaceObject.AddComponent<SpriteRenderer>();
            DNAFlashOutlineSprite.sprite = Visitor.state[SpriteName.DNAFlashOutlineSprite];
            SilencerOutlineSpaceObject.layer = 5;
            SilencerOutlineSpaceObject.transform.position = new Vector3(0f, 0f, 0f);
            SilencerOutlineSpaceObject.transform.localPosition = new Vector3(0f, 0f, -4f);

            GameObject SilencerOutlineSpaceObject2 = new GameObject("DNAFlashLayerSprite");
            SilencerOutlineSpaceObject2.transform.SetParent(killButtonManager.transform, false);
            SpriteRenderer DNAFlashLayerSprite = SilencerOutlineSpaceObject2.AddComponent<SpriteRenderer>();
            DNAFlashLayerSprite.sprite = Visitor.state[SpriteName.DNAFlashLayerSprite];
            SilencerOutlineSpaceObject2.layer = 5;
            SilencerOutlineSpaceObject2.transform.position = new Vector3(0f, 0f, 0f);
            SilencerOutlineSpaceObject2.transform.localPosition = new Vector3(0f, 0f, -3f);

            GameObject SilencerOutlineSpaceObject3 = new GameObject("DNASampleTextSprite");
            SilencerOutlineSpaceObject3.transform.SetParent(killButtonManager.transform, false);
            SpriteRenderer DNASampleTextSprite = SilencerOutlineSpaceObject3.AddComponent<SpriteRenderer>();
            DNASampleTextSprite.sprite = Visitor.state[SpriteName.DNASampleTextSprite];
            SilencerOutlineSpaceObject3.layer = 5;
            SilencerOutlineSpaceObject3.transform.position = new Vector3(0f, 0f, 0f);
            SilencerOutlineSpaceObject3.transform.localPosition = new Vector3(0f, 0f, -5f);

            GameObject SilencerOutlineSpaceObject4 = new GameObject("DNAFlashLiquidSprite");
            SilencerOutlineSpaceObject4.transform.SetParent(killButtonManager.transform, false);
            adapter = SilencerOutlineSpaceObject4.AddComponent<SpriteRenderer>();
            adapter.sprite = Visitor.state[SpriteName.DNAFlashLiquidSprite];
            SilencerOutlineSpaceObject4.layer = 5;
            SilencerOutlineSpaceObject4.transform.position = new Vector3(0f, 0f, 0f);
            SilencerOutlineSpaceObject4.transform.localPosition = new Vector3(0f, 0f, -2f);
            // Must come after base.Setup, since the sprites are parented to killButtonManager.
            CreatePlayerSprite();
        }

        public override void OnClickAction()
        {
            if (CanUse() && !IsCoolingDown())
            {
                // MaxValue means no candidate yet, so any decoy beats it when no player or body
                // was found.
                float DistanceFromBodyDNA = float.MaxValue;
                PlayerControl onlyLivingPlayer = Utils.GetClosestPlayer(PlayerControl.LocalPlayer, true);
                DeadBody deadBody = Utils.GetClosestDeadBody(PlayerControl.LocalPlayer, true);
                PlayerControl decoy = Wrapper.GetClosestDecoy(PlayerControl.LocalPlayer, true);
                PlayerControl targetDNA = null;
                if (onlyLivingPlayer == null && deadBody != null)
                {
                    targetDNA = Utils.GetPlayerById(deadBody.ParentId);
                    // The body is measured by its transform position, while living players use
                    // GetTruePosition.
                    DistanceFromBodyDNA = Vector3.Distance(PlayerControl.LocalPlayer.GetTruePosition(), 
                    deadBody.transform.localPosition);
                }
                else if (onlyLivingPlayer != null && deadBody == null)
                {
                    targetDNA = onlyLivingPlayer;
                    DistanceFromBodyDNA = Vector3.Distance(PlayerControl.LocalPlayer.GetTruePosition(), 
                    onlyLivingPlayer.GetTruePosition());
                }
                else if (onlyLivingPlayer != null && deadBody != null)
                {
                    float DistanceFromPlayerDNA = Vector3.Distance(PlayerControl.LocalPlayer.GetTruePosition(), 
                    onlyLivingPlayer.GetTruePosition());
                    float DistanceFromBody = Vector3.Distance(PlayerControl.LocalPlayer.GetTruePosition(), 
                    deadBody.transform.localPosition);
                    // On a tie, the living player is chosen over the body.
                    if (DistanceFromPlayerDNA > DistanceFromBody)
                    {
                        targetDNA = Utils.GetPlayerById(deadBody.ParentId);
                        DistanceFromBodyDNA = DistanceFromBody;
                    }
                    else
                    {
                        targetDNA = onlyLivingPlayer;
                        DistanceFromBodyDNA = DistanceFromPlayerDNA;
                    }
                }
                if (decoy != null)
                {
                    float DistanceDecoy = Vector3.Distance(PlayerControl.LocalPlayer.GetTruePosition(), 
                    decoy.transform.localPosition);
                    // A decoy replaces the current target only when it is strictly closer.
                    if (DistanceDecoy < DistanceFromBodyDNA)
                    {
                        DistanceFromBodyDNA = DistanceDecoy;
                        // The decoy's PlayerId is offset by Wrapper.DecoyIdOffset, and subtracting it
                        // gives the id that is looked up.
                        targetDNA = Utils.GetPlayerById((byte)(decoy.PlayerId - Wrapper.DecoyIdOffset));
                    }
                }
                // This checks the local player's renderer, not the target's, because the preview
                // reuses the local player's sprite.
                if (targetDNA != null && PlayerExtensions.PlayerDataNotNull(targetDNA) && 
                PlayerExtensions.GetPlayerRenderer(PlayerControl.LocalPlayer) != null)
                {
                    // A target is sampled only when it is closer than 0.75 units. Otherwise the
                    // click does nothing and the previous sample is kept.
                    if (DistanceFromBodyDNA < 0.75f)
                    {
                        PluginLog.Log.LogMessage("Taken DNA from player " + targetDNA.PlayerId);
                        // The disguise button's CanUse stays false while this is null.
                        Mapping._Advisor = targetDNA;
                        if (test == null)
                        {
                            GetPlayerSpriteAndMaterial();
                        }
                        if (adapter != null)
                        {
                            // The colour id indexes two palettes: GetBodyColors supplies the body
                            // colour and GetShadowColors the back colour.
                            adapter.color = PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(targetDNA)];
                        }
                        if (writer.material != null)
                        {
                            // Full alpha reveals the preview that was created transparent.
                            writer.color = new Color(1f, 1f, 1f, 1f);
                            writer.material.SetColor("_BackColor", PaletteAndSettings.GetShadowColors()[PlayerExtensions.GetColorId(targetDNA)]);
                            writer.material.SetColor("_BodyColor", PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(targetDNA)]);
                        }
                        if (m_Helper.material != null)
                        {
                            m_Helper.color = new Color(1f, 1f, 1f, 1f);
                            m_Helper.material.SetColor("_BackColor", PaletteAndSettings.GetShadowColors()[PlayerExtensions.GetColorId(targetDNA)]);
                            m_Helper.material.SetColor("_BodyColor", PaletteAndSettings.GetBodyColors()[PlayerExtensions.GetColorId(targetDNA)]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hidden entirely unless the DisguiseAbility option is on.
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
