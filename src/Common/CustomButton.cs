/*
 * Adds an extra action button by cloning the HUD's kill button and then driving it frame by frame.
 * The constructor stores the category, cooldown option, sprite and offset, points onClick at the
 * virtual OnClickAction, and then calls Setup. Setup builds the clone, adds an info label copied
 * from the ping tracker, and hooks up the click. Update counts the timer down in seconds, so it
 * must be called every frame. It runs onCooldownEnd once per cooldown, sets transparency from
 * CanUse, shows or hides the button from ButtonEnabled, and moves the button to the left side.
 */
using System;
using TownOfImpostors.Queues;
using UnityEngine;
using UnityEngine.UI;
using TownOfImpostors.Composer;
using TownOfImpostors.Wrappers;
using TownOfImpostors.Workers;

namespace TownOfImpostors.Common
{
    public partial class CustomButton
    {
        public KillButtonManager killButtonManager;
        public HudManager hudManager;
        public global::TownOfImpostors.Queues.SpriteName spriteName;
        /// <summary>
        /// Setup replaces this with the cloned renderer's color.
        /// </summary>
        public Color defaultColor = new Color(255, 255, 255);
        public Color defaultTimerColor = new Color(255, 255, 255);
        public bool useCustomColor = false;
        public Color customColor = new Color(255, 255, 255);
        public Vector2 positionOffset = Vector2.zero;
        public Vector3 position = Vector2.zero;
        public string buttonName;
        public float timer = 0f;
        /// <summary>
        /// Stops onCooldownEnd from firing more than once per cooldown. Update sets it to false on
        /// every frame the timer is still counting down.
        /// </summary>
        public bool cooldownEndHandled = false;
        public bool showTimerText = false;
        public ButtonCategory category;
        public OptionReference cooldownReference = OptionReference.ZeroCooldown;
        /// <summary>
        /// When the timer reaches exactly 0, it still counts as finished, because Update's next
        /// decrement takes it below zero.
        /// </summary>
        public bool IsCoolingDown()
        {
            return timer > 0f;
        }
        public bool hideTimer = false;
        public bool meetingActive = false;
        public ButtonGroup buttonGroup;
        public Sprite sprite = null;
        public int groupOrder;
        public TextRenderer infoText = null;
        public System.Action onClick;
        public System.Action onShow;
        public System.Action onCooldownEnd;
        public KeyCode hotkey = KeyCode.Keypad0;
        public CustomButton(ButtonCategory category,
            HudManager hudManager,
            OptionReference cooldownReference,
            global::TownOfImpostors.Queues.SpriteName spriteName,
            Vector2 positionOffset
            )
        {
            this.category = category;
            this.hudManager = hudManager;
            this.cooldownReference = cooldownReference;
            this.spriteName = spriteName;
            this.positionOffset = positionOffset;
            // The lambda looks up OnClickAction when the button is clicked, so a subclass override
            // runs. onClick has to be set before Setup, because Setup registers it as the click
            // listener and would otherwise register null.
            this.onClick = new Action(() =>
            {
                OnClickAction();
            });
            Setup();
        }

        public virtual void OnClickAction()
        {
        }

        public virtual bool ButtonEnabled()
        {
            // The button is hidden when the local player has no data or is dead. During a meeting
            // or exile it is also hidden, and meetingActive is set.
            if (!PlayerExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer) || PlayerExtensions.IsDead(PlayerControl.LocalPlayer)) return false;
            else if (MeetingHud.Instance != null || ExileController.Instance != null)
            {
                meetingActive = true;
                return false;
            }

            var impostor = PlayerExtensions.IsImpostor(PlayerControl.LocalPlayer);

            var doctor = CustomRoles.IsDoctor(PlayerControl.LocalPlayer.PlayerId);

            var agent = CustomRoles.IsAgent(PlayerControl.LocalPlayer.PlayerId);

            var arsonist = CustomRoles.IsArsonist(PlayerControl.LocalPlayer.PlayerId);

            var trickster = CustomRoles.IsTrickster(PlayerControl.LocalPlayer.PlayerId);

            var operative = CustomRoles.IsOperative(PlayerControl.LocalPlayer.PlayerId);

            var jester = CustomRoles.IsJester(PlayerControl.LocalPlayer.PlayerId);


            // Crew matches any non-impostor, including players with one of the special roles. A
            // category not listed here hides the button.
            switch (category)
            {
                case ButtonCategory.None: return true;
                case ButtonCategory.Crew: return !impostor;
                case ButtonCategory.Impostor: return impostor;
                case ButtonCategory.Doctor: return doctor;
                case ButtonCategory.Agent: return agent;
                case ButtonCategory.Arsonist: return arsonist;
                case ButtonCategory.Trickster: return trickster;
                case ButtonCategory.Operative: return operative;
                case ButtonCategory.Jester: return jester;
                default: return false;
            }

        }

        public virtual bool CanUse()
        {
            return true;
        }

        public void StartCooldown()
        {
            // The option value is used as seconds, because Update subtracts Time.deltaTime from
            // it. Since the value is a byte, the cooldown ranges from 0 to 255.
            timer = GetCooldown();
        }

        public byte GetCooldown()
        {
            return CustomGameOptions.GetValueFromReference(cooldownReference);
        }

        public virtual void Setup()
        {
            // The clone is parented under the HUD, so it appears alongside the original kill
            // button.
            killButtonManager = UnityEngine.Object.Instantiate(hudManager.KillButton, hudManager.transform);

            defaultColor = killButtonManager.renderer.color;
            defaultTimerColor = killButtonManager.TimerText.Color;

            killButtonManager.gameObject.SetActive(true);
            killButtonManager.renderer.enabled = true;

            sprite = CustomSprites.Sprites[spriteName];
            killButtonManager.renderer.sprite = sprite;

            killButtonManager.TimerText.scale = 0.7f;
            killButtonManager.TimerText.transform.localPosition += new Vector3(0, -0.13f, 0);


            // The label is copied from the object named PingTracker. The copy's PingTracker and
            // AspectPosition components are then removed, so the label keeps its own text and the
            // local position set below.
            TextRenderer pingText = GameObject.Find("PingTracker").GetComponent<TextRenderer>();
            infoText = UnityEngine.Object.Instantiate(pingText, killButtonManager.transform);
            UnityEngine.Object.Destroy(infoText.GetComponent<PingTracker>());
            UnityEngine.Object.Destroy(infoText.GetComponent<AspectPosition>());
            infoText.transform.localScale = new Vector3(1f, 1f, 1f);
            infoText.transform.localPosition = new Vector3(0.3f, 0.35f, 0);
            infoText.Color = new Color(1f, 0.63f, 0f, 1f);
            infoText.Text = "";


            var passiveButton = killButtonManager.GetComponentInChildren<PassiveButton>();
            // Replacing the event removes any listeners copied from the kill button, so a click
            // runs only onClick.
            passiveButton.OnClick = new Button.ButtonClickedEvent();
            passiveButton.OnClick.AddListener(onClick);

        }

        public void Update()
        {

            killButtonManager.renderer.sprite = sprite;

            // The timer is paused while a meeting or an exile is on screen.
            if (MeetingHud.Instance == null && ExileController.Instance == null)
            {
                if (timer < 0f)
                {
                    killButtonManager.TimerText.Color = defaultTimerColor;
                    // Example: the timer is 0.01 and deltaTime is 0.02, so the timer becomes -0.01
                    // and the flag is cleared. On the next frame this branch runs onCooldownEnd
                    // once. If the button is disabled at that moment, the flag is still set, and
                    // the callback is skipped for that cooldown.
                    if (onCooldownEnd != null && !cooldownEndHandled && ButtonEnabled())
                    {
                        onCooldownEnd();
                    }
                    cooldownEndHandled = true;

                }
                else
                {
                    timer -= Time.deltaTime;
                    cooldownEndHandled = false;

                }
            }

            // The alpha is 1 when the button is usable and 0.3 when it is not. A custom color
            // keeps its RGB values and only the alpha changes.
            if (CanUse())
            {
                if (useCustomColor)
                {
                    killButtonManager.renderer.color = new Color(customColor.r, customColor.g, customColor.b, 1f);
                }
                else
                {
                    killButtonManager.renderer.color = new Color(1f, 1f, 1f, 1f);
                }
            }
            else
            {
                if (useCustomColor)
                {
                    killButtonManager.renderer.color = new Color(customColor.r, customColor.g, customColor.b, 0.3f);
                }
                else
                {
                    killButtonManager.renderer.color = new Color(1f, 1f, 1f, 0.3f);
                }
            }

            if (ButtonEnabled())
            {
                // Sets the material's _Desat value to 0 so the sprite is not desaturated.
                killButtonManager.renderer.material.SetFloat("_Desat", 0f);

                if (!hideTimer)
                {
                    if (!showTimerText)
                    {
                        killButtonManager.SetCoolDown(timer, GetCooldown());
                    }
                    else
                    {
                        // Shows whole seconds, so 4.6 is displayed as "5".
                        killButtonManager.TimerText.Text = timer.ToString("F0");
                    }
                }

                // This check comes before SetActive(true), so onShow runs only on the frame the
                // button goes from hidden to shown.
                if (onShow != null && !killButtonManager.gameObject.activeSelf)
                {
                    onShow();
                }

                killButtonManager.gameObject.SetActive(true);
                killButtonManager.renderer.enabled = true;
            }
            else
            {
                killButtonManager.gameObject.SetActive(false);
                killButtonManager.renderer.enabled = false;
            }

            // Mirrors a clone on the right to the left and then adds the offset. For example, x =
            // 3 becomes -(3 + 1.3) = -4.3, plus positionOffset.x. After that x is no longer
            // positive, so the move and offset happen only once unless the offset pushes x back
            // above zero.
            if (killButtonManager.transform.localPosition.x > 0f)
                killButtonManager.transform.localPosition =
                new Vector3(
                    (killButtonManager.transform.localPosition.x + 1.3f) * -1f,
                    killButtonManager.transform.localPosition.y,
                    killButtonManager.transform.localPosition.z) + new Vector3(positionOffset.x, positionOffset.y, 0);
        }
    }
}
