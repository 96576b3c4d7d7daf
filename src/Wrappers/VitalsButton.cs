using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;

namespace TownOfImpostors.Wrappers;

/// <summary>
/// Opens vitals remotely.
/// </summary>
public class VitalsButton : CustomButton
{
    public VitalsButton(ButtonCategory category, HudManager hudManager, OptionReference cooldownReference, SpriteName spriteName, UnityEngine.Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
    {
    }

    public override void OnClickAction()
    {
        if (CanUse() && !IsCoolingDown())
        {
            // Both the usable distance and the player position are saved before either is changed.
            // The player is moved onto VitalsConsole for the Invoke, then both are restored
            // in reverse.
            float savedUsableDistance = ConsoleCache.VitalsConsole.usableDistance;
            UnityEngine.Vector3 playerPosition = PlayerControl.LocalPlayer.transform.position;
                ConsoleCache.VitalsConsole.usableDistance = 99999f;
                PlayerControl.LocalPlayer.transform.position = ConsoleCache.VitalsConsole.transform.position;
                ConsoleCache.VitalsPassiveButton.OnClick.Invoke();
                ConsoleCache.VitalsConsole.usableDistance = savedUsableDistance;
            PlayerControl.LocalPlayer.transform.position = playerPosition;
            StartCooldown();
            // With AgentShareCooldown on, all agent abilities go on cooldown together.
            if (CustomGameOptions.GetBoolFromReference(OptionReference.AgentShareCooldown))
            {
                CustomButtonManager.SetAllAgentAbilitiesOnCooldown();
            }
        }
    }

    public override bool ButtonEnabled()
    {
        // Requires VitalsConsole on the current map and the vitals toggle on.
        if (PlayerControl.LocalPlayer != null && ConsoleCache.VitalsConsole != null && CustomGameOptions.GetBoolFromReference(OptionReference.AgentVitalsUseToggle))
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
