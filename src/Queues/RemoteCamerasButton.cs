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
public class RemoteCamerasButton : CustomButton
{
    public RemoteCamerasButton(ButtonCategory category, HudManager hudManager, OptionReference cooldownReference, SpriteName spriteName, UnityEngine.Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
    {
    }

    public override void OnClickAction()
    {
        if (CanUse() && !IsCoolingDown())
        {
            // CameraConsole's range is stretched to 99999 just for this click, then put back to
            // the saved value. The save must come before the override.
            float savedDistance = ConsoleCache.CameraConsole.usableDistance;
            ConsoleCache.CameraConsole.usableDistance = 99999f;
            ConsoleCache.CameraPassiveButton.OnClick.Invoke();
            ConsoleCache.CameraConsole.usableDistance = savedDistance;
            StartCooldown();
            // With AgentShareCooldown set, all agent abilities start their cooldowns together.
            if (CustomGameOptions.GetBoolFromReference(OptionReference.AgentShareCooldown))
            {
                CustomButtonManager.SetAllAgentAbilitiesOnCooldown();
            }
        }
    }

    public override bool ButtonEnabled()
    {
        // Hidden when the map has no CameraConsole or the camera toggle is off.
        if (PlayerControl.LocalPlayer != null && ConsoleCache.CameraConsole != null && CustomGameOptions.GetBoolFromReference(OptionReference.AgentCameraUseToggle))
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
