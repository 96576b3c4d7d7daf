using HarmonyLib;
using TownOfImpostors.Composer;
using TownOfImpostors.Workers;
using TownOfImpostors.Common;
using Hazel;
using TownOfImpostors.Queues;

namespace TownOfImpostors.Queues;

/// <summary>
/// Opens the cameras remotely.
/// </summary>
public class PublisherQueue : PrinterPredicate
{
    public PublisherQueue(TextViewInitFlagsPrivate category, HudManager hudManager, LcidList cooldownReference, Thread spriteName, UnityEngine.Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
    {
    }

    public override void OnClickAction()
    {
        if (CanUse() && !IsCoolingDown())
        {
            // taskPredicate's range is stretched to 99999 just for this click, then put back to
            // the saved value. The save must come before the override.
            float _Bufferredistance = PredicatePredicate.taskPredicate.usableDistance;
            PredicatePredicate.taskPredicate.usableDistance = 99999f;
            PredicatePredicate._PropertyPredicate.OnClick.Invoke();
            PredicatePredicate.taskPredicate.usableDistance = _Bufferredistance;
            StartCooldown();
            // With AgentShareCooldown set, all agent abilities start their cooldowns together.
            if (EventPredicateWorker.GetBoolFromReference(LcidList.AgentShareCooldown))
            {
                ModelPredicateWorker.SetAllAgentAbilitiesOnCooldown();
            }
        }
    }

    public override bool ButtonEnabled()
    {
        // Hidden when the map has no taskPredicate or the camera toggle is off.
        if (PlayerControl.LocalPlayer != null && PredicatePredicate.taskPredicate != null && EventPredicateWorker.GetBoolFromReference(LcidList.AgentCameraUseToggle))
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
