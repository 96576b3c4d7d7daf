using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TownOfImpostors.Wrappers;

/// <summary>
/// Tracks decoy copies of players, the arrow that points the local player at their own decoy, and
/// the smoke left when a decoy is destroyed. All state is static and lives until Reset.
/// </summary>
public static class Wrapper
{
    /// <summary>
    /// A decoy's PlayerId is its owner's id plus this offset, cast to byte. Owner 3 gives decoy
    /// 203. CheckDecoyTargets treats ids of this offset and above as decoys.
    /// </summary>
    public static int DecoyIdOffset = 200;

    /// <summary>
    /// Keyed by the owner's PlayerId, not the decoy's id. Add throws on a duplicate key, so an
    /// owner can hold only one decoy at a time.
    /// </summary>
    public static Dictionary<byte, DecoyInfo> Decoys = new Dictionary<byte, DecoyInfo>();

    /// <summary>
    /// Filled in Setup. CreateDecoy indexes it by the source player's id, so a player absent here
    /// at setup time makes decoy creation throw.
    /// </summary>
    public static Dictionary<byte, uint> SkinIds = new Dictionary<byte, uint>();

    public static List<SmokeParticle> SmokeParticles = new List<SmokeParticle>();

    public static bool IsSetup = false;

    public static ArrowBehaviour DecoyArrow = null;

    public static SpriteRenderer DecoyArrowRenderer = null;

    /// <summary>
    /// Builds the skin cache and the arrow once per game. Update calls it only while IsSetup is
    /// false.
    /// </summary>
    public static void Setup()
    {
        // Cleared first because Dictionary.Add throws on a key that is already present.
        Wrapper.SkinIds.Clear();
        for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
        {
            // Players without a skin layer are skipped, and CreateDecoy cannot look them up later.
            if (PlayerControl.AllPlayerControls[i].MyPhysics?.Skin?.layer != null)
            {
                Wrapper.SkinIds.Add(PlayerControl.AllPlayerControls[i].PlayerId, TownOfImpostors.Common.PlayerExtensions.GetSkinId(PlayerControl.AllPlayerControls[i]));
            }
        }
        Wrapper.SetupDecoyArrow();
        Wrapper.IsSetup = true;
    }

    /// <summary>
    /// Called each frame. Before setup it only waits for an impostor with the swap ability to
    /// appear. Afterwards it steers the arrow and animates smoke.
    /// </summary>
    public static void Update()
    {
        if (Wrapper.IsSetup)
        {
            // && binds tighter than ||, so this reads as (impostor and swap ability) or trickster.
            if (TownOfImpostors.Common.PlayerExtensions.IsImpostor(PlayerControl.LocalPlayer) && TownOfImpostors.Workers.CustomGameOptions.GetBoolFromReference(TownOfImpostors.Common.OptionReference.DecoySwapAbility) || TownOfImpostors.Composer.CustomRoles.IsTrickster(PlayerControl.LocalPlayer.PlayerId))
            {
                if (Wrapper.Decoys.ContainsKey(PlayerControl.LocalPlayer.PlayerId))
                {
                    Wrapper.DecoyArrow.target = Wrapper.Decoys[PlayerControl.LocalPlayer.PlayerId].Decoy.transform.position;
                    Wrapper.DecoyArrow.gameObject.SetActive(true);
                }
                else
                {
                    Wrapper.DecoyArrow.gameObject.SetActive(false);
                }
            }
            // Removing at i shifts the next particle into slot i, so that one skips its update
            // this frame and catches up on the next.
            for (int i = 0; i < Wrapper.SmokeParticles.Count; i++)
            {
                // Drift speed scales with remaining alpha, so smoke slows as it fades. At alpha 1,
                // speed 15 and 60 fps it moves 0.05*15/60 = 0.0125 units per frame.
                Wrapper.SmokeParticles[i].GameObject.transform.position += Wrapper.SmokeParticles[i].Direction * Wrapper.SmokeParticles[i].Renderer.color.a * 0.05f * Wrapper.SmokeParticles[i].Speed * Time.deltaTime;
                // Alpha drops by deltaTime, so a particle lives about one second.
                Wrapper.SmokeParticles[i].Renderer.color = new Color(1f, 1f, 1f, Wrapper.SmokeParticles[i].Renderer.color.a - Time.deltaTime);
                if (Wrapper.SmokeParticles[i].Renderer.color.a <= 0f)
                {
                    Object.Destroy(Wrapper.SmokeParticles[i].GameObject);
                    Wrapper.SmokeParticles.RemoveAt(i);
                }
            }
        }
        else if (TownOfImpostors.Common.PlayerExtensions.IsImpostor(PlayerControl.LocalPlayer) && TownOfImpostors.Workers.CustomGameOptions.GetBoolFromReference(TownOfImpostors.Common.OptionReference.DecoySwapAbility))
        {
            Wrapper.Setup();
        }
    }

    /// <summary>
    /// The arrow sits under an empty parent attached to the local player, so it follows the player.
    /// It starts hidden and aimed at the player until a decoy exists.
    /// </summary>
    public static void SetupDecoyArrow()
    {
        GameObject obj = new GameObject("TricksterDecoyArrowParent");
        obj.transform.SetParent(PlayerControl.LocalPlayer.transform, worldPositionStays: false);
        GameObject obj2 = new GameObject("TricksterDecoyArrow");
        obj2.transform.SetParent(obj.transform, worldPositionStays: false);
        ArrowBehaviour arrow = obj2.AddComponent<ArrowBehaviour>();
        SpriteRenderer arrowRenderer = obj2.AddComponent<SpriteRenderer>();
        // Unity layer 5 is the built-in UI layer.
        obj2.layer = 5;
        arrowRenderer.sprite = Visitor.state[TownOfImpostors.Queues.SpriteName.bitIssuer];
        arrowRenderer.sortingOrder = -5;
        arrowRenderer.flipX = true;
        arrowRenderer.flipY = true;
        Wrapper.DecoyArrow = arrow;
        Wrapper.DecoyArrowRenderer = arrowRenderer;
        Wrapper.DecoyArrow.gameObject.SetActive(false);
        Wrapper.DecoyArrow.image = arrowRenderer;
        Wrapper.DecoyArrow.target = PlayerControl.LocalPlayer.transform.position;
    }

    /// <summary>
    /// Lets the kill button target a decoy when it is nearer than the current target and within
    /// kill range. If no decoy is visible and the button still holds one, the target is dropped.
    /// </summary>
    public static void CheckDecoyTargets()
    {
        // With raycastObjects true, decoys behind an obstacle are ignored.
        PlayerControl closestDecoy = Wrapper.GetClosestDecoy(PlayerControl.LocalPlayer, raycastObjects: true);
        if (closestDecoy != null)
        {
            float num = Vector3.Distance(closestDecoy.transform.position, PlayerControl.LocalPlayer.transform.position);
            if (TownOfImpostors.Workers.HudPatches.Hud.KillButton.CurrentTarget != null)
            {
                float num2 = Vector3.Distance(TownOfImpostors.Workers.HudPatches.Hud.KillButton.CurrentTarget.transform.position, PlayerControl.LocalPlayer.transform.position);
                // If the existing target is closer, it is left unchanged.
                if (num < num2)
                {
                    if (num <= IGDMNKLDEPI.FECFGOOCIJL[PlayerControl.GameOptions.MLLMFMOMIAC])
                    {
                        TownOfImpostors.Workers.HudPatches.Hud.KillButton.SetTarget(closestDecoy);
                    }
                    else
                    {
                        TownOfImpostors.Workers.HudPatches.Hud.KillButton.SetTarget(null);
                    }
                }
            }
            else if (num <= IGDMNKLDEPI.FECFGOOCIJL[PlayerControl.GameOptions.MLLMFMOMIAC])
            {
                TownOfImpostors.Workers.HudPatches.Hud.KillButton.SetTarget(closestDecoy);
            }
            else
            {
                TownOfImpostors.Workers.HudPatches.Hud.KillButton.SetTarget(null);
            }
        }
        else if (TownOfImpostors.Workers.HudPatches.Hud.KillButton.CurrentTarget != null && TownOfImpostors.Workers.HudPatches.Hud.KillButton.CurrentTarget.PlayerId >= Wrapper.DecoyIdOffset)
        {
            TownOfImpostors.Workers.HudPatches.Hud.KillButton.SetTarget(null);
        }
    }

    /// <summary>
    /// Builds a standalone PlayerControl that copies refPlayer's current look. If refPlayer is
    /// disguised, the disguise's colour, hat, pet, skin and name are used. The sprite and facing
    /// still come from refPlayer itself.
    /// </summary>
    public static void CreateDecoy(PlayerControl refPlayer)
    {
        // Read before the idle animation is forced, so the decoy keeps the facing the player had
        // at that moment.
        bool flipX = TownOfImpostors.Common.PlayerExtensions.GetPlayerRenderer(refPlayer).flipX;
        PlayerControl playerControl = refPlayer;
        if (Mapping.IsDisguised(refPlayer))
        {
            playerControl = Mapping.GetDisguise(refPlayer);
        }
        GameObject gameObject = new GameObject("Decoy");
        PlayerControl playerControl2 = gameObject.AddComponent<PlayerControl>();
        SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
        // Forces the player into idle so the copied sprite is a standing frame rather than a
        // walking one.
        refPlayer.MyPhysics.NDIJGONKPMC.Play(refPlayer.MyPhysics.IdleAnim, 1f);
        spriteRenderer.sprite = TownOfImpostors.Common.PlayerExtensions.GetPlayerRenderer(refPlayer).sprite;
        spriteRenderer.material = TownOfImpostors.Common.PlayerExtensions.GetPlayerRenderer(playerControl).material;
        // Clears any highlight outline that was copied with the material.
        spriteRenderer.material.SetFloat("_Outline", 0f);
        spriteRenderer.flipX = flipX;
        if (TownOfImpostors.Workers.CommsAnonymity.IsActive)
        {
            spriteRenderer.material.SetColor("_BackColor", TownOfImpostors.Workers.CommsAnonymity.AnonymousColor);
            spriteRenderer.material.SetColor("_BodyColor", TownOfImpostors.Workers.CommsAnonymity.AnonymousColor);
        }
        playerControl2.PlayerId = (byte)(refPlayer.PlayerId + Wrapper.DecoyIdOffset);
        playerControl2.transform.position = refPlayer.transform.position;
        playerControl2.name = "Decoy";
        playerControl2.JCLEEAHKPKG = new GameData.OFKOJOKOOAK(playerControl2);
        TownOfImpostors.Common.PlayerExtensions.SetColorId(playerControl2, TownOfImpostors.Common.PlayerExtensions.GetColorId(playerControl));
        TownOfImpostors.Common.PlayerExtensions.SetHatId(playerControl2, TownOfImpostors.Common.PlayerExtensions.GetHatId(playerControl));
        TownOfImpostors.Common.PlayerExtensions.SetPetId(playerControl2, TownOfImpostors.Common.PlayerExtensions.GetPetId(playerControl));
        TownOfImpostors.Common.PlayerExtensions.SetSkinId(playerControl2, TownOfImpostors.Common.PlayerExtensions.GetSkinId(playerControl));
        TownOfImpostors.Common.PlayerExtensions.SetPlayerName(playerControl2, TownOfImpostors.Common.PlayerExtensions.GetPlayerName(playerControl));
        TownOfImpostors.Common.PlayerExtensions.SetPlayerId(playerControl2, (byte)(refPlayer.PlayerId + Wrapper.DecoyIdOffset));
        // Taken out of both global player lists so game-wide iterations do not see the decoy as a
        // real player.
        PlayerControl.AllPlayerControls.Remove(playerControl2);
        GameData.Instance.AllPlayers.Remove(TownOfImpostors.Common.PlayerExtensions.GetPlayerInfo(playerControl2));
        GameObject gameObject4 = new GameObject("HatParent");
        gameObject4.transform.SetParent(playerControl2.transform, worldPositionStays: false);
        // The hat offset mirrors with facing: x is +0.05 when flipped and -0.05 otherwise.
        // SetDecoyFlip repeats this rule.
        gameObject4.transform.localPosition = new Vector3(flipX ? 0.05f : (-0.05f), 0.65f, 0f);
        gameObject4.layer = 8;
        GameObject gameObject2 = new GameObject("Front");
        gameObject2.transform.SetParent(gameObject4.transform, worldPositionStays: false);
        SpriteRenderer spriteRenderer2 = gameObject2.AddComponent<SpriteRenderer>();
        spriteRenderer2.sprite = playerControl.HatRenderer.FrontLayer?.sprite;
        spriteRenderer2.material = playerControl.HatRenderer.FrontLayer?.material;
        spriteRenderer2.flipX = flipX;
        // FrontLayer is dereferenced here without ?., so a missing hat layer throws even though
        // the lines above tolerate null.
        spriteRenderer2.enabled = playerControl.HatRenderer.FrontLayer.enabled;
        if (TownOfImpostors.Workers.CommsAnonymity.IsActive)
        {
            spriteRenderer2.color = new Color(1f, 1f, 1f, 0f);
            TownOfImpostors.Workers.CommsAnonymity.AddHatRenderer(spriteRenderer2);
        }
        // The front hat is pulled slightly toward the camera and the back hat pushed slightly
        // away, so they sort around the body.
        gameObject2.transform.position += new Vector3(0f, 0f, -2E-06f);
        gameObject2.layer = 8;
        GameObject gameObject3 = new GameObject("Back");
        gameObject3.transform.SetParent(gameObject4.transform, worldPositionStays: false);
        SpriteRenderer spriteRenderer3 = gameObject3.AddComponent<SpriteRenderer>();
        spriteRenderer3.sprite = playerControl.HatRenderer.BackLayer?.sprite;
        spriteRenderer3.material = playerControl.HatRenderer.BackLayer?.material;
        spriteRenderer3.flipX = flipX;
        spriteRenderer3.enabled = playerControl.HatRenderer.BackLayer.enabled;
        if (TownOfImpostors.Workers.CommsAnonymity.IsActive)
        {
            spriteRenderer3.color = new Color(1f, 1f, 1f, 0f);
            TownOfImpostors.Workers.CommsAnonymity.AddHatRenderer(spriteRenderer3);
        }
        gameObject3.transform.position += new Vector3(0f, 0f, 1E-06f);
        gameObject3.layer = 8;
        GameObject gameObject5 = new GameObject("Skin");
        gameObject5.transform.SetParent(playerControl2.transform, worldPositionStays: false);
        SkinLayer skinLayer = null;
        SpriteRenderer spriteRenderer4 = null;
        if (playerControl.MyPhysics?.Skin != null)
        {
            skinLayer = Object.Instantiate(playerControl.MyPhysics.Skin, gameObject5.transform);
            spriteRenderer4 = skinLayer.GetComponent<SpriteRenderer>();
            // Throws KeyNotFoundException if the source player was not cached in Setup.
            skinLayer.MPEPCGDPFOD(Wrapper.SkinIds[playerControl.PlayerId], flipX);
            if (TownOfImpostors.Workers.CommsAnonymity.IsActive)
            {
                spriteRenderer4.color = new Color(1f, 1f, 1f, 0f);
                TownOfImpostors.Workers.CommsAnonymity.AddRenderer(spriteRenderer4);
            }
            spriteRenderer4.enabled = true;
            gameObject5.layer = 8;
            skinLayer.gameObject.layer = 8;
            gameObject5.transform.position = playerControl2.transform.position + new Vector3(0f, 0f, -1E-06f);
            skinLayer.transform.position = playerControl2.transform.position + new Vector3(0f, 0f, -1E-06f);
            // Skin id 18 keeps the orientation that MPEPCGDPFOD gave it. Every other skin is
            // flipped directly.
            if (playerControl?.MyPhysics?.Skin?.layer?.sprite != null && TownOfImpostors.Common.PlayerExtensions.GetSkinId(playerControl) == 18)
            {
            }
            else
            {
                spriteRenderer4.flipX = flipX;
            }
        }
        // The pet id is read back from the decoy after SetPetId, so it is the disguise's pet when
        // one is active.
        PetBehaviour petBehaviour = DestroyableSingleton<HatManager>.PNHJJOPNHNC.BIEOOOMIPCN(TownOfImpostors.Common.PlayerExtensions.GetPetId(playerControl2));
        PetBehaviour petBehaviour2 = null;
        if (petBehaviour != null)
        {
            petBehaviour2 = Object.Instantiate(petBehaviour, playerControl2.transform);
            // The pet is placed and faced at random around the decoy.
            petBehaviour2.transform.localPosition = new Vector3(Random.Range(-0.45f, 0.45f), Random.Range(-0.25f, 0.25f), 0f);
            petBehaviour2.transform.localScale = new Vector3(1f, 1f, 1f);
            petBehaviour2.gameObject.layer = 8;
            SpriteRenderer component = petBehaviour2.GetComponent<SpriteRenderer>();
            int flipX2;
            if (Random.Range(0, 2) != 0)
            {
                flipX2 = 0;
            }
            else
            {
                flipX2 = 1;
            }
            component.flipX = flipX2 != 0;
            if (playerControl.CurrentPet?.rend?.material != null)
            {
                component.material = playerControl.CurrentPet.rend.material;
            }
            if (TownOfImpostors.Workers.CommsAnonymity.IsActive)
            {
                if (petBehaviour2?.rend != null)
                {
                    petBehaviour2.rend.color = new Color(1f, 1f, 1f, 0f);
                    TownOfImpostors.Workers.CommsAnonymity.AddRenderer(petBehaviour2.rend);
                }
                if (petBehaviour2?.shadowRend != null)
                {
                    petBehaviour2.shadowRend.color = new Color(1f, 1f, 1f, 0f);
                    TownOfImpostors.Workers.CommsAnonymity.AddRenderer(petBehaviour2.shadowRend);
                }
            }
        }
        Rigidbody2D rigidbody2D = playerControl2.gameObject.AddComponent<Rigidbody2D>();
        // Zero gravity stops the 2D body from falling.
        rigidbody2D.gravityScale = 0f;
        playerControl2.transform.localScale = playerControl.transform.localScale;
        TextRenderer componentInChildren = refPlayer.transform.GetComponentInChildren<TextRenderer>();
        TextRenderer textRenderer = null;
        if (componentInChildren != null)
        {
            textRenderer = Object.Instantiate(componentInChildren, playerControl2.transform);
            textRenderer.transform.position = componentInChildren.transform.position;
            textRenderer.Text = componentInChildren.Text;
            textRenderer.Color = componentInChildren.Color;
        }
        Wrapper.Decoys.Add(refPlayer.PlayerId, new DecoyInfo
        {
            SourcePlayer = playerControl,
            Decoy = playerControl2,
            BodyRenderer = spriteRenderer,
            HatFrontRenderer = spriteRenderer2,
            HatBackRenderer = spriteRenderer3,
            SkinRenderer = spriteRenderer4,
            Pet = petBehaviour2,
            Skin = skinLayer,
            NameText = textRenderer
        });
    }

    /// <summary>
    /// Casts from refPlayer toward targetPlayer over exactly their distance. Returns false when
    /// either player is null.
    /// </summary>
    public static bool AnyObjectsBetween(PlayerControl refPlayer, PlayerControl targetPlayer)
    {
        if (refPlayer != null && targetPlayer != null)
        {
            Vector2 val = refPlayer.transform.position;
            Vector2 vector = new Vector2(targetPlayer.transform.position.x, targetPlayer.transform.position.y) - val;
            float magnitude = vector.magnitude;
            return IEPBCHBGDOA.HKFKKEKGLHF(val, vector.normalized, magnitude, TownOfImpostors.Queues.Utils.ShipAndObjectsLayerMask);
        }

        return false;
    }

    /// <summary>
    /// Returns the nearest decoy other than refPlayer's own, or null if there is none.
    /// </summary>
    public static PlayerControl GetClosestDecoy(PlayerControl refplayer, bool raycastObjects)
    {
        double num = double.MaxValue;
        PlayerControl result = null;
        // Keys and Values of one unmodified Dictionary enumerate in matching order, so index i
        // pairs each key with its own value.
        List<byte> list = Wrapper.Decoys.Keys.ToList();
        List<DecoyInfo> list2 = Wrapper.Decoys.Values.ToList();
        for (int i = 0; i < list2.Count; i++)
        {
            if (list2[i] != null && list[i] != refplayer.PlayerId && (!raycastObjects || !Wrapper.AnyObjectsBetween(refplayer, list2[i].Decoy)))
            {
                double num2 = Vector3.Distance(list2[i].Decoy.transform.position, refplayer.transform.position);
                if (num2 < num)
                {
                    num = num2;
                    result = list2[i].Decoy;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Plays the killer's kill animation. After the blur clip's length it snaps the killer onto the
    /// decoy's spot and destroys the decoy.
    /// </summary>
    public static void MurderDecoy(PlayerControl killer, byte refPlayerId)
    {
        PlayerControl decoy = Wrapper.Decoys[refPlayerId].Decoy;
        // The position is captured now, because the decoy is gone by the time the deferred step
        // runs.
        Vector3 position = decoy.transform.position;
        if (TownOfImpostors.Common.PlayerExtensions.IsLocalPlayer(killer) && NFONDPLFBCP.IMDPNBBIMCH())
        {
            SoundManager.FODPBCKIIOM.PlaySound(PlayerControl.LocalPlayer.KillSfx, false, 0.8f);
        }
        if (TownOfImpostors.Common.PlayerExtensions.IsImpostor(killer))
        {
            killer.SetKillTimer(TownOfImpostors.Common.PaletteAndSettings.GetImpostorKillCooldownSetting());
        }
        else if (TownOfImpostors.Composer.CustomRoles.IsSheriff(killer.PlayerId) && TownOfImpostors.Common.PlayerExtensions.IsLocalPlayer(killer))
        {
            TownOfImpostors.Queues.Sheriff.LastKillTime = System.DateTime.UtcNow;
        }
        PlayerPhysics myPhysics = killer.MyPhysics;
        KillAnimation.SetMovement(killer, false);
        if (TownOfImpostors.Common.PlayerExtensions.IsLocalPlayer(killer))
        {
            Camera.main.GetComponent<FollowerCamera>().Locked = true;
        }
        PowerTools.SpriteAnim component = killer.GetComponent<PowerTools.SpriteAnim>();
        AnimationClip blurAnim = killer.KillAnimations[0].BlurAnim;
        component.Play(blurAnim, 1f);
        // The queue key is the current count, so entries get sequential keys while nothing is
        // removed in between.
        TownOfImpostors.Workers.HudPatches.DelayedActions.Add(TownOfImpostors.Workers.HudPatches.DelayedActions.Count, new TownOfImpostors.Workers.HudPatches.DelayedAction
        {
            TimeLeft = blurAnim.length,
            Callback = delegate
            {
                killer.NetTransform.SnapTo(position);
                component.Play(myPhysics.IdleAnim, 1f);
                KillAnimation.SetMovement(killer, true);
                if (TownOfImpostors.Common.PlayerExtensions.IsLocalPlayer(killer))
                {
                    Camera.main.GetComponent<FollowerCamera>().Locked = false;
                }

                Wrapper.DestroyDecoy(refPlayerId);
            }
        });
    }

    /// <summary>
    /// Does nothing if there is no decoy for this id, so repeat calls are harmless.
    /// </summary>
    public static void DestroyDecoy(byte refPlayerId)
    {
        if (Wrapper.Decoys.ContainsKey(refPlayerId))
        {
            // The upper bound is exclusive for ints, so this gives 3 to 5 puffs.
            int num = Random.Range(3, 6);
            for (int i = 0; i < num; i++)
            {
                Wrapper.CreateSmoke(Wrapper.Decoys[refPlayerId].Decoy.transform.position);
            }

            Object.Destroy(Wrapper.Decoys[refPlayerId].Decoy.gameObject);
            Wrapper.Decoys.Remove(refPlayerId);
        }
    }

    private static void CreateSmoke(Vector3 origin)
    {
        GameObject obj = new GameObject("Smoke");
        SpriteRenderer spriteRenderer = obj.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = ((Random.Range(0, 2) == 0) ? Visitor.state[TownOfImpostors.Queues.SpriteName.proleptIssuer] : Visitor.state[TownOfImpostors.Queues.SpriteName.semaphoreIssuer]);
        Vector3 direction = Random.insideUnitCircle;
        obj.transform.position = origin;
        float scale = Random.Range(0.7f, 1.3f);
        obj.transform.localScale = new Vector3(scale, scale, 1f);
        obj.transform.eulerAngles = new Vector3(0f, 0f, Random.Range(0f, 360f));
        Wrapper.SmokeParticles.Add(new SmokeParticle
        {
            GameObject = obj,
            Renderer = spriteRenderer,
            Direction = direction,
            Speed = Random.Range(10f, 20f)
        });
    }

    /// <summary>
    /// Trades positions between the player and their decoy. Where both have pets, the pets also
    /// trade world positions and facing.
    /// </summary>
    public static void SwapDecoy(byte refPlayerId)
    {
        PlayerControl playerById = TownOfImpostors.Queues.Utils.GetPlayerById(refPlayerId);
        uint petId = TownOfImpostors.Common.PlayerExtensions.GetPetId(playerById);
        if (Mapping.IsDisguised(playerById))
        {
            petId = TownOfImpostors.Common.PlayerExtensions.GetPetId(Mapping.GetDisguise(playerById));
        }
        PlayerControl decoy = Wrapper.Decoys[refPlayerId].Decoy;
        Vector3 val = playerById.transform.position;
        Vector3 zero = Vector3.zero;
        Vector3 zero2 = Vector3.zero;
        Vector3 localPosition = Vector3.zero;
        bool flipX = false;
        bool flipX2 = false;
        // Facing is swapped before positions move. SetDecoyFlip also resets the player's move
        // state.
        Wrapper.SetDecoyFlip(refPlayerId);
        if (petId != 0)
        {
            flipX = playerById.CurrentPet.rend.flipX;
            zero = playerById.CurrentPet.transform.position;
        }
        if (Wrapper.Decoys[refPlayerId].Pet != null)
        {
            flipX2 = Wrapper.Decoys[refPlayerId].Pet.rend.flipX;
            zero2 = Wrapper.Decoys[refPlayerId].Pet.transform.position;
        }
        playerById.NetTransform.Halt();
        // Halt comes first so the network transform does not carry the player on from buffered
        // motion after the snap.
        playerById.NetTransform.SnapTo(decoy.transform.position);
        decoy.transform.position = val;
        if (Wrapper.Decoys[refPlayerId].Pet != null)
        {
            // Read after the decoy has moved. A child's localPosition is unchanged by moving its
            // parent, so writing it back below keeps the pet in its spot relative to the decoy.
            localPosition = Wrapper.Decoys[refPlayerId].Pet.transform.localPosition;
        }
        if (petId != 0)
        {
            if (Wrapper.Decoys[refPlayerId].Pet != null)
            {
                playerById.CurrentPet.rend.flipX = flipX2;
                Wrapper.Decoys[refPlayerId].Pet.rend.flipX = flipX;
                playerById.CurrentPet.transform.position = zero2;
                Wrapper.Decoys[refPlayerId].Pet.transform.position = zero;
            }
        }
        else if (Wrapper.Decoys[refPlayerId].Pet != null)
        {
            Wrapper.Decoys[refPlayerId].Pet.transform.localPosition = localPosition;
        }
    }

    /// <summary>
    /// Exchanges facing: the decoy takes the player's facing, and the player takes the decoy's old
    /// facing.
    /// </summary>
    public static void SetDecoyFlip(byte refPlayerId)
    {
        PlayerControl playerById = TownOfImpostors.Queues.Utils.GetPlayerById(refPlayerId);
        bool flipX = TownOfImpostors.Common.PlayerExtensions.GetPlayerRenderer(playerById).flipX;
        bool flipX2 = Wrapper.Decoys[refPlayerId].BodyRenderer.flipX;
        Wrapper.Decoys[refPlayerId].BodyRenderer.flipX = flipX;
        Wrapper.Decoys[refPlayerId].HatFrontRenderer.transform.parent.localPosition = new Vector3(flipX ? 0.05f : (-0.05f), 0.65f, 0f);
        Wrapper.Decoys[refPlayerId].HatFrontRenderer.flipX = flipX;
        Wrapper.Decoys[refPlayerId].HatBackRenderer.flipX = flipX;
        if (Wrapper.Decoys[refPlayerId].SkinRenderer != null)
        {
            if (Wrapper.Decoys[refPlayerId].Skin != null && TownOfImpostors.Common.PlayerExtensions.GetSkinId(Wrapper.Decoys[refPlayerId].SourcePlayer) == 18)
            {
                Wrapper.Decoys[refPlayerId].Skin.MPEPCGDPFOD(TownOfImpostors.Common.PlayerExtensions.GetSkinId(Wrapper.Decoys[refPlayerId].SourcePlayer), flipX);
            }
            else
            {
                Wrapper.Decoys[refPlayerId].SkinRenderer.flipX = flipX;
            }
        }

        TownOfImpostors.Common.PlayerExtensions.GetPlayerRenderer(playerById).flipX = flipX2;
        playerById.MyPhysics.ResetMoveState(true);
    }

    /// <summary>
    /// Works from a copy of the keys because DestroyDecoy removes entries while iterating.
    /// </summary>
    public static void DestroyAllDecoys()
    {
        List<byte> list = Wrapper.Decoys.Keys.ToList();
        for (int i = 0; i < list.Count; i++)
        {
            Wrapper.DestroyDecoy(list[i]);
        }
    }

    /// <summary>
    /// Drops references only. The decoy, arrow and smoke GameObjects are not destroyed here.
    /// </summary>
    public static void Reset()
    {
        Wrapper.Decoys.Clear();
        Wrapper.SkinIds.Clear();
        Wrapper.SmokeParticles.Clear();
        Wrapper.DecoyArrow = null;
        Wrapper.DecoyArrowRenderer = null;
        Wrapper.IsSetup = false;
    }

    public class DecoyInfo
    {
        public PlayerControl SourcePlayer;

        public PlayerControl Decoy;

        public SpriteRenderer BodyRenderer;

        public SpriteRenderer HatFrontRenderer;

        public SpriteRenderer HatBackRenderer;

        public SpriteRenderer SkinRenderer;

        public PetBehaviour Pet;

        public SkinLayer Skin;

        public TextRenderer NameText;
    }

    public class SmokeParticle
    {
        public GameObject GameObject;

        public SpriteRenderer Renderer;

        public Vector3 Direction;

        public float Speed;
    }
}
