using TownOfImpostors.Wrappers;
using TownOfImpostors.Composer;
using UnityEngine;
using TownOfImpostors.Queues;
using TownOfImpostors.Common;

namespace TownOfImpostors.Workers
{
    /// <summary>
    /// Button that puts on a disguise from the DNA sample stored in Disguises.SampledPlayer.
    /// </summary>
    public class DisguiseButton : CustomButton
    {
        public DisguiseButton(ButtonCategory category, HudManager hudManager, OptionReference cooldownReference, SpriteName spriteName,
            Vector2 positionOffset
        ) : base(category, hudManager, cooldownReference, spriteName, positionOffset) { }

        public override void Setup()
        {
            base.Setup();
            // While meetingActive is set, one callback is consumed and the flag is cleared
            // instead of starting the cooldown.
            onShow = () => 
            {
                if (meetingActive)
                {
                    meetingActive = false;
                }
                else
                {
                    StartCooldown();
                }
            };
        }

        public override void OnClickAction()
        {
            if (CanUse() && !IsCoolingDown())
            {
                RpcHandler.RpcActivateDisguise();
                StartCooldown();
            }
        }

        public override bool ButtonEnabled()
        {
            if (PlayerControl.LocalPlayer == null ||
            !CustomGameOptions.GetBoolFromReference(OptionReference.DisguiseAbility) ||
            Disguises.LocalDisguiseActive)
            {
                return false;
            }
            return base.ButtonEnabled();
        }

        public override bool CanUse()
        {
            // Unusable until a DNA sample has been taken, and also while CommsAnonymity.IsActive is true.
            if (PlayerControl.LocalPlayer == null || CommsAnonymity.IsActive || Disguises.SampledPlayer == null)
            {
                return false;
            }
            return base.CanUse();
        }
    }
}
