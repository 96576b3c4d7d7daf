using UnityEngine;
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Workers;
using TownOfImpostors.Wrappers;

namespace TownOfImpostors.Queues
{
    /// <summary>
    /// The doctor's timed revive, with a two-part progress bar shown above the local player.
    /// </summary>
    public static class DefinitionPredicateQueue
    {
        public static DeadBody utilsPredicate;
        public static PlayerControl productPredicate;

        public static bool _MerchantPredicate = false;
        public static DeadBody m_DecoratorPredicate;
        public static PlayerControl configurationPredicate;
        public static float _FactoryPredicate = 0;

        public static SpriteRenderer tokenPredicate;
        public static SpriteRenderer _SpecificationPredicate;

        /// <summary>
        /// Needs PlayerControl.LocalPlayer to exist, because both bars are parented to it. Both are
        /// made hidden.
        /// </summary>
        public static void Setup()
        {
            tokenPredicate = new GameObject("ProgressBarBack").AddComponent<SpriteRenderer>();

            tokenPredicate.transform.SetParent(PlayerControl.LocalPlayer.transform, false);

            tokenPredicate.sprite = Visitor.state[Thread._TestThread];

            tokenPredicate.transform.position += new Vector3(0f, 0.8f, 0f);

            // Layer 5 is Unity's UI layer.
            tokenPredicate.gameObject.layer = 5;


            tokenPredicate.sortingOrder = 0;

            _SpecificationPredicate = new GameObject("ProgressBar").AddComponent<SpriteRenderer>();

            _SpecificationPredicate.transform.SetParent(PlayerControl.LocalPlayer.transform, false);

            _SpecificationPredicate.sprite = Visitor.state[Thread._WriterThread];

            _SpecificationPredicate.transform.position += new Vector3(-0.297f, 0.8f, 0f);

            _SpecificationPredicate.color = CustomRoles.Roles[TabAppearance.Doctor].Info.Color;

            _SpecificationPredicate.gameObject.layer = 5;


            // The fill sorts above the back, which uses order 0.
            _SpecificationPredicate.sortingOrder = 1;

            tokenPredicate.gameObject.SetActive(false);
            _SpecificationPredicate.gameObject.SetActive(false);
        }

        public static void RevivePluginUpdate()
        {
            if (PlayerExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer))
            {
                if (CustomRoles.IsDoctor(PlayerControl.LocalPlayer.PlayerId))
                {
                    // Only the doctor refreshes the closest body. productPredicate keeps its old
                    // value when no body is near.
                    utilsPredicate = IssuerTask.GetClosestDeadBody(PlayerControl.LocalPlayer, true);

                    if (utilsPredicate != null)
                    {
                        productPredicate = IssuerTask.GetPlayerById(utilsPredicate.ParentId);
                    }
                }


                // The revive goes on only while the body still exists and is active, and the local
                // player is alive. Otherwise StopReviving runs every frame; with no revive active,
                // that only hides the bars.
                if (_MerchantPredicate && configurationPredicate != null && m_DecoratorPredicate != null && m_DecoratorPredicate.gameObject != null && m_DecoratorPredicate.gameObject.activeSelf && !PlayerExtensions.IsDead(PlayerControl.LocalPlayer))
                {
                    _FactoryPredicate -= Time.deltaTime;

                    // Fill width grows from 0 to 1. With a 10 s revive time and 4 s left, the x
                    // scale is 0.6.
                    DefinitionPredicateQueue._SpecificationPredicate.transform.localScale = new Vector3(1 - (DefinitionPredicateQueue._FactoryPredicate / TownOfImpostors.Workers.EventPredicateWorker.GetValueFromReference(LcidList.DoctorReviveTime)), 1, 1);

                    // Cancels if the target is alive again or the doctor is more than 1 unit from
                    // the body.
                    if (!PlayerExtensions.IsDead(configurationPredicate) || IssuerTask.GetDistBetweenBodyAndPlayer(m_DecoratorPredicate, PlayerControl.LocalPlayer) > 1)
                    {
                        StopReviving();
                    }
                    else if (DefinitionPredicateQueue._FactoryPredicate <= 0)
                    {
                        // The RPC is sent for configurationPredicate, the player chosen when the
                        // revive started.
                        TownOfImpostors.Composer.RpcHandler.RpcRevivePlayer(configurationPredicate.PlayerId, PlayerControl.LocalPlayer.PlayerId);
                        ModelPredicateWorker.m_ComposerPredicate?.StartCooldown();
                        StopReviving();
                    }
                }
                else
                {
                    StopReviving();
                }
            }
        }

        /// <summary>
        /// Takes its body from utilsPredicate, so RevivePluginUpdate must have set it first. A body
        /// the doctor is dragging is dropped before the revive starts.
        /// </summary>
        public static void StartReviving(PlayerControl targetPlayer)
        {
            if (targetPlayer != null)
            {
                _SpecificationPredicate.transform.localScale = new Vector3(0f, 1, 1);

                tokenPredicate?.gameObject?.SetActive(true);

                _SpecificationPredicate?.gameObject?.SetActive(true);

                if (ThreadPredicate.systemPredicate.ContainsKey(PlayerControl.LocalPlayer.PlayerId))
                {
                    if (ThreadPredicate.systemPredicate[PlayerControl.LocalPlayer.PlayerId]._HelperIssuer != null)
                    {
                        RpcHandler.RpcDropBody(PlayerControl.LocalPlayer.PlayerId);
                    }
                }

                DefinitionPredicateQueue._MerchantPredicate = true;

                configurationPredicate = targetPlayer;
                m_DecoratorPredicate = utilsPredicate;

                // The timer starts at the full revive time and counts down to 0.
                DefinitionPredicateQueue._FactoryPredicate = TownOfImpostors.Workers.EventPredicateWorker.GetValueFromReference(LcidList.DoctorReviveTime);
            }
        }

        /// <summary>
        /// The cooldown starts only if a revive was running and CooldownOnFailedRevive is on. It
        /// can be called any number of times.
        /// </summary>
        public static void StopReviving()
        {
            if (_MerchantPredicate)
            {
                if (TownOfImpostors.Workers.EventPredicateWorker.GetBoolFromReference(LcidList.CooldownOnFailedRevive))
                {
                    ModelPredicateWorker.m_ComposerPredicate?.StartCooldown();
                }
            }
            DefinitionPredicateQueue._MerchantPredicate = false;
            configurationPredicate = null;
            m_DecoratorPredicate = null;
            tokenPredicate?.gameObject?.SetActive(false);
            _SpecificationPredicate?.gameObject?.SetActive(false);
        }

        /// <summary>
        /// Drops the bar references without destroying their objects. Setup must run again before
        /// StartReviving, which uses the fill bar.
        /// </summary>
        public static void Reset()
        {
            utilsPredicate = null;
            productPredicate = null;
            _FactoryPredicate = 0;
            _MerchantPredicate = false;

            configurationPredicate = null;
            m_DecoratorPredicate = null;

            tokenPredicate = null;
            _SpecificationPredicate = null;
        }
    }
}
