using HarmonyLib;
using TownOfImpostors.Composer;
using TownOfImpostors.Workers;
using TownOfImpostors.Common;
using Hazel;
using TownOfImpostors.Queues;

namespace TownOfImpostors.Common;

/// <summary>
/// Opens the door log remotely.
/// </summary>
public class Factory : PrinterPredicate
{
    public Factory(TextViewInitFlagsPrivate category, HudManager hudManager, LcidList cooldownReference, Thread spriteName, UnityEngine.Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
    {
    }

    public override void OnClickAction()
    {
        if (CanUse() && !IsCoolingDown())
        {
            // m_IssuerPredicate's usable distance is raised to 99999 so the click works from
            // anywhere. It is restored straight after. The saved value must be read before the
            // override.
            float _Bufferredistance = PredicatePredicate.m_IssuerPredicate.usableDistance;
            PredicatePredicate.m_IssuerPredicate.usableDistance = 99999f;
            PredicatePredicate.m_SchemaPredicate.OnClick.Invoke();
            PredicatePredicate.m_IssuerPredicate.usableDistance = _Bufferredistance;
            StartCooldown();
            // With AgentShareCooldown on, using one agent ability puts all of them on cooldown.
            if (EventPredicateWorker.GetBoolFromReference(LcidList.AgentShareCooldown))
            {
                ModelPredicateWorker.SetAllAgentAbilitiesOnCooldown();
            }
        }
    }

    public override bool ButtonEnabled()
    {
        // Hidden on maps where m_IssuerPredicate is null, or when the door log toggle is off.
        if (PlayerControl.LocalPlayer != null && PredicatePredicate.m_IssuerPredicate != null && EventPredicateWorker.GetBoolFromReference(LcidList.AgentDoorLogsUseToggle))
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
