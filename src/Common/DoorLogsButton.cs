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
public class DoorLogsButton : CustomButton
{
    public DoorLogsButton(ButtonCategory category, HudManager hudManager, OptionReference cooldownReference, SpriteName spriteName, UnityEngine.Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
    {
    }

    public override void OnClickAction()
    {
        if (CanUse() && !IsCoolingDown())
        {
            // DoorLogsConsole's usable distance is raised to 99999 so the click works from
            // anywhere. It is restored straight after. The saved value must be read before the
            // override.
            float savedDistance = ConsoleCache.DoorLogsConsole.usableDistance;
            ConsoleCache.DoorLogsConsole.usableDistance = 99999f;
            ConsoleCache.DoorLogsPassiveButton.OnClick.Invoke();
            ConsoleCache.DoorLogsConsole.usableDistance = savedDistance;
            StartCooldown();
            // With AgentShareCooldown on, using one agent ability puts all of them on cooldown.
            if (CustomGameOptions.GetBoolFromReference(OptionReference.AgentShareCooldown))
            {
                CustomButtonManager.SetAllAgentAbilitiesOnCooldown();
            }
        }
    }

    public override bool ButtonEnabled()
    {
        // Hidden on maps where DoorLogsConsole is null, or when the door log toggle is off.
        if (PlayerControl.LocalPlayer != null && ConsoleCache.DoorLogsConsole != null && CustomGameOptions.GetBoolFromReference(OptionReference.AgentDoorLogsUseToggle))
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
