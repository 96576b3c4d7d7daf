/*
 * Opens the admin map from any distance by briefly widening AdminMapConsole's usable distance
 * around a click on its passive button, then starts this button's cooldown. With
 * AgentShareCooldown on, every agent ability is put on cooldown too.
 */
using HarmonyLib;
using TownOfImpostors.Composer;
using TownOfImpostors.Workers;
using TownOfImpostors.Common;
using Hazel;
using TownOfImpostors.Queues;

namespace TownOfImpostors.Workers;

public class AdminMapButton : CustomButton
{
    public AdminMapButton(ButtonCategory category, HudManager hudManager, OptionReference cooldownReference, SpriteName spriteName, UnityEngine.Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
    {
    }

    public override void OnClickAction()
    {
        if (CanUse() && !IsCoolingDown())
        {
            // The distance is widened only around the Invoke. Restoring it afterwards keeps the
            // normal range for ordinary use of AdminMapConsole.
            float savedDistance = ConsoleCache.AdminMapConsole.usableDistance;
            ConsoleCache.AdminMapConsole.usableDistance = 99999f;
            ConsoleCache.AdminMapPassiveButton.OnClick.Invoke();
            ConsoleCache.AdminMapConsole.usableDistance = savedDistance;
            // Reached only after CanUse passed and no cooldown was running, so a blocked click
            // changes nothing.
            StartCooldown();
            // The shared cooldown is applied after this button's own StartCooldown.
            if (CustomGameOptions.GetBoolFromReference(OptionReference.AgentShareCooldown))
            {
                CustomButtonManager.SetAllAgentAbilitiesOnCooldown();
            }
        }
    }

    public override bool ButtonEnabled()
    {
        // Requires AdminMapConsole on the current map and the admin map toggle on.
        if (PlayerControl.LocalPlayer != null && ConsoleCache.AdminMapConsole != null && CustomGameOptions.GetBoolFromReference(OptionReference.AgentAdminMapUseToggle))
        {
            return base.ButtonEnabled();
        }
        else return false;
    }

    public override bool CanUse()
    {
        // Beyond base.CanUse, only a missing local player blocks use.
        if (PlayerControl.LocalPlayer == null)
        {
            return false;
        }
        else return base.CanUse();
    }
}
