/*
 * Creates, lays out and drives the role ability buttons on the HUD. CreateCustomButtons first
 * clears any earlier buttons, then builds each one through CreateCustomButton, which picks the
 * class from ButtonType and appends the button to Buttons and, unless its group is None, to that
 * group's list in ButtonGroups; the result is also kept in a named static field. Each HudUpdate
 * call drops buttons that have lost their killButtonManager, then UpdateButtons reassigns slots
 * and hotkeys per group, calls Update on every button and fires the buttons whose hotkey went
 * down. All of this state is static and shared by every caller.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using TownOfImpostors.Common;
using TownOfImpostors.Queues;
using TownOfImpostors.Composer;
using TownOfImpostors.Wrappers;

namespace TownOfImpostors.Workers
{
    public static class CustomButtonManager
    {
        /// <summary>
        /// These are the six keys polled on each update, the same six that SetButtonGroupPositions
        /// can hand out; a button whose hotkey is any other key is never fired by the keyboard
        /// here.
        /// </summary>
        private static List<KeyCode> hotkeys = new List<KeyCode> { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, 
                                                                KeyCode.Z, KeyCode.X };

        /// <summary>
        /// Every created button, in creation order. Each group list in ButtonGroups holds
        /// a subset of these same objects.
        /// </summary>
        public static List<CustomButton> Buttons = new List<CustomButton>();
        /// <summary>
        /// The named fields point at the same objects held in Buttons and are assigned only in
        /// CreateCustomButtons. ClearButtons and HudUpdate remove buttons from the lists but leave
        /// these fields set, so a field can still point at a cleared button until the next
        /// CreateCustomButtons call.
        /// </summary>
        public static DragBodyButton ImpostorDragButton = null;
        public static DropBodyButton ImpostorDropButton = null;
        public static ReviveButton ReviveButton = null;
        public static DisguiseButton DisguiseButton = null;
        public static UndisguiseButton UndisguiseButton = null;
        public static DnaSampleButton SampleDnaButton = null;
        public static DisposeBodyButton DisposeBodyButton = null;

        public static AdminMapButton AdminMapButton = null;
        public static RemoteCamerasButton CamerasButton = null;
        public static DoorLogsButton DoorLogButton = null;
        public static VitalsButton VitalsButton = null;

        /// <summary>
        /// The Doctor's drag and drop buttons are separate instances of the same classes the
        /// Impostor uses, told apart by category, group and sprite.
        /// </summary>
        public static DragBodyButton DoctorDragButton = null;
        public static DropBodyButton DoctorDropButton = null;
        public static DouseButton DouseButton = null;
        public static IgniteButton IgniteButton = null;

        /// <summary>
        /// Decoy, destroy-decoy and swap each exist twice, once in the Impostor group and once in
        /// the Trickster group, each reading its own cooldown or duration option.
        /// </summary>
        public static DecoyButton DecoyButton = null;
        public static DestroyDecoyButton DestroyDecoyButton = null;
        public static DecoyButton TricksterDecoyButton = null;
        public static DestroyDecoyButton TricksterDestroyDecoyButton = null;
        public static SwapDecoyButton DecoySwapButton = null;
        public static SwapDecoyButton TricksterSwapButton = null;

        public static TrackerButton TrackerButton = null;
        public static ScannerButton ScannerButton = null;
        public static DragBodyButton JesterDragButton = null;
        public static DropBodyButton JesterDropButton = null;
        public static BloodyPrintsOnButton BloodyPrintsOnButton = null;
        public static BloodyPrintsOffButton BloodyPrintsOffButton = null;

        /// <summary>
        /// Starts the cooldown of the four Agent tech buttons together. Each field is null-checked,
        /// so a call made before CreateCustomButtons, while the fields are still null, does nothing
        /// instead of throwing.
        /// </summary>
        public static void SetAllAgentAbilitiesOnCooldown()
        {
            if (AdminMapButton != null)
            {
                AdminMapButton.StartCooldown();
            }

            if (CamerasButton != null)
            {
                CamerasButton.StartCooldown();
            }

            if (DoorLogButton != null)
            {
                DoorLogButton.StartCooldown();
            }

            if (VitalsButton != null)
            {
                VitalsButton.StartCooldown();
            }
        }

        /// <summary>
        /// Holds one list for each group that gets layout and hotkeys. The seven keys are fixed
        /// here, nothing in this class adds or removes a key, and ClearButtons empties the lists in
        /// place. ButtonGroup.None has no key, which is why CreateCustomButton skips it.
        /// </summary>
        public static Dictionary<ButtonGroup, List<CustomButton>> ButtonGroups = new Dictionary<ButtonGroup, List<CustomButton>>
                                                                            {
                                                                                [ButtonGroup.Impostor] = new List<CustomButton>(),
                                                                                [ButtonGroup.Agent] = new List<CustomButton>(),
                                                                                [ButtonGroup.Doctor] = new List<CustomButton>(),
                                                                                [ButtonGroup.Arsonist] = new List<CustomButton>(),
                                                                                [ButtonGroup.Trickster] = new List<CustomButton>(),
                                                                                [ButtonGroup.Operative] = new List<CustomButton>(),
                                                                                [ButtonGroup.Jester] = new List<CustomButton>()
                                                                            };

        /// <summary>
        /// Builds one button of the class that buttonType selects, stamps its group and order, and
        /// registers it. For example, BUTTON_TYPE_DISGUISE with ButtonGroup.Impostor and groupOrder
        /// 2 yields a DisguiseButton appended to Buttons and to the Impostor list. Callers cast the
        /// result to the class of the case they chose, so a cast naming a different class than the
        /// type throws InvalidCastException.
        /// </summary>
        public static CustomButton CreateCustomButton(ButtonCategory category, HudManager hudManager, OptionReference cooldownReference, SpriteName spriteName, Vector2 positionOffset, 
                                                            ButtonType buttonType, ButtonGroup buttonGroup = ButtonGroup.None, int groupOrder = 0)
        {
            CustomButton button = null; 

            switch (buttonType)
            {
                case ButtonType.BUTTON_TYPE_DRAG_BODY:
                    button = new DragBodyButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case ButtonType.BUTTON_TYPE_DROP_BODY:
                    button = new DropBodyButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case ButtonType.BUTTON_TYPE_REVIVE:
                    button = new ReviveButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case ButtonType.BUTTON_TYPE_DISGUISE:
                    button = new DisguiseButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case ButtonType.BUTTON_TYPE_UNDISGUISE:
                    button = new UndisguiseButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case ButtonType.BUTTON_TYPE_DNA_SAMPLE:
                    button = new DnaSampleButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case ButtonType.BUTTON_TYPE_DISPOSE_BODY:
                    button = new DisposeBodyButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case ButtonType.BUTTON_TYPE_ADMIN_MAP:
                    button = new AdminMapButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case ButtonType.BUTTON_TYPE_CAMERAS:
                    button = new RemoteCamerasButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case ButtonType.BUTTON_TYPE_DOOR_LOG:
                    button = new DoorLogsButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case ButtonType.BUTTON_TYPE_VITALS:
                    button = new VitalsButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case ButtonType.BUTTON_TYPE_DOUSE:
                    button = new DouseButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case ButtonType.BUTTON_TYPE_IGNITE:
                    button = new IgniteButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case ButtonType.BUTTON_TYPE_DECOY:
                    button = new DecoyButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case ButtonType.BUTTON_TYPE_DESTROY_DECOY:
                    button = new DestroyDecoyButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case ButtonType.BUTTON_TYPE_SWAP_DECOY:
                    button = new SwapDecoyButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case ButtonType.BUTTON_TYPE_TRACKER:
                    button = new TrackerButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case ButtonType.BUTTON_TYPE_SCANNER:
                    button = new ScannerButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case ButtonType.BUTTON_TYPE_BLOODY_PRINTS_ON:
                    button = new BloodyPrintsOnButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case ButtonType.BUTTON_TYPE_BLOODY_PRINTS_OFF:
                    button = new BloodyPrintsOffButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
            }

            // When buttonType matches no case, button is still null here and this line
            // throws.
            button.buttonGroup = buttonGroup;
            // Within a group, buttons that share a groupOrder add at most one to the count in
            // SetButtonGroupPositions, so a pair such as Disguise and Undisguise shares one
            // hotkey.
            button.groupOrder = groupOrder;

            Buttons.Add(button);

            // Group None, the default and the zero value here, is kept out of the group lists
            // and so never gets a layout slot or a hotkey. Any other group must be a key of
            // ButtonGroups, or the indexer throws.
            if (button.buttonGroup != ButtonGroup.None)
            {
                ButtonGroups[button.buttonGroup].Add(button);
            }

            return button;
        }

        /// <summary>
        /// Destroys the GameObject behind each registered button, then empties Buttons and every
        /// group list. It runs at the start of CreateCustomButtons, so a repeated setup doesn't
        /// stack duplicate buttons; a button whose killButtonManager is null is only removed from
        /// the lists.
        /// </summary>
        public static void ClearButtons()
        {
            if (Buttons != null)
            {
                for (int i = 0; i < Buttons.Count; i++)
                {
                    if (Buttons[i].killButtonManager != null)
                    {
                        GameObject gameObject = Buttons[i].killButtonManager.gameObject;

                        if (gameObject != null)
                        {
                            UnityEngine.Object.Destroy(gameObject);
                        }
                    }
                }

                // Clearing comes after the loop because the loop reads each button's
                // killButtonManager through this list.
                Buttons.Clear();

                // The keys are copied to a list so the loop can index them; the dictionary itself
                // is not modified.
                List<ButtonGroup> groups = ButtonGroups.Keys.ToList();

                for (int i = 0; i < groups.Count; i++)
                {
                    // Only the list stored in the dictionary is cleared, so the group keeps the
                    // same list instance.
                    if (ButtonGroups.TryGetValue(groups[i], out var buttonList))
                    {
                        buttonList.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// This is the per-frame entry point. Buttons whose killButtonManager is null are dropped
        /// from Buttons first, so UpdateButtons neither updates them nor matches their hotkeys
        /// through that list; the lists in ButtonGroups are left as they are.
        /// </summary>
        public static void HudUpdate()
        {
            Buttons.RemoveAll(item => item.killButtonManager == null);
            UpdateButtons();
        }

        /// <summary>
        /// Recomputes every button's grid slot and hotkey, group by group, from which buttons are
        /// enabled right now. visCount counts the distinct groupOrder values among enabled buttons
        /// met so far in creation order. Slots fill four columns per row, and counts one to six map
        /// to keys 1, 2, 3, 4, Z and X.
        /// </summary>
        public static void SetButtonGroupPositions()
        {
            List<ButtonGroup> groups = ButtonGroups.Keys.ToList();

            for (int i = 0; i < groups.Count; i++)
            {
                if (ButtonGroups.TryGetValue(groups[i], out var groupButtons))
                {
                    HashSet<int> countedOrders = new HashSet<int>();
                    int visCount = 0;

                    for (int j = 0; j < groupButtons.Count; j++)
                    {
                        // The slot uses the count taken before this button is counted. With all
                        // four Agent buttons (orders 0 to 3) enabled, visCount is 0, 1, 2 and 3 on
                        // entry, giving offsets (0,0), (1,0), (2,0) and (3,0); a fifth counted
                        // button would get (0,1).
                        groupButtons[j].positionOffset = new Vector2(visCount % 4, visCount / 4);
                        
                        // A disabled button, or a later button whose order has already been
                        // counted, does not advance the count.
                        if (!countedOrders.Contains(groupButtons[j].groupOrder) && groupButtons[j].ButtonEnabled())
                        {
                            visCount++;
                            countedOrders.Add(groupButtons[j].groupOrder);
                        }

                        // The key follows the count taken after this button. In the Impostor group
                        // with the drag button enabled and the drop button not, drag gets slot
                        // (0,0) and key 1, drop gets slot (1,0) and also key 1, and an enabled
                        // dispose button then gets slot (1,0) and key 2. When visCount is 0 or
                        // above 6 no case matches, so the button keeps its earlier hotkey and
                        // label.
                        switch (visCount)
                        {
                            case 1:
                                groupButtons[j].hotkey = KeyCode.Alpha1;
                                groupButtons[j].infoText.Text = "1";
                                break;
                            case 2:
                                groupButtons[j].hotkey = KeyCode.Alpha2;
                                groupButtons[j].infoText.Text = "2";
                                break;
                            case 3:
                                groupButtons[j].hotkey = KeyCode.Alpha3;
                                groupButtons[j].infoText.Text = "3";
                                break;
                            case 4:
                                groupButtons[j].hotkey = KeyCode.Alpha4;
                                groupButtons[j].infoText.Text = "4";
                                break;
                            case 5:
                                groupButtons[j].hotkey = KeyCode.Z;
                                groupButtons[j].infoText.Text = "Z";
                                break;
                            case 6:
                                groupButtons[j].hotkey = KeyCode.X;
                                groupButtons[j].infoText.Text = "X";
                                break;
                        }
                    }
                }
            }
        }

        private static void UpdateButtons()
        {
            // The player sprite and material are fetched lazily once the button exists and its
            // playerSprite is still null, and retried every frame until they are set.
            if (SampleDnaButton != null) 
            {
                if (SampleDnaButton.playerSprite == null)
                {
                    SampleDnaButton.GetPlayerSpriteAndMaterial();
                }
            }

            // Layout and hotkeys are refreshed before the key check below, so the check uses the
            // keys worked out from each button's current enabled state.
            SetButtonGroupPositions();

            for (int i = 0; i < Buttons.Count; i++)
            {
                Buttons[i].Update();
            }

            // All matches are gathered before any OnClickAction runs, so enabled states and keys
            // are read once for every key. A button that a click enables on the same key is
            // therefore not fired in the same call. GetKeyDown is true only in the frame the key
            // goes down, so holding a key fires once.
            List<CustomButton> pressedButtons = new List<CustomButton>();

            for (int i = 0; i < hotkeys.Count; i++)
            {
                if (Input.GetKeyDown(hotkeys[i]))
                {
                    for (int j = 0; j < Buttons.Count; j++)
                    {
                        // Every enabled button holding the pressed key is collected, so two
                        // enabled buttons that share a hotkey both fire.
                        if (Buttons[j].ButtonEnabled() && Buttons[j].hotkey == hotkeys[i])
                        {
                            pressedButtons.Add(Buttons[j]);
                        }
                    }
                }
            }

            for (int i = 0; i < pressedButtons.Count; i++)
            {
                pressedButtons[i].OnClickAction();
            }
        }

        /// <summary>
        /// Rebuilds all role buttons for the given HUD. Creation order matters, since within each
        /// group it fixes the order in which SetButtonGroupPositions hands out slots and keys.
        /// Every button here is given a group, so the offset passed to each call is replaced by the
        /// computed slot once UpdateButtons runs.
        /// </summary>
        public static void CreateCustomButtons(HudManager hudManager)
        {
            ClearButtons();
            Sheriff.CreateKillButtonSprite();

            // For Impostors //

            ImpostorDragButton = (DragBodyButton)CreateCustomButton(ButtonCategory.Impostor, hudManager, OptionReference.ZeroCooldown, SpriteName.IS_INVISTION_SPRITE, 
                                                    new Vector2(0f, 0f), ButtonType.BUTTON_TYPE_DRAG_BODY, ButtonGroup.Impostor, groupOrder: 0);
            // The Impostor drag and drop buttons share groupOrder 0, so together they take one
            // count and one hotkey.
            ImpostorDropButton = (DropBodyButton)CreateCustomButton(ButtonCategory.Impostor, hudManager, OptionReference.ZeroCooldown, SpriteName.XRAY_SPRITE, 
                                                    new Vector2(0f, 0f), ButtonType.BUTTON_TYPE_DROP_BODY, ButtonGroup.Impostor, groupOrder: 0);

            DoctorDragButton = (DragBodyButton)CreateCustomButton(ButtonCategory.Doctor, hudManager, OptionReference.ZeroCooldown, SpriteName.IS_VAMPIRING_SPRITE, 
                                                    new Vector2(0f, 0f), ButtonType.BUTTON_TYPE_DRAG_BODY, ButtonGroup.Doctor, groupOrder: 1);
            DoctorDropButton = (DropBodyButton)CreateCustomButton(ButtonCategory.Doctor, hudManager, OptionReference.ZeroCooldown, SpriteName.BITE_SPRITE, 
                                                    new Vector2(0f, 0f), ButtonType.BUTTON_TYPE_DROP_BODY, ButtonGroup.Doctor, groupOrder: 1);

            // The remaining Impostor buttons fill slots in this creation order: dispose, the
            // disguise pair, DNA sample, the decoy pair, then swap.
            DisposeBodyButton = (DisposeBodyButton)CreateCustomButton(ButtonCategory.Impostor, hudManager, OptionReference.DisposeBodyCooldown, SpriteName.DISPOSE_BODY_SPRITE, 
                                                new Vector2(1f, 0f), ButtonType.BUTTON_TYPE_DISPOSE_BODY, ButtonGroup.Impostor, groupOrder: 1);
            // Group order 0 in the Doctor's group, ahead of the two order-1 buttons created above; slot
            // order still follows creation order within the group.
            ReviveButton = (ReviveButton)CreateCustomButton(ButtonCategory.Doctor, hudManager, OptionReference.DoctorReviveCooldown, SpriteName.REANIMATE_SPRITE, 
                                                Vector2.zero, ButtonType.BUTTON_TYPE_REVIVE, ButtonGroup.Doctor, groupOrder: 0);

            // Disguise reads DisguiseCooldown while Undisguise reads DisguiseDuration as its
            // cooldown reference; both sit at groupOrder 2.
            DisguiseButton = (DisguiseButton)CreateCustomButton(ButtonCategory.Impostor, hudManager, OptionReference.DisguiseCooldown, SpriteName.DISGUISE_SPRITE, 
                                                new Vector2(2f, 0f), ButtonType.BUTTON_TYPE_DISGUISE, ButtonGroup.Impostor, groupOrder: 2);
            UndisguiseButton = (UndisguiseButton)CreateCustomButton(ButtonCategory.Impostor, hudManager, OptionReference.DisguiseDuration, SpriteName.UNDISGUISE_SPRITE, 
                                                new Vector2(2f, 0f), ButtonType.BUTTON_TYPE_UNDISGUISE, ButtonGroup.Impostor, groupOrder: 2);
            
            SampleDnaButton = (DnaSampleButton)CreateCustomButton(ButtonCategory.Impostor, hudManager, OptionReference.ZeroCooldown, SpriteName.SWITCH_SPRITE, 
                                                new Vector2(3f, 0f), ButtonType.BUTTON_TYPE_DNA_SAMPLE, ButtonGroup.Impostor, groupOrder: 3);

            // All four Agent buttons read the same AgentTechCooldown option, and
            // SetAllAgentAbilitiesOnCooldown starts their cooldowns together.
            AdminMapButton = (AdminMapButton)CreateCustomButton(ButtonCategory.Agent, hudManager, OptionReference.AgentTechCooldown, SpriteName.TECH_SPRITE, 
                                                new Vector2(0f, 0f), ButtonType.BUTTON_TYPE_ADMIN_MAP, ButtonGroup.Agent, groupOrder: 0);

            CamerasButton = (RemoteCamerasButton)CreateCustomButton(ButtonCategory.Agent, hudManager, OptionReference.AgentTechCooldown, SpriteName.TECHSET_SPRITE, 
                                                new Vector2(0f, 0f), ButtonType.BUTTON_TYPE_CAMERAS, ButtonGroup.Agent, groupOrder: 1);
            
            DoorLogButton = (DoorLogsButton)CreateCustomButton(ButtonCategory.Agent, hudManager, OptionReference.AgentTechCooldown, SpriteName.TECH_DEACTIVATING_SPRITE, 
                                                new Vector2(0f, 0f), ButtonType.BUTTON_TYPE_DOOR_LOG, ButtonGroup.Agent, groupOrder: 2);
            
            VitalsButton = (VitalsButton)CreateCustomButton(ButtonCategory.Agent, hudManager, OptionReference.AgentTechCooldown, SpriteName.TECH_ACTIVE_SPRITE, 
                                                new Vector2(0f, 0f), ButtonType.BUTTON_TYPE_VITALS, ButtonGroup.Agent, groupOrder: 3);

            // Douse takes the default groupOrder 0 and Ignite takes 1, the same split the
            // Operative group uses for Tracker and Scanner.
            DouseButton = (DouseButton)CreateCustomButton(ButtonCategory.Arsonist, hudManager, OptionReference.ZeroCooldown, SpriteName.TELEPORT_SPRITE, 
                                                new Vector2(0f, 0f), ButtonType.BUTTON_TYPE_DOUSE, ButtonGroup.Arsonist);
            IgniteButton = (IgniteButton)CreateCustomButton(ButtonCategory.Arsonist, hudManager, OptionReference.ZeroCooldown, SpriteName.SMUGGLE_SPRITE, 
                                                new Vector2(0f, 0f), ButtonType.BUTTON_TYPE_IGNITE, ButtonGroup.Arsonist, groupOrder: 1);

            DecoyButton = (DecoyButton)CreateCustomButton(ButtonCategory.Impostor, hudManager, OptionReference.DecoyCooldown, SpriteName.DECOY_SPRITE, 
                                                new Vector2(0f, 0f), ButtonType.BUTTON_TYPE_DECOY, ButtonGroup.Impostor, groupOrder: 4);
            DestroyDecoyButton = (DestroyDecoyButton)CreateCustomButton(ButtonCategory.Impostor, hudManager, OptionReference.DecoyDuration, SpriteName.HIDE_SPRITE, 
                                                new Vector2(0f, 0f), ButtonType.BUTTON_TYPE_DESTROY_DECOY, ButtonGroup.Impostor, groupOrder: 4);
            
            // The Trickster decoy and destroy-decoy buttons both take the default groupOrder 0, so
            // they share one count and one key, with the Trickster swap button at order 1.
            TricksterDecoyButton = (DecoyButton)CreateCustomButton(ButtonCategory.Trickster, hudManager, OptionReference.TricksterDecoyCooldown, SpriteName.KIDNAP_SPRITE, 
                                                new Vector2(0f, 0f), ButtonType.BUTTON_TYPE_DECOY, ButtonGroup.Trickster);
            TricksterDestroyDecoyButton = (DestroyDecoyButton)CreateCustomButton(ButtonCategory.Trickster, hudManager, OptionReference.TricksterDecoyDuration, SpriteName.SAVE_SPRITE, 
                                                new Vector2(0f, 0f), ButtonType.BUTTON_TYPE_DESTROY_DECOY, ButtonGroup.Trickster);
            
            DecoySwapButton = (SwapDecoyButton)CreateCustomButton(ButtonCategory.Impostor, hudManager, OptionReference.DecoySwapCooldown, SpriteName.JAILOR_JAIL_SPRITE, 
                                                new Vector2(0f, 0f), ButtonType.BUTTON_TYPE_SWAP_DECOY, ButtonGroup.Impostor, groupOrder: 5);
            TricksterSwapButton = (SwapDecoyButton)CreateCustomButton(ButtonCategory.Trickster, hudManager, OptionReference.TricksterSwapCooldown, SpriteName.EXECUTE_SPRITE, 
                                                new Vector2(0f, 0f), ButtonType.BUTTON_TYPE_SWAP_DECOY, ButtonGroup.Trickster, groupOrder: 1);

            TrackerButton = (TrackerButton)CreateCustomButton(ButtonCategory.Operative, hudManager, OptionReference.OperativeTrackerCooldown, SpriteName.ATA_SPRITE, 
                                                new Vector2(0f, 0f), ButtonType.BUTTON_TYPE_TRACKER, ButtonGroup.Operative);
            ScannerButton = (ScannerButton)CreateCustomButton(ButtonCategory.Operative, hudManager, OptionReference.OperativeScannerCooldown, SpriteName.MONIT_SPRITE, 
                                                new Vector2(0f, 0f), ButtonType.BUTTON_TYPE_SCANNER, ButtonGroup.Operative, groupOrder: 1);

            // The Jester's group is a key of ButtonGroups, so these buttons are laid
            // out like any other group.
            JesterDragButton = (DragBodyButton)CreateCustomButton(ButtonCategory.Jester, hudManager, OptionReference.ZeroCooldown, SpriteName.MARK_SPRITE, 
                                                new Vector2(0f, 0f), ButtonType.BUTTON_TYPE_DRAG_BODY, ButtonGroup.Jester);
            JesterDropButton = (DropBodyButton)CreateCustomButton(ButtonCategory.Jester, hudManager, OptionReference.ZeroCooldown, SpriteName.MARK_ACTIVE_SPRITE, 
                                                new Vector2(0f, 0f), ButtonType.BUTTON_TYPE_DROP_BODY, ButtonGroup.Jester);

            // The two bloody-prints buttons share groupOrder 1, after the Jester drag and drop
            // pair at order 0.
            BloodyPrintsOnButton = (BloodyPrintsOnButton)CreateCustomButton(ButtonCategory.Jester, hudManager, OptionReference.ZeroCooldown, SpriteName.RATCHET_SPRITE, 
                                                new Vector2(0f, 0f), ButtonType.BUTTON_TYPE_BLOODY_PRINTS_ON, ButtonGroup.Jester, groupOrder: 1);
            BloodyPrintsOffButton = (BloodyPrintsOffButton)CreateCustomButton(ButtonCategory.Jester, hudManager, OptionReference.ZeroCooldown, SpriteName.GOON_SPRITE, 
                                                new Vector2(0f, 0f), ButtonType.BUTTON_TYPE_BLOODY_PRINTS_OFF, ButtonGroup.Jester, groupOrder: 1);
        }
    }
}
