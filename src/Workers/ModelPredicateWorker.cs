using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using TownOfImpostors.Common;
using TownOfImpostors.Queues;
using TownOfImpostors.Composer;
using TownOfImpostors.Wrappers;

namespace TownOfImpostors.Workers
{
    public static class ModelPredicateWorker
    {
        /// <summary>
        /// Keys polled each frame, in the same order as the slots assigned in
        /// SetButtonGroupPositions: the first four visible buttons of a group get 1 to 4, the fifth
        /// Z and the sixth X.
        /// </summary>
        private static List<KeyCode> _DispatcherPredicate = new List<KeyCode> { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, 
                                                                KeyCode.Z, KeyCode.X };

        /// <summary>
        /// Every created button, in creation order. Each group list in _InitializerPredicate holds
        /// a subset of these same objects.
        /// </summary>
        public static List<CustomButton> bridgePredicate = new List<CustomButton>();
        public static PrinterIssuerWrapper m_ContainerPredicate = null;
        public static ListenerIssuerWrapper m_ValuePredicate = null;
        public static MapPredicateWorker m_ComposerPredicate = null;
        public static ObjectPredicateWorker readerPredicate = null;
        public static UndisguiseButton recordPredicate = null;
        public static RefIssuerWrapper serverPredicate = null;
        public static StrategyIssuerWrapper parserPredicate = null;

        public static Collection m_StatusPredicate = null;
        public static RemoteCamerasButton _WorkerPredicate = null;
        public static DoorLogsButton resolverPredicate = null;
        public static DescriptorIssuerWrapper getterPredicate = null;

        public static PrinterIssuerWrapper _IndexerPredicate = null;
        public static ListenerIssuerWrapper watcherPredicate = null;
        public static DouseButton mapperPredicate = null;
        public static IgniteButton _InvocationPredicate = null;

        public static DecoyButton _AttrPredicate = null;
        public static DestroyDecoyButton codePredicate = null;
        public static DecoyButton rulesPredicate = null;
        public static DestroyDecoyButton mappingPredicate = null;
        public static SwapDecoyButton expressionPredicate = null;
        public static SwapDecoyButton _ComparatorPredicate = null;

        public static TrackerButton m_AdvisorPredicate = null;
        public static ScannerButton _ExceptionPredicate = null;
        public static PrinterIssuerWrapper fieldPredicate = null;
        public static ListenerIssuerWrapper m_IdentifierPredicate = null;
        public static RequestPredicateWorker _RulePredicate = null;
        public static BloodyPrintsOffButton m_ParamPredicate = null;

        /// <summary>
        /// Starts the cooldown of each agent tech button that exists; a field still null, before
        /// buttons are created, is skipped.
        /// </summary>
        public static void SetAllAgentAbilitiesOnCooldown()
        {
            if (m_StatusPredicate != null)
            {
                m_StatusPredicate.StartCooldown();
            }

            if (_WorkerPredicate != null)
            {
                _WorkerPredicate.StartCooldown();
            }

            if (resolverPredicate != null)
            {
                resolverPredicate.StartCooldown();
            }

            if (getterPredicate != null)
            {
                getterPredicate.StartCooldown();
            }
        }

        /// <summary>
        /// One list per layout group. Groups are laid out and given keys independently, so two
        /// groups can both hold a button bound to the same key. The keys are fixed, and
        /// ClearButtons only empties the lists.
        /// </summary>
        public static Dictionary<ButtonGroup, List<CustomButton>> _InitializerPredicate = new Dictionary<ButtonGroup, List<CustomButton>>
                                                                            {
                                                                                [ButtonGroup.Two] = new List<CustomButton>(),
                                                                                [ButtonGroup.Three] = new List<CustomButton>(),
                                                                                [ButtonGroup.Four] = new List<CustomButton>(),
                                                                                [ButtonGroup.Five] = new List<CustomButton>(),
                                                                                [ButtonGroup.Six] = new List<CustomButton>(),
                                                                                [ButtonGroup.Seven] = new List<CustomButton>(),
                                                                                [ButtonGroup.Impostor] = new List<CustomButton>()
                                                                            };

        /// <summary>
        /// Builds one button of the concrete type picked by buttonType, records its group and order
        /// within the group, and registers it both globally and in its group list. The caller casts
        /// the result to the type it asked for.
        /// </summary>
        public static CustomButton CreateCustomButton(ButtonCategory category, HudManager hudManager, LcidList cooldownReference, SpriteName spriteName, Vector2 positionOffset, 
                                                            CSharpSymbolType buttonType, ButtonGroup buttonGroup = ButtonGroup.None, int groupOrder = 0)
        {
            CustomButton _ButtonPredicate = null; 

            switch (buttonType)
            {
                case CSharpSymbolType.BUTTON_TYPE_PRINTER:
                    _ButtonPredicate = new PrinterIssuerWrapper(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case CSharpSymbolType.BUTTON_TYPE_LISTENER:
                    _ButtonPredicate = new ListenerIssuerWrapper(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case CSharpSymbolType.BUTTON_TYPE_MAP:
                    _ButtonPredicate = new MapPredicateWorker(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case CSharpSymbolType.BUTTON_TYPE_OBJECT:
                    _ButtonPredicate = new ObjectPredicateWorker(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case CSharpSymbolType.BUTTON_TYPE_PRODUCER:
                    _ButtonPredicate = new UndisguiseButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case CSharpSymbolType.BUTTON_TYPE_REF:
                    _ButtonPredicate = new RefIssuerWrapper(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case CSharpSymbolType.BUTTON_TYPE_STRATEGY:
                    _ButtonPredicate = new StrategyIssuerWrapper(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case CSharpSymbolType.BUTTON_TYPE_COLLECTION:
                    _ButtonPredicate = new Collection(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case CSharpSymbolType.BUTTON_TYPE_PUBLISHER:
                    _ButtonPredicate = new RemoteCamerasButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case CSharpSymbolType.BUTTON_TYPE_FACTORY:
                    _ButtonPredicate = new DoorLogsButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case CSharpSymbolType.BUTTON_TYPE_DESCRIPTOR:
                    _ButtonPredicate = new DescriptorIssuerWrapper(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case CSharpSymbolType.BUTTON_TYPE_CONSUMER:
                    _ButtonPredicate = new DouseButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case CSharpSymbolType.BUTTON_TYPE_FILTER:
                    _ButtonPredicate = new IgniteButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case CSharpSymbolType.BUTTON_TYPE_DEFINITION:
                    _ButtonPredicate = new DecoyButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case CSharpSymbolType.BUTTON_TYPE_SCHEMA:
                    _ButtonPredicate = new DestroyDecoyButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case CSharpSymbolType.BUTTON_TYPE_STRUCT:
                    _ButtonPredicate = new SwapDecoyButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case CSharpSymbolType.BUTTON_TYPE_DECORATOR:
                    _ButtonPredicate = new TrackerButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case CSharpSymbolType.BUTTON_TYPE_ATTRIBUTE:
                    _ButtonPredicate = new ScannerButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case CSharpSymbolType.BUTTON_TYPE_REQUEST:
                    _ButtonPredicate = new RequestPredicateWorker(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
                case CSharpSymbolType.BUTTON_TYPE_ISSUER:
                    _ButtonPredicate = new BloodyPrintsOffButton(category, hudManager, cooldownReference, spriteName, positionOffset);
                    break;
            }

            // When buttonType matches no case, button is still null here and this line
            // throws.
            _ButtonPredicate.container = buttonGroup;
            _ButtonPredicate.index = groupOrder;

            bridgePredicate.Add(_ButtonPredicate);

            // Group TYPE_ONE, the default and the zero value here, is kept out of the group lists
            // and so never gets a layout slot or a hotkey. Any other group must be a key of
            // _InitializerPredicate, or the indexer throws.
            if (_ButtonPredicate.container != 0)
            {
                _InitializerPredicate[_ButtonPredicate.container].Add(_ButtonPredicate);
            }

            return _ButtonPredicate;
        }

        /// <summary>
        /// Destroys the Unity objects of all buttons and empties the global list and every group
        /// list, keeping the group keys so later creation can still index them. The static fields
        /// that name single buttons keep their old references.
        /// </summary>
        public static void ClearButtons()
        {
            if (bridgePredicate != null)
            {
                for (int i = 0; i < bridgePredicate.Count; i++)
                {
                    // The underlying object may already be gone, so both it and its game object
                    // are checked before destroying.
                    if (bridgePredicate[i].killButtonManager != null)
                    {
                        GameObject gameObject = bridgePredicate[i].killButtonManager.gameObject;

                        if (gameObject != null)
                        {
                            UnityEngine.Object.Destroy(gameObject);
                        }
                    }
                }

                bridgePredicate.Clear();

                List<ButtonGroup> containerTaskCompList = _InitializerPredicate.Keys.ToList();

                for (int i = 0; i < containerTaskCompList.Count; i++)
                {
                    // This list is replaced by TryGetValue; only the list stored in the dictionary
                    // is cleared, so the group keeps the same list instance.
                    var buttonList = new List<CustomButton>();
                    if (_InitializerPredicate.TryGetValue(containerTaskCompList[i], out buttonList))
                    {
                        buttonList.Clear();
                    }
                }
            }
        }

        public static void HudUpdate()
        {
            // Buttons whose Unity object has been destroyed compare equal to null and are dropped
            // here before any update touches them. Group lists are not pruned here, so layout
            // still sees such buttons.
            bridgePredicate.RemoveAll(item => item.killButtonManager == null);
            UpdateButtons();
        }

        /// <summary>
        /// Recomputes, for each group, each button's grid slot, hotkey and key label from the
        /// current enabled state. Order within a group follows creation order, not groupOrder.
        /// </summary>
        public static void SetButtonGroupPositions()
        {
            List<ButtonGroup> containerTaskCompList = _InitializerPredicate.Keys.ToList();

            for (int i = 0; i < containerTaskCompList.Count; i++)
            {
                if (_InitializerPredicate.TryGetValue(containerTaskCompList[i], out var containerTaskCompByKey))
                {
                    // Tracks group orders already counted, so a shared order takes one slot.
                    HashSet<int> checkList = new HashSet<int>();
                    int visCount = 0;

                    for (int j = 0; j < containerTaskCompByKey.Count; j++)
                    {
                        // Grid slot is column visCount % 4, row visCount / 4, e.g. visCount 5
                        // gives (1, 1). It is set before visCount is advanced, so a button takes
                        // the slot of the count of distinct enabled orders already seen, and
                        // buttons sharing a group order land on the same slot.
                        containerTaskCompByKey[j].positionOffset = new Vector2(1f * (visCount % 4), visCount / 4 * 1f);
                        
                        // Only the first enabled button with a given group order advances the
                        // count, so buttons sharing an order (such as a pair that swap in and out)
                        // share one slot and one key. Disabled buttons never advance it, which
                        // keeps the visible buttons packed without gaps.
                        if (!checkList.Contains(containerTaskCompByKey[j].index) && containerTaskCompByKey[j].ButtonEnabled())
                        {
                            visCount++;
                            checkList.Add(containerTaskCompByKey[j].index);
                        }

                        // The key follows the count after this button was considered, so a
                        // disabled button placed after an enabled one inherits that button's key
                        // and label. A count of zero or above six leaves the key and label from
                        // the previous pass unchanged.
                        switch (visCount)
                        {
                            case 1:
                                containerTaskCompByKey[j].hotkey = KeyCode.Alpha1;
                                containerTaskCompByKey[j].infoText.Text = "1";
                                break;
                            case 2:
                                containerTaskCompByKey[j].hotkey = KeyCode.Alpha2;
                                containerTaskCompByKey[j].infoText.Text = "2";
                                break;
                            case 3:
                                containerTaskCompByKey[j].hotkey = KeyCode.Alpha3;
                                containerTaskCompByKey[j].infoText.Text = "3";
                                break;
                            case 4:
                                containerTaskCompByKey[j].hotkey = KeyCode.Alpha4;
                                containerTaskCompByKey[j].infoText.Text = "4";
                                break;
                            case 5:
                                containerTaskCompByKey[j].hotkey = KeyCode.Z;
                                containerTaskCompByKey[j].infoText.Text = "Z";
                                break;
                            case 6:
                                containerTaskCompByKey[j].hotkey = KeyCode.X;
                                containerTaskCompByKey[j].infoText.Text = "X";
                                break;
                        }
                    }
                }
            }
        }

        private static void UpdateButtons()
        {
            // The player sprite and material are fetched lazily once the button exists and test is
            // still null, and retried every frame until they are set.
            if (serverPredicate != null) 
            {
                if (serverPredicate.test == null)
                {
                    serverPredicate.GetPlayerSpriteAndMaterial();
                }
            }

            // Layout and key binding run every frame before the buttons update, so the keys always
            // reflect which buttons are enabled in this frame.
            SetButtonGroupPositions();

            for (int i = 0; i < bridgePredicate.Count; i++)
            {
                bridgePredicate[i].Update();
            }

            // Matches are gathered first and clicked afterwards, because a click handler may
            // change which buttons are enabled or bound; clicking inside the scan could let one
            // key press reach a button that only became enabled by an earlier click.
            List<CustomButton> _ButtonPredicate = new List<CustomButton>();

            for (int i = 0; i < _DispatcherPredicate.Count; i++)
            {
                if (Input.GetKeyDown(_DispatcherPredicate[i]))
                {
                    for (int j = 0; j < bridgePredicate.Count; j++)
                    {
                        // Only enabled buttons answer a key, since buttons sharing a group order
                        // also share the key; this keeps a press from firing both sides of a pair.
                        if (bridgePredicate[j].ButtonEnabled() && bridgePredicate[j].hotkey == _DispatcherPredicate[i])
                        {
                            _ButtonPredicate.Add(bridgePredicate[j]);
                        }
                    }
                }
            }

            for (int i = 0; i < _ButtonPredicate.Count; i++)
            {
                _ButtonPredicate[i].OnClickAction();
            }
        }

        public static void CreateCustomButtons(HudManager __instance)
        {
            // Old buttons are removed first, so repeated calls never leave duplicates in the
            // global or group lists.
            ClearButtons();
            // The kill button sprite is prepared before any button is built.
            Sheriff.CreateKillButtonSprite();

            // For Impostors //

            m_ContainerPredicate = (PrinterIssuerWrapper)CreateCustomButton(ButtonCategory.Impostor, __instance, LcidList.ZeroCooldown, SpriteName.IS_INVISTION_SPRITE, 
                                                    new Vector2(0f, 0f), CSharpSymbolType.BUTTON_TYPE_PRINTER, ButtonGroup.Two, groupOrder: 0);
            // Shares group order 0 with the button above, so the two share one slot and one key,
            // and only the enabled one answers that key.
            m_ValuePredicate = (ListenerIssuerWrapper)CreateCustomButton(ButtonCategory.Impostor, __instance, LcidList.ZeroCooldown, SpriteName.XRAY_SPRITE, 
                                                    new Vector2(0f, 0f), CSharpSymbolType.BUTTON_TYPE_LISTENER, ButtonGroup.Two, groupOrder: 0);

            _IndexerPredicate = (PrinterIssuerWrapper)CreateCustomButton(ButtonCategory.Doctor, __instance, LcidList.ZeroCooldown, SpriteName.IS_VAMPIRING_SPRITE, 
                                                    new Vector2(0f, 0f), CSharpSymbolType.BUTTON_TYPE_PRINTER, ButtonGroup.Four, groupOrder: 1);
            watcherPredicate = (ListenerIssuerWrapper)CreateCustomButton(ButtonCategory.Doctor, __instance, LcidList.ZeroCooldown, SpriteName.BITE_SPRITE, 
                                                    new Vector2(0f, 0f), CSharpSymbolType.BUTTON_TYPE_LISTENER, ButtonGroup.Four, groupOrder: 1);

            parserPredicate = (StrategyIssuerWrapper)CreateCustomButton(ButtonCategory.Impostor, __instance, LcidList.DisposeBodyCooldown, SpriteName.DISPOSE_BODY_SPRITE, 
                                                new Vector2(1f, 0f), CSharpSymbolType.BUTTON_TYPE_STRATEGY, ButtonGroup.Two, groupOrder: 1);
            // Group order 0 in TYPE_FOUR, ahead of the two order-1 buttons created above; slot
            // order still follows creation order within the group.
            m_ComposerPredicate = (MapPredicateWorker)CreateCustomButton(ButtonCategory.Doctor, __instance, LcidList.DoctorReviveCooldown, SpriteName.REANIMATE_SPRITE, 
                                                Vector2.zero, CSharpSymbolType.BUTTON_TYPE_MAP, ButtonGroup.Four, groupOrder: 0);

            readerPredicate = (ObjectPredicateWorker)CreateCustomButton(ButtonCategory.Impostor, __instance, LcidList.DisguiseCooldown, SpriteName.DISGUISE_SPRITE, 
                                                new Vector2(2f, 0f), CSharpSymbolType.BUTTON_TYPE_OBJECT, ButtonGroup.Two, groupOrder: 2);
            recordPredicate = (UndisguiseButton)CreateCustomButton(ButtonCategory.Impostor, __instance, LcidList.DisguiseDuration, SpriteName.UNDISGUISE_SPRITE, 
                                                new Vector2(2f, 0f), CSharpSymbolType.BUTTON_TYPE_PRODUCER, ButtonGroup.Two, groupOrder: 2);
            
            serverPredicate = (RefIssuerWrapper)CreateCustomButton(ButtonCategory.Impostor, __instance, LcidList.ZeroCooldown, SpriteName.SWITCH_SPRITE, 
                                                new Vector2(3f, 0f), CSharpSymbolType.BUTTON_TYPE_REF, ButtonGroup.Two, groupOrder: 3);

            m_StatusPredicate = (Collection)CreateCustomButton(ButtonCategory.Agent, __instance, LcidList.AgentTechCooldown, SpriteName.TECH_SPRITE, 
                                                new Vector2(0f, 0f), CSharpSymbolType.BUTTON_TYPE_COLLECTION, ButtonGroup.Three, groupOrder: 0);

            _WorkerPredicate = (RemoteCamerasButton)CreateCustomButton(ButtonCategory.Agent, __instance, LcidList.AgentTechCooldown, SpriteName.TECHSET_SPRITE, 
                                                new Vector2(0f, 0f), CSharpSymbolType.BUTTON_TYPE_PUBLISHER, ButtonGroup.Three, groupOrder: 1);
            
            resolverPredicate = (DoorLogsButton)CreateCustomButton(ButtonCategory.Agent, __instance, LcidList.AgentTechCooldown, SpriteName.TECH_DEACTIVATING_SPRITE, 
                                                new Vector2(0f, 0f), CSharpSymbolType.BUTTON_TYPE_FACTORY, ButtonGroup.Three, groupOrder: 2);
            
            getterPredicate = (DescriptorIssuerWrapper)CreateCustomButton(ButtonCategory.Agent, __instance, LcidList.AgentTechCooldown, SpriteName.TECH_ACTIVE_SPRITE, 
                                                new Vector2(0f, 0f), CSharpSymbolType.BUTTON_TYPE_DESCRIPTOR, ButtonGroup.Three, groupOrder: 3);

            // No groupOrder is given, so this takes the default 0.
            mapperPredicate = (DouseButton)CreateCustomButton(ButtonCategory.Arsonist, __instance, LcidList.ZeroCooldown, SpriteName.TELEPORT_SPRITE, 
                                                new Vector2(0f, 0f), CSharpSymbolType.BUTTON_TYPE_CONSUMER, ButtonGroup.Five);
            _InvocationPredicate = (IgniteButton)CreateCustomButton(ButtonCategory.Arsonist, __instance, LcidList.ZeroCooldown, SpriteName.SMUGGLE_SPRITE, 
                                                new Vector2(0f, 0f), CSharpSymbolType.BUTTON_TYPE_FILTER, ButtonGroup.Five, groupOrder: 1);

            _AttrPredicate = (DecoyButton)CreateCustomButton(ButtonCategory.Impostor, __instance, LcidList.DecoyCooldown, SpriteName.DECOY_SPRITE, 
                                                new Vector2(0f, 0f), CSharpSymbolType.BUTTON_TYPE_DEFINITION, ButtonGroup.Two, groupOrder: 4);
            codePredicate = (DestroyDecoyButton)CreateCustomButton(ButtonCategory.Impostor, __instance, LcidList.DecoyDuration, SpriteName.HIDE_SPRITE, 
                                                new Vector2(0f, 0f), CSharpSymbolType.BUTTON_TYPE_SCHEMA, ButtonGroup.Two, groupOrder: 4);
            
            rulesPredicate = (DecoyButton)CreateCustomButton(ButtonCategory.Trickster, __instance, LcidList.TricksterDecoyCooldown, SpriteName.KIDNAP_SPRITE, 
                                                new Vector2(0f, 0f), CSharpSymbolType.BUTTON_TYPE_DEFINITION, ButtonGroup.Six);
            mappingPredicate = (DestroyDecoyButton)CreateCustomButton(ButtonCategory.Trickster, __instance, LcidList.TricksterDecoyDuration, SpriteName.SAVE_SPRITE, 
                                                new Vector2(0f, 0f), CSharpSymbolType.BUTTON_TYPE_SCHEMA, ButtonGroup.Six);
            
            expressionPredicate = (SwapDecoyButton)CreateCustomButton(ButtonCategory.Impostor, __instance, LcidList.DecoySwapCooldown, SpriteName.JAILOR_JAIL_SPRITE, 
                                                new Vector2(0f, 0f), CSharpSymbolType.BUTTON_TYPE_STRUCT, ButtonGroup.Two, groupOrder: 5);
            _ComparatorPredicate = (SwapDecoyButton)CreateCustomButton(ButtonCategory.Trickster, __instance, LcidList.TricksterSwapCooldown, SpriteName.EXECUTE_SPRITE, 
                                                new Vector2(0f, 0f), CSharpSymbolType.BUTTON_TYPE_STRUCT, ButtonGroup.Six, groupOrder: 1);

            // Default group order 0; the next button uses 1 and so gets its own slot.
            m_AdvisorPredicate = (TrackerButton)CreateCustomButton(ButtonCategory.Operative, __instance, LcidList.OperativeTrackerCooldown, SpriteName.ATA_SPRITE, 
                                                new Vector2(0f, 0f), CSharpSymbolType.BUTTON_TYPE_DECORATOR, ButtonGroup.Seven);
            _ExceptionPredicate = (ScannerButton)CreateCustomButton(ButtonCategory.Operative, __instance, LcidList.OperativeScannerCooldown, SpriteName.MONIT_SPRITE, 
                                                new Vector2(0f, 0f), CSharpSymbolType.BUTTON_TYPE_ATTRIBUTE, ButtonGroup.Seven, groupOrder: 1);

            // The group TYPE_IMPOSTOR is a key of _InitializerPredicate, so these buttons are laid
            // out like any other group.
            fieldPredicate = (PrinterIssuerWrapper)CreateCustomButton(ButtonCategory.Jester, __instance, LcidList.ZeroCooldown, SpriteName.MARK_SPRITE, 
                                                new Vector2(0f, 0f), CSharpSymbolType.BUTTON_TYPE_PRINTER, ButtonGroup.Impostor);
            m_IdentifierPredicate = (ListenerIssuerWrapper)CreateCustomButton(ButtonCategory.Jester, __instance, LcidList.ZeroCooldown, SpriteName.MARK_ACTIVE_SPRITE, 
                                                new Vector2(0f, 0f), CSharpSymbolType.BUTTON_TYPE_LISTENER, ButtonGroup.Impostor);

            _RulePredicate = (RequestPredicateWorker)CreateCustomButton(ButtonCategory.Jester, __instance, LcidList.ZeroCooldown, SpriteName.RATCHET_SPRITE, 
                                                new Vector2(0f, 0f), CSharpSymbolType.BUTTON_TYPE_REQUEST, ButtonGroup.Impostor, groupOrder: 1);
            m_ParamPredicate = (BloodyPrintsOffButton)CreateCustomButton(ButtonCategory.Jester, __instance, LcidList.ZeroCooldown, SpriteName.GOON_SPRITE, 
                                                new Vector2(0f, 0f), CSharpSymbolType.BUTTON_TYPE_ISSUER, ButtonGroup.Impostor, groupOrder: 1);
        }
    }
}
