using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TownOfImpostors.Wrappers;

public static class DecoyManager
{
    /// <summary>
    /// A decoy's PlayerId is its owner's id plus this offset, cast to byte. Owner 3 gives decoy
    /// 203. CheckDecoyTargets treats ids of this offset and above as decoys.
    /// </summary>
    public static int DecoyIdOffset = 200;

    /// <summary>
    /// Keyed by the owner's PlayerId, not the decoy's own id, so each owner can have at most one
    /// decoy; a second CreateDecoy for the same owner makes Dictionary.Add throw.
    /// </summary>
    public static Dictionary<byte, DecoyInfo> Decoys = new Dictionary<byte, DecoyInfo>();

    /// <summary>
    /// Filled by Setup and read by CreateDecoy through the indexer, so a player with a Skin must
    /// already have an entry here or CreateDecoy throws KeyNotFoundException.
    /// </summary>
    public static Dictionary<byte, uint> SkinIds = new Dictionary<byte, uint>();

    /// <summary>
    /// Particles queued by CreateSmoke; Update moves, fades and removes them.
    /// </summary>
    public static List<SmokeParticle> SmokeParticles = new List<SmokeParticle>();

    /// <summary>
    /// Stays false until Setup runs; Update uses it to decide between building state and running
    /// per-frame work.
    /// </summary>
    public static bool IsSetup = false;

    public static ArrowBehaviour DecoyArrow = null;

    public static SpriteRenderer DecoyArrowRenderer = null;

    public static void Setup()
    {
        // Cleared first because Setup can run again after Reset, and Add throws on a player id
        // that is already present.
        DecoyManager.SkinIds.Clear();
        for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
        {
            // Players whose skin layer is missing get no entry.
            if (PlayerControl.AllPlayerControls[i].MyPhysics?.Skin?.layer != null)
            {
                DecoyManager.SkinIds.Add(PlayerControl.AllPlayerControls[i].PlayerId, TownOfImpostors.Common.PlayerExtensions.GetSkinId(PlayerControl.AllPlayerControls[i]));
            }
        }
        // The arrow must exist before IsSetup turns true, because Update dereferences DecoyArrow
        // without a null check once IsSetup is set.
        DecoyManager.SetupDecoyArrow();
        DecoyManager.IsSetup = true;
    }

    public static void Update()
    {
        if (DecoyManager.IsSetup)
        {
            // && binds tighter than ||, so this reads as (impostor with DecoySwapAbility on) or
            // Trickster.
            if (TownOfImpostors.Common.PlayerExtensions.IsImpostor(PlayerControl.LocalPlayer) && TownOfImpostors.Workers.CustomGameOptions.GetBoolFromReference(TownOfImpostors.Common.OptionReference.DecoySwapAbility) || TownOfImpostors.Composer.CustomRoles.IsTrickster(PlayerControl.LocalPlayer.PlayerId))
            {
                if (DecoyManager.Decoys.ContainsKey(PlayerControl.LocalPlayer.PlayerId))
                {
                    // Refreshed every frame, so the arrow follows the decoy if SwapDecoy moves it.
                    DecoyManager.DecoyArrow.target = DecoyManager.Decoys[PlayerControl.LocalPlayer.PlayerId].Decoy.transform.position;
                    DecoyManager.DecoyArrow.gameObject.SetActive(true);
                }
                else
                {
                    DecoyManager.DecoyArrow.gameObject.SetActive(false);
                }
            }
            for (int i = 0; i < DecoyManager.SmokeParticles.Count; i++)
            {
                // Step length scales with the remaining alpha, so a puff slows as it fades. With
                // Speed 15, alpha 1 and a 0.016 s frame, it moves 15 × 0.05 × 0.016 = 0.012 units
                // along Direction.
                DecoyManager.SmokeParticles[i].GameObject.transform.position += DecoyManager.SmokeParticles[i].Direction * DecoyManager.SmokeParticles[i].Renderer.color.a * 0.05f * DecoyManager.SmokeParticles[i].Speed * Time.deltaTime;
                // Alpha drops by the frame time, so a puff starting fully opaque lasts about one
                // second.
                DecoyManager.SmokeParticles[i].Renderer.color = new Color(1f, 1f, 1f, DecoyManager.SmokeParticles[i].Renderer.color.a - Time.deltaTime);
                if (DecoyManager.SmokeParticles[i].Renderer.color.a <= 0f)
                {
                    Object.Destroy(DecoyManager.SmokeParticles[i].GameObject);
                    DecoyManager.SmokeParticles.RemoveAt(i);
                }
            }
        }
        else if (TownOfImpostors.Common.PlayerExtensions.IsImpostor(PlayerControl.LocalPlayer) && TownOfImpostors.Workers.CustomGameOptions.GetBoolFromReference(TownOfImpostors.Common.OptionReference.DecoySwapAbility))
        {
            // Only an impostor with DecoySwapAbility enabled triggers Setup from here.
            DecoyManager.Setup();
        }
    }

    public static void SetupDecoyArrow()
    {
        // The parent is attached to the local player with worldPositionStays false, so the arrow
        // sits at the player and travels with them.
        GameObject arrowParent = new GameObject("TricksterDecoyArrowParent");
        arrowParent.transform.SetParent(PlayerControl.LocalPlayer.transform, worldPositionStays: false);
        GameObject arrowObject = new GameObject("TricksterDecoyArrow");
        arrowObject.transform.SetParent(arrowParent.transform, worldPositionStays: false);
        ArrowBehaviour arrow = arrowObject.AddComponent<ArrowBehaviour>();
        SpriteRenderer arrowRenderer = arrowObject.AddComponent<SpriteRenderer>();
        arrowObject.layer = 5;
        // Both axes are flipped on the sprite and drawn at sortingOrder -5.
        arrowRenderer.sprite = CustomSprites.Sprites[TownOfImpostors.Queues.SpriteName.bitIssuer];
        arrowRenderer.sortingOrder = -5;
        arrowRenderer.flipX = true;
        arrowRenderer.flipY = true;
        DecoyManager.DecoyArrow = arrow;
        DecoyManager.DecoyArrowRenderer = arrowRenderer;
        // Hidden until Update finds a decoy owned by the local player; the target starts at the
        // player's own position.
        DecoyManager.DecoyArrow.gameObject.SetActive(false);
        DecoyManager.DecoyArrow.image = arrowRenderer;
        DecoyManager.DecoyArrow.target = PlayerControl.LocalPlayer.transform.position;
    }

    public static void CheckDecoyTargets()
    {
        // raycastObjects true skips decoys behind anything in ShipAndObjectsLayerMask, and
        // GetClosestDecoy also skips the local player's own decoy.
        PlayerControl closestDecoy = DecoyManager.GetClosestDecoy(PlayerControl.LocalPlayer, raycastObjects: true);
        if (closestDecoy != null)
        {
            float decoyDistance = Vector3.Distance(closestDecoy.transform.position, PlayerControl.LocalPlayer.transform.position);
            if (TownOfImpostors.Workers.HudPatches.Hud.KillButton.CurrentTarget != null)
            {
                float targetDistance = Vector3.Distance(TownOfImpostors.Workers.HudPatches.Hud.KillButton.CurrentTarget.transform.position, PlayerControl.LocalPlayer.transform.position);
                // A decoy that is farther than the current target leaves that target alone.
                // Example: decoy at 1.0 and target at 2.0 means the decoy competes; decoy at 3.0
                // means nothing changes.
                if (decoyDistance < targetDistance)
                {
                    // The decoy wins only within the value read from IGDMNKLDEPI.FECFGOOCIJL at
                    // index PlayerControl.GameOptions.MLLMFMOMIAC. Otherwise the target is
                    // cleared, even though the nearer real target was already selected.
                    if (decoyDistance <= IGDMNKLDEPI.FECFGOOCIJL[PlayerControl.GameOptions.MLLMFMOMIAC])
                    {
                        TownOfImpostors.Workers.HudPatches.Hud.KillButton.SetTarget(closestDecoy);
                    }
                    else
                    {
                        TownOfImpostors.Workers.HudPatches.Hud.KillButton.SetTarget(null);
                    }
                }
            }
            else if (decoyDistance <= IGDMNKLDEPI.FECFGOOCIJL[PlayerControl.GameOptions.MLLMFMOMIAC])
            {
                // No current target, so the decoy is taken if it is within the same threshold.
                TownOfImpostors.Workers.HudPatches.Hud.KillButton.SetTarget(closestDecoy);
            }
            else
            {
                TownOfImpostors.Workers.HudPatches.Hud.KillButton.SetTarget(null);
            }
        }
        else if (TownOfImpostors.Workers.HudPatches.Hud.KillButton.CurrentTarget != null && TownOfImpostors.Workers.HudPatches.Hud.KillButton.CurrentTarget.PlayerId >= DecoyManager.DecoyIdOffset)
        {
            // With no eligible decoy, a target whose id is at or above DecoyIdOffset is a decoy
            // that is gone or now blocked, so it is cleared. Real players are left untouched.
            TownOfImpostors.Workers.HudPatches.Hud.KillButton.SetTarget(null);
        }
    }

    public static void CreateDecoy(PlayerControl refPlayer)
    {
        // Facing is read before the idle animation plays below, so the decoy keeps the owner's
        // current facing.
        bool flipX = TownOfImpostors.Common.PlayerExtensions.GetPlayerRenderer(refPlayer).flipX;
        PlayerControl lookSource = refPlayer;
        // A disguised owner's decoy copies the disguise's colour, hat, pet, skin and name. The
        // body sprite, position and name text still come from refPlayer.
        if (Disguises.IsDisguised(refPlayer))
        {
            lookSource = Disguises.GetDisguise(refPlayer);
        }
        GameObject decoyObject = new GameObject("Decoy");
        PlayerControl decoy = decoyObject.AddComponent<PlayerControl>();
        SpriteRenderer bodyRenderer = decoyObject.AddComponent<SpriteRenderer>();
        // Playing the idle animation first makes the copied sprite an idle frame rather than a
        // walking frame.
        refPlayer.MyPhysics.NDIJGONKPMC.Play(refPlayer.MyPhysics.IdleAnim, 1f);
        bodyRenderer.sprite = TownOfImpostors.Common.PlayerExtensions.GetPlayerRenderer(refPlayer).sprite;
        bodyRenderer.material = TownOfImpostors.Common.PlayerExtensions.GetPlayerRenderer(lookSource).material;
        bodyRenderer.material.SetFloat("_Outline", 0f);
        bodyRenderer.flipX = flipX;
        if (TownOfImpostors.Workers.CommsAnonymity.IsActive)
        {
            bodyRenderer.material.SetColor("_BackColor", TownOfImpostors.Workers.CommsAnonymity.AnonymousColor);
            bodyRenderer.material.SetColor("_BodyColor", TownOfImpostors.Workers.CommsAnonymity.AnonymousColor);
        }
        // The id is set both on the field and through SetPlayerId, so both hold owner id +
        // DecoyIdOffset.
        decoy.PlayerId = (byte)(refPlayer.PlayerId + DecoyManager.DecoyIdOffset);
        decoy.transform.position = refPlayer.transform.position;
        decoy.name = "Decoy";
        decoy.JCLEEAHKPKG = new GameData.OFKOJOKOOAK(decoy);
        TownOfImpostors.Common.PlayerExtensions.SetColorId(decoy, TownOfImpostors.Common.PlayerExtensions.GetColorId(lookSource));
        TownOfImpostors.Common.PlayerExtensions.SetHatId(decoy, TownOfImpostors.Common.PlayerExtensions.GetHatId(lookSource));
        TownOfImpostors.Common.PlayerExtensions.SetPetId(decoy, TownOfImpostors.Common.PlayerExtensions.GetPetId(lookSource));
        TownOfImpostors.Common.PlayerExtensions.SetSkinId(decoy, TownOfImpostors.Common.PlayerExtensions.GetSkinId(lookSource));
        TownOfImpostors.Common.PlayerExtensions.SetPlayerName(decoy, TownOfImpostors.Common.PlayerExtensions.GetPlayerName(lookSource));
        TownOfImpostors.Common.PlayerExtensions.SetPlayerId(decoy, (byte)(refPlayer.PlayerId + DecoyManager.DecoyIdOffset));
        // Removing the decoy keeps it out of loops over AllPlayerControls and
        // GameData.Instance.AllPlayers, including Setup's. After this it is reachable only through
        // Decoys.
        PlayerControl.AllPlayerControls.Remove(decoy);
        GameData.Instance.AllPlayers.Remove(TownOfImpostors.Common.PlayerExtensions.GetPlayerInfo(decoy));
        GameObject hatParent = new GameObject("HatParent");
        hatParent.transform.SetParent(decoy.transform, worldPositionStays: false);
        // The same offset formula is reapplied by SetDecoyFlip: x is 0.05 when flipped and -0.05
        // otherwise, with y at 0.65.
        hatParent.transform.localPosition = new Vector3(flipX ? 0.05f : (-0.05f), 0.65f, 0f);
        hatParent.layer = 8;
        GameObject hatFront = new GameObject("Front");
        hatFront.transform.SetParent(hatParent.transform, worldPositionStays: false);
        SpriteRenderer hatFrontRenderer = hatFront.AddComponent<SpriteRenderer>();
        hatFrontRenderer.sprite = lookSource.HatRenderer.FrontLayer?.sprite;
        hatFrontRenderer.material = lookSource.HatRenderer.FrontLayer?.material;
        hatFrontRenderer.flipX = flipX;
        hatFrontRenderer.enabled = lookSource.HatRenderer.FrontLayer.enabled;
        if (TownOfImpostors.Workers.CommsAnonymity.IsActive)
        {
            // While comms anonymity is active, hat and skin renderers start fully transparent and
            // are handed to CommsAnonymity.
            hatFrontRenderer.color = new Color(1f, 1f, 1f, 0f);
            TownOfImpostors.Workers.CommsAnonymity.AddHatRenderer(hatFrontRenderer);
        }
        // The tiny z offsets stack the layers relative to the body: hat front at -2e-6, skin at
        // -1e-6, hat back at +1e-6.
        hatFront.transform.position += new Vector3(0f, 0f, -2E-06f);
        hatFront.layer = 8;
        GameObject hatBack = new GameObject("Back");
        hatBack.transform.SetParent(hatParent.transform, worldPositionStays: false);
        SpriteRenderer hatBackRenderer = hatBack.AddComponent<SpriteRenderer>();
        hatBackRenderer.sprite = lookSource.HatRenderer.BackLayer?.sprite;
        hatBackRenderer.material = lookSource.HatRenderer.BackLayer?.material;
        hatBackRenderer.flipX = flipX;
        hatBackRenderer.enabled = lookSource.HatRenderer.BackLayer.enabled;
        if (TownOfImpostors.Workers.CommsAnonymity.IsActive)
        {
            hatBackRenderer.color = new Color(1f, 1f, 1f, 0f);
            TownOfImpostors.Workers.CommsAnonymity.AddHatRenderer(hatBackRenderer);
        }
        hatBack.transform.position += new Vector3(0f, 0f, 1E-06f);
        hatBack.layer = 8;
        GameObject skinObject = new GameObject("Skin");
        skinObject.transform.SetParent(decoy.transform, worldPositionStays: false);
        SkinLayer skinLayer = null;
        SpriteRenderer skinRenderer = null;
        if (lookSource.MyPhysics?.Skin != null)
        {
            // The skin layer is instantiated from lookSource's, then given the id recorded by
            // Setup for lookSource.
            skinLayer = Object.Instantiate(lookSource.MyPhysics.Skin, skinObject.transform);
            skinRenderer = skinLayer.GetComponent<SpriteRenderer>();
            skinLayer.MPEPCGDPFOD(DecoyManager.SkinIds[lookSource.PlayerId], flipX);
            if (TownOfImpostors.Workers.CommsAnonymity.IsActive)
            {
                skinRenderer.color = new Color(1f, 1f, 1f, 0f);
                TownOfImpostors.Workers.CommsAnonymity.AddRenderer(skinRenderer);
            }
            skinRenderer.enabled = true;
            skinObject.layer = 8;
            skinLayer.gameObject.layer = 8;
            skinObject.transform.position = decoy.transform.position + new Vector3(0f, 0f, -1E-06f);
            skinLayer.transform.position = decoy.transform.position + new Vector3(0f, 0f, -1E-06f);
            // For skin id 18, flipX is only passed to MPEPCGDPFOD and the renderer's flipX is not
            // set; SetDecoyFlip keeps the same split.
            if (lookSource?.MyPhysics?.Skin?.layer?.sprite != null && TownOfImpostors.Common.PlayerExtensions.GetSkinId(lookSource) == 18)
            {
            }
            else
            {
                skinRenderer.flipX = flipX;
            }
        }
        // The pet prefab is looked up by the pet id just copied onto the decoy. A null result
        // leaves the decoy without a pet and Pet null.
        PetBehaviour petPrefab = DestroyableSingleton<HatManager>.PNHJJOPNHNC.BIEOOOMIPCN(TownOfImpostors.Common.PlayerExtensions.GetPetId(decoy));
        PetBehaviour pet = null;
        if (petPrefab != null)
        {
            pet = Object.Instantiate(petPrefab, decoy.transform);
            // The pet is placed at a random local offset within ±0.45 x and ±0.25 y, facing either
            // way with equal chance, since the int Random.Range(0, 2) returns 0 or 1.
            pet.transform.localPosition = new Vector3(Random.Range(-0.45f, 0.45f), Random.Range(-0.25f, 0.25f), 0f);
            pet.transform.localScale = new Vector3(1f, 1f, 1f);
            pet.gameObject.layer = 8;
            SpriteRenderer petRenderer = pet.GetComponent<SpriteRenderer>();
            int petFlipX;
            if (Random.Range(0, 2) != 0)
            {
                petFlipX = 0;
            }
            else
            {
                petFlipX = 1;
            }
            petRenderer.flipX = petFlipX != 0;
            if (lookSource.CurrentPet?.rend?.material != null)
            {
                petRenderer.material = lookSource.CurrentPet.rend.material;
            }
            if (TownOfImpostors.Workers.CommsAnonymity.IsActive)
            {
                if (pet?.rend != null)
                {
                    pet.rend.color = new Color(1f, 1f, 1f, 0f);
                    TownOfImpostors.Workers.CommsAnonymity.AddRenderer(pet.rend);
                }
                if (pet?.shadowRend != null)
                {
                    pet.shadowRend.color = new Color(1f, 1f, 1f, 0f);
                    TownOfImpostors.Workers.CommsAnonymity.AddRenderer(pet.shadowRend);
                }
            }
        }
        Rigidbody2D rigidbody2D = decoy.gameObject.AddComponent<Rigidbody2D>();
        // Zero gravity stops 2D physics from pulling the decoy off its spot.
        rigidbody2D.gravityScale = 0f;
        decoy.transform.localScale = lookSource.transform.localScale;
        // Name text is cloned from refPlayer, not lookSource, with its text and colour as they are
        // at this moment. If no TextRenderer is found, NameText stays null.
        TextRenderer nameText = refPlayer.transform.GetComponentInChildren<TextRenderer>();
        TextRenderer decoyNameText = null;
        if (nameText != null)
        {
            decoyNameText = Object.Instantiate(nameText, decoy.transform);
            decoyNameText.transform.position = nameText.transform.position;
            decoyNameText.Text = nameText.Text;
            decoyNameText.Color = nameText.Color;
        }
        // SourcePlayer is lookSource, so for a disguised owner it is the disguise, and
        // SetDecoyFlip reads its skin id later.
        DecoyManager.Decoys.Add(refPlayer.PlayerId, new DecoyInfo
        {
            SourcePlayer = lookSource,
            Decoy = decoy,
            BodyRenderer = bodyRenderer,
            HatFrontRenderer = hatFrontRenderer,
            HatBackRenderer = hatBackRenderer,
            SkinRenderer = skinRenderer,
            Pet = pet,
            Skin = skinLayer,
            NameText = decoyNameText
        });
    }

    public static bool AnyObjectsBetween(PlayerControl refPlayer, PlayerControl targetPlayer)
    {
        if (refPlayer != null && targetPlayer != null)
        {
            // Positions are reduced to 2D, so z is ignored. Example: ref at (0,0) and target at
            // (3,4) gives direction (0.6,0.8) and distance 5 for the cast.
            Vector2 origin = refPlayer.transform.position;
            Vector2 offset = new Vector2(targetPlayer.transform.position.x, targetPlayer.transform.position.y) - origin;
            float distance = offset.magnitude;
            return IEPBCHBGDOA.HKFKKEKGLHF(origin, offset.normalized, distance, TownOfImpostors.Queues.Utils.ShipAndObjectsLayerMask);
        }

        // A null player counts as nothing in between.
        return false;
    }

    /// <summary>
    /// Returns the nearest decoy other than refPlayer's own, or null if there is none.
    /// </summary>
    public static PlayerControl GetClosestDecoy(PlayerControl refPlayer, bool raycastObjects)
    {
        double closestDistance = double.MaxValue;
        PlayerControl result = null;
        // Keys and Values of one Dictionary enumerate in matching order, so index i pairs an owner
        // id with its decoy.
        List<byte> ownerIds = DecoyManager.Decoys.Keys.ToList();
        List<DecoyInfo> decoyInfos = DecoyManager.Decoys.Values.ToList();
        for (int i = 0; i < decoyInfos.Count; i++)
        {
            if (decoyInfos[i] != null && ownerIds[i] != refPlayer.PlayerId && (!raycastObjects || !DecoyManager.AnyObjectsBetween(refPlayer, decoyInfos[i].Decoy)))
            {
                double distance = Vector3.Distance(decoyInfos[i].Decoy.transform.position, refPlayer.transform.position);
                // The comparison is strict, so on a tie the first decoy found is kept.
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    result = decoyInfos[i].Decoy;
                }
            }
        }

        return result;
    }

    public static void MurderDecoy(PlayerControl killer, byte refPlayerId)
    {
        // Throws KeyNotFoundException if refPlayerId has no decoy, so callers must check Decoys
        // first.
        PlayerControl decoy = DecoyManager.Decoys[refPlayerId].Decoy;
        // The position is captured now, so the killer snaps to where the decoy stood at the kill,
        // even if it moves during the animation.
        Vector3 position = decoy.transform.position;
        if (TownOfImpostors.Common.PlayerExtensions.IsLocalPlayer(killer) && NFONDPLFBCP.IMDPNBBIMCH())
        {
            SoundManager.FODPBCKIIOM.PlaySound(PlayerControl.LocalPlayer.KillSfx, false, 0.8f);
        }
        if (TownOfImpostors.Common.PlayerExtensions.IsImpostor(killer))
        {
            // Impostors get the kill cooldown from settings. A local Sheriff instead records the
            // time in UTC, and other killers get neither.
            killer.SetKillTimer(TownOfImpostors.Common.PaletteAndSettings.GetImpostorKillCooldownSetting());
        }
        else if (TownOfImpostors.Composer.CustomRoles.IsSheriff(killer.PlayerId) && TownOfImpostors.Common.PlayerExtensions.IsLocalPlayer(killer))
        {
            TownOfImpostors.Queues.Sheriff.LastKillTime = System.DateTime.UtcNow;
        }
        PlayerPhysics myPhysics = killer.MyPhysics;
        // Movement is disabled, and for the local player the camera is locked, until the delayed
        // callback reverses both.
        KillAnimation.SetMovement(killer, false);
        if (TownOfImpostors.Common.PlayerExtensions.IsLocalPlayer(killer))
        {
            Camera.main.GetComponent<FollowerCamera>().Locked = true;
        }
        PowerTools.SpriteAnim spriteAnim = killer.GetComponent<PowerTools.SpriteAnim>();
        AnimationClip blurAnim = killer.KillAnimations[0].BlurAnim;
        spriteAnim.Play(blurAnim, 1f);
        // The callback fires after the blur animation's length and runs the undo steps in reverse,
        // then removes the decoy. The entry is keyed by the current DelayedActions count.
        TownOfImpostors.Workers.HudPatches.DelayedActions.Add(TownOfImpostors.Workers.HudPatches.DelayedActions.Count, new TownOfImpostors.Workers.HudPatches.DelayedAction
        {
            TimeLeft = blurAnim.length,
            Callback = delegate
            {
                killer.NetTransform.SnapTo(position);
                spriteAnim.Play(myPhysics.IdleAnim, 1f);
                KillAnimation.SetMovement(killer, true);
                if (TownOfImpostors.Common.PlayerExtensions.IsLocalPlayer(killer))
                {
                    Camera.main.GetComponent<FollowerCamera>().Locked = false;
                }

                // DestroyDecoy ignores an id that is already gone, so a decoy removed before the
                // callback fires causes no error.
                DecoyManager.DestroyDecoy(refPlayerId);
            }
        });
    }

    public static void DestroyDecoy(byte refPlayerId)
    {
        if (DecoyManager.Decoys.ContainsKey(refPlayerId))
        {
            // The int overload excludes the maximum, so 3 to 5 puffs are made.
            int puffCount = Random.Range(3, 6);
            for (int i = 0; i < puffCount; i++)
            {
                DecoyManager.CreateSmoke(DecoyManager.Decoys[refPlayerId].Decoy.transform.position);
            }

            // The decoy's GameObject is destroyed, and with it its child hat, skin, pet and name
            // objects. The dictionary entry is removed, but SkinIds is untouched.
            Object.Destroy(DecoyManager.Decoys[refPlayerId].Decoy.gameObject);
            DecoyManager.Decoys.Remove(refPlayerId);
        }
    }

    private static void CreateSmoke(Vector3 origin)
    {
        GameObject smoke = new GameObject("Smoke");
        SpriteRenderer spriteRenderer = smoke.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = ((Random.Range(0, 2) == 0) ? CustomSprites.Sprites[TownOfImpostors.Queues.SpriteName.proleptIssuer] : CustomSprites.Sprites[TownOfImpostors.Queues.SpriteName.semaphoreIssuer]);
        // A direction inside the unit circle has length under 1 and z of 0, so puffs spread flat
        // and at varied speeds.
        Vector3 direction = Random.insideUnitCircle;
        smoke.transform.position = origin;
        float scale = Random.Range(0.7f, 1.3f);
        smoke.transform.localScale = new Vector3(scale, scale, 1f);
        smoke.transform.eulerAngles = new Vector3(0f, 0f, Random.Range(0f, 360f));
        // The puff gets a random one of two sprites, a scale of 0.7–1.3, a random rotation and a
        // speed of 10–20. It has no further behaviour until Update moves it.
        DecoyManager.SmokeParticles.Add(new SmokeParticle
        {
            GameObject = smoke,
            Renderer = spriteRenderer,
            Direction = direction,
            Speed = Random.Range(10f, 20f)
        });
    }

    public static void SwapDecoy(byte refPlayerId)
    {
        PlayerControl player = TownOfImpostors.Queues.Utils.GetPlayerById(refPlayerId);
        uint petId = TownOfImpostors.Common.PlayerExtensions.GetPetId(player);
        // A disguised player's pet id is read from the disguise, but the pet objects handled below
        // are still player.CurrentPet.
        if (Disguises.IsDisguised(player))
        {
            petId = TownOfImpostors.Common.PlayerExtensions.GetPetId(Disguises.GetDisguise(player));
        }
        PlayerControl decoy = DecoyManager.Decoys[refPlayerId].Decoy;
        Vector3 playerPosition = player.transform.position;
        Vector3 playerPetPosition = Vector3.zero;
        Vector3 decoyPetPosition = Vector3.zero;
        Vector3 decoyPetLocalPosition = Vector3.zero;
        bool playerPetFlipX = false;
        bool decoyPetFlipX = false;
        // Facing is exchanged before positions, so facing and place move together.
        DecoyManager.SetDecoyFlip(refPlayerId);
        // A nonzero pet id is taken to mean player.CurrentPet exists, since its renderer is read
        // without a null check.
        if (petId != 0)
        {
            playerPetFlipX = player.CurrentPet.rend.flipX;
            playerPetPosition = player.CurrentPet.transform.position;
        }
        if (DecoyManager.Decoys[refPlayerId].Pet != null)
        {
            decoyPetFlipX = DecoyManager.Decoys[refPlayerId].Pet.rend.flipX;
            decoyPetPosition = DecoyManager.Decoys[refPlayerId].Pet.transform.position;
        }
        // Halt comes before SnapTo, so the player is moved to the decoy's spot rather than
        // continuing a movement in progress.
        player.NetTransform.Halt();
        player.NetTransform.SnapTo(decoy.transform.position);
        decoy.transform.position = playerPosition;
        if (DecoyManager.Decoys[refPlayerId].Pet != null)
        {
            decoyPetLocalPosition = DecoyManager.Decoys[refPlayerId].Pet.transform.localPosition;
        }
        if (petId != 0)
        {
            // Pet world positions and facings are exchanged only when both sides have a pet. The
            // player's pet lands where the decoy's pet stood, and the decoy's pet lands where the
            // player's pet stood.
            if (DecoyManager.Decoys[refPlayerId].Pet != null)
            {
                player.CurrentPet.rend.flipX = decoyPetFlipX;
                DecoyManager.Decoys[refPlayerId].Pet.rend.flipX = playerPetFlipX;
                player.CurrentPet.transform.position = decoyPetPosition;
                DecoyManager.Decoys[refPlayerId].Pet.transform.position = playerPetPosition;
            }
        }
        else if (DecoyManager.Decoys[refPlayerId].Pet != null)
        {
            DecoyManager.Decoys[refPlayerId].Pet.transform.localPosition = decoyPetLocalPosition;
        }
    }

    public static void SetDecoyFlip(byte refPlayerId)
    {
        PlayerControl player = TownOfImpostors.Queues.Utils.GetPlayerById(refPlayerId);
        bool playerFlipX = TownOfImpostors.Common.PlayerExtensions.GetPlayerRenderer(player).flipX;
        // Both facings are read before either is written, so this is an exchange. Example: player
        // flipX true and decoy false gives decoy true and player false. After SwapDecoy, the
        // figure at each spot keeps the facing that spot had.
        bool decoyFlipX = DecoyManager.Decoys[refPlayerId].BodyRenderer.flipX;
        DecoyManager.Decoys[refPlayerId].BodyRenderer.flipX = playerFlipX;
        // The hat parent is repositioned with the same formula as CreateDecoy, so the hat stays on
        // the correct side of the head.
        DecoyManager.Decoys[refPlayerId].HatFrontRenderer.transform.parent.localPosition = new Vector3(playerFlipX ? 0.05f : (-0.05f), 0.65f, 0f);
        DecoyManager.Decoys[refPlayerId].HatFrontRenderer.flipX = playerFlipX;
        DecoyManager.Decoys[refPlayerId].HatBackRenderer.flipX = playerFlipX;
        // The skin step is skipped when the decoy was made without a skin.
        if (DecoyManager.Decoys[refPlayerId].SkinRenderer != null)
        {
            if (DecoyManager.Decoys[refPlayerId].Skin != null && TownOfImpostors.Common.PlayerExtensions.GetSkinId(DecoyManager.Decoys[refPlayerId].SourcePlayer) == 18)
            {
                DecoyManager.Decoys[refPlayerId].Skin.MPEPCGDPFOD(TownOfImpostors.Common.PlayerExtensions.GetSkinId(DecoyManager.Decoys[refPlayerId].SourcePlayer), playerFlipX);
            }
            else
            {
                DecoyManager.Decoys[refPlayerId].SkinRenderer.flipX = playerFlipX;
            }
        }

        // The player's facing is set before ResetMoveState(true) is called.
        TownOfImpostors.Common.PlayerExtensions.GetPlayerRenderer(player).flipX = decoyFlipX;
        player.MyPhysics.ResetMoveState(true);
    }

    public static void DestroyAllDecoys()
    {
        // Keys are copied first because DestroyDecoy removes entries, and removing from a
        // Dictionary while enumerating it throws.
        List<byte> ownerIds = DecoyManager.Decoys.Keys.ToList();
        for (int i = 0; i < ownerIds.Count; i++)
        {
            DecoyManager.DestroyDecoy(ownerIds[i]);
        }
    }

    /// <summary>
    /// Only the static references are cleared and nothing is destroyed here. With IsSetup false,
    /// Update reruns Setup for a qualifying impostor, which builds a new arrow.
    /// </summary>
    public static void Reset()
    {
        DecoyManager.Decoys.Clear();
        DecoyManager.SkinIds.Clear();
        DecoyManager.SmokeParticles.Clear();
        DecoyManager.DecoyArrow = null;
        DecoyManager.DecoyArrowRenderer = null;
        DecoyManager.IsSetup = false;
    }

    /// <summary>
    /// Holds one decoy's objects, so flip, swap and kill code can reach each renderer without
    /// searching the hierarchy.
    /// </summary>
    public class DecoyInfo
    {
        public PlayerControl SourcePlayer;

        public PlayerControl Decoy;

        public SpriteRenderer BodyRenderer;

        /// <summary>
        /// The parent of this renderer is the hat parent, which SetDecoyFlip repositions.
        /// </summary>
        public SpriteRenderer HatFrontRenderer;

        public SpriteRenderer HatBackRenderer;

        /// <summary>
        /// Null, like Skin, when the source player had no skin layer.
        /// </summary>
        public SpriteRenderer SkinRenderer;

        /// <summary>
        /// Null when no pet prefab was found for the copied pet id.
        /// </summary>
        public PetBehaviour Pet;

        public SkinLayer Skin;

        public TextRenderer NameText;
    }

    /// <summary>
    /// One smoke puff, advanced and faded by Update until its alpha reaches zero.
    /// </summary>
    public class SmokeParticle
    {
        public GameObject GameObject;

        public SpriteRenderer Renderer;

        /// <summary>
        /// The unit-circle direction from CreateSmoke, scaled each frame by alpha, Speed and frame
        /// time.
        /// </summary>
        public Vector3 Direction;

        public float Speed;
    }
}
