/*
 * Lets the local player take off an active disguise early, and also ends the disguise on its own
 * when the cooldown runs out. The button's cooldown is started whenever it is shown, and its end
 * sends the same deactivate RPC as a click, so the cooldown length works as the disguise's
 * duration. Setup also moves and shrinks the kill button's timer text and turns on the timer
 * display.
 */
using TownOfImpostors.Composer;
using TownOfImpostors.Workers;
using TownOfImpostors.Common;
using TownOfImpostors.Wrappers;
using UnityEngine;

namespace TownOfImpostors.Queues
{
    public class UndisguiseButton : CustomButton
    {
        public UndisguiseButton(
            ButtonCategory category, HudManager hudManager, OptionReference cooldownReference, SpriteName spriteName, 
            Vector2 positionOffset
        ) : base(category, hudManager, cooldownReference, spriteName, positionOffset) { }

        public override void Setup()
        {
            base.Setup();
            // When the base invokes onCooldownEnd, the disguise is removed exactly as on a
            // click.
            onShow = () => StartCooldown();
            onCooldownEnd = () => RpcHandler.RpcDeactivateDisguise(PlayerControl.LocalPlayer.PlayerId);
            // The offset is added to the current position, moving the timer text 0.15 left and 0.1
            // up, rather than setting a fixed position.
            killButtonManager.TimerText.transform.localPosition = killButtonManager.TimerText.transform.localPosition + new Vector3(-0.15f, 0.1f, 0f);
            killButtonManager.TimerText.transform.localScale = new Vector3(0.6f, 0.6f);
            showTimerText = true;
        }

        public override void OnClickAction()
        {
            // Unlike the put-on button, there is no IsCoolingDown check, because the running
            // cooldown here is the disguise's countdown and a click ends it early.
            if (CanUse())
            {
                RpcHandler.RpcDeactivateDisguise(PlayerControl.LocalPlayer.PlayerId);
            }
        }

        /// <summary>
        /// Requires Disguises.LocalDisguiseActive, the opposite of the put-on button's check. With
        /// DisguiseAbility on, at most one of the two buttons is enabled.
        /// </summary>
        public override bool ButtonEnabled()
        {
            if (PlayerControl.LocalPlayer == null ||
            !CustomGameOptions.GetBoolFromReference(OptionReference.DisguiseAbility) ||
            !Disguises.LocalDisguiseActive)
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
