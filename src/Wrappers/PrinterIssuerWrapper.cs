using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;
using UnityEngine;

namespace TownOfImpostors.Wrappers
{
    /// <summary>
    /// Button that starts dragging the body in ThreadPredicate._StrategyPredicate. It hides while
    /// the local player already holds one.
    /// </summary>
    public class PrinterIssuerWrapper : PrinterPredicate
    {
        public PrinterIssuerWrapper(TextViewInitFlagsPrivate category, HudManager hudManager, LcidList cooldownReference, Thread spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
        {
        }

        public override void OnClickAction()
        {
            if (CanUse() && !RegisterTests())
            {
                // The RPC carries both the dragger's id and the target's ParentId.
                StructPredicate.RpcDragBody(PlayerControl.LocalPlayer.PlayerId, ThreadPredicate._StrategyPredicate.ParentId);
            }
        }

        public override bool ButtonEnabled()
        {
            if (PlayerControl.LocalPlayer == null || _ProxyPredicate == TextViewInitFlagsPrivate.Street && !EventPredicateWorker.GetBoolFromReference(LcidList.DragAndDropAbility)
                || _ProxyPredicate == TextViewInitFlagsPrivate.School && !EventPredicateWorker.GetBoolFromReference(LcidList.DoctorDragAndDrop)
                || _ProxyPredicate == TextViewInitFlagsPrivate.Rhyme && !EventPredicateWorker.GetBoolFromReference(LcidList.JesterBodyDrag)) return false;
            // Unlike the drop button, a missing entry does not hide this button. Only a non-null
            // _HelperIssuer does.
            if (ThreadPredicate.systemPredicate.ContainsKey(PlayerControl.LocalPlayer?.PlayerId ?? default))
            {
                if (ThreadPredicate.systemPredicate.TryGetValue(PlayerControl.LocalPlayer?.PlayerId ?? default, out ThreadPredicate.MapperTaskComp playerTasks))
                {
                    if (playerTasks._HelperIssuer != null)
                    {
                        return false;
                    }
                }
            }
            return base.ButtonEnabled();
        }

        public override bool CanUse()
        {
            if (PlayerControl.LocalPlayer == null) return false;
            if (PlayerControl.LocalPlayer.inVent || ThreadPredicate.m_DescriptorPredicate)
            {
                return false;
            }
            // For the School category, DefinitionPredicateQueue._MerchantPredicate blocks
            // dragging.
            if (_ProxyPredicate == TextViewInitFlagsPrivate.School && DefinitionPredicateQueue._MerchantPredicate)
            {
                return false;
            }
            if (ThreadPredicate._StrategyPredicate != null)
            {
                var distance = Vector2.Distance(ThreadPredicate._StrategyPredicate.transform.localPosition, PlayerControl.LocalPlayer.transform.localPosition);
                // Reach is 0.75 units in local coordinates. A target 0.8 away is refused, and so
                // is having no target at all.
                if (distance > 0.75f)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return base.CanUse();
        }
    }
}
