using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;

namespace TownOfImpostors.Wrappers;

/// <summary>
/// Opens vitals remotely.
/// </summary>
public class DescriptorIssuerWrapper : PrinterPredicate
{
    public DescriptorIssuerWrapper(TextViewInitFlagsPrivate category, HudManager hudManager, LcidList cooldownReference, Thread spriteName, UnityEngine.Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
    {
    }

    public override void OnClickAction()
    {
        if (CanUse() && !IsCoolingDown())
        {
            // Both the usable distance and the player position are saved before either is changed.
            // The player is moved onto singletonPredicate for the Invoke, then both are restored
            // in reverse.
            float _Bufferredistance = PredicatePredicate.singletonPredicate.usableDistance;
            UnityEngine.Vector3 playerPosition = PlayerControl.LocalPlayer.transform.position;
                PredicatePredicate.singletonPredicate.usableDistance = 99999f;
                PlayerControl.LocalPlayer.transform.position = PredicatePredicate.singletonPredicate.transform.position;
                PredicatePredicate.m_AttributePredicate.OnClick.Invoke();
                PredicatePredicate.singletonPredicate.usableDistance = _Bufferredistance;
            PlayerControl.LocalPlayer.transform.position = playerPosition;
            StartCooldown();
            // With AgentShareCooldown on, all agent abilities go on cooldown together.
            if (EventPredicateWorker.GetBoolFromReference(LcidList.AgentShareCooldown))
            {
                ModelPredicateWorker.SetAllAgentAbilitiesOnCooldown();
            }
        }
    }

    public override bool ButtonEnabled()
    {
        // Requires singletonPredicate on the current map and the vitals toggle on.
        if (PlayerControl.LocalPlayer != null && PredicatePredicate.singletonPredicate != null && EventPredicateWorker.GetBoolFromReference(LcidList.AgentVitalsUseToggle))
        {
            return base.ButtonEnabled();
        }
        else return false;
    }

    public override bool CanUse()
    {
        if (PlayerControl.LocalPlayer == null)
        {
            return false;
        }
        else return base.CanUse();
    }
}
