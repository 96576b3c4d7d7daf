using System.Collections.Generic;
using System.Linq;
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;
using UnityEngine;
using Xunit;

namespace TownOfImpostors.Tests
{
    /// <summary>The Agent's remote consoles, the Operative's tracker and scanner, and the Informant's reveal.</summary>
    public class AgentTests
    {
        private static void Set(LcidList key, byte value)
        {
            foreach (var option in EventPredicateWorker.m_MessagePredicate.Where(o => o._ThreadIssuer == key)) option.m_SpecificationIssuer = value;
        }

        /// <summary>A lobby in which every crewmate draws <paramref name="role"/> and the last player is the impostor.</summary>
        private static void Round(TabAppearance role, int players, int local)
        {
            Host.Lobby(players, local);
            foreach (var pair in ValTaskComp.m_Listener) Set(pair.Value._SystemTask, (byte)(pair.Key == role ? 10 : 0));
            Game.StartRound((byte)(players - 1));
        }

        private static void Click(PrinterPredicate button) => button.killButtonManager.GetComponentInChildren<PassiveButton>().OnClick.Invoke();

        private static PrinterPredicate[] AgentButtons => new PrinterPredicate[]
            { ModelPredicateWorker.m_StatusPredicate, ModelPredicateWorker._WorkerPredicate, ModelPredicateWorker.resolverPredicate, ModelPredicateWorker.getterPredicate };

        private static T Console<T>(ImageNames icon) where T : Component =>
            Object.FindObjectsOfType<T>().First(c => (c is SystemConsole s ? s.useIcon : ((MapConsole)(object)c).useIcon) == icon);

        [Fact]
        public void AgentOpensEachConsoleFromAfarAndStartsItsCooldown()
        {
            Round(TabAppearance.Agent, 3, 0);
            Game.Frame(6f);
            var agent = PlayerControl.LocalPlayer;

            Click(ModelPredicateWorker.m_StatusPredicate);
            Assert.True(MapBehaviour.Instance.gameObject.activeSelf);
            Click(ModelPredicateWorker._WorkerPredicate);
            Assert.StartsWith("SurveillanceMinigame", Minigame.Instance.name);
            Click(ModelPredicateWorker.resolverPredicate);
            Assert.IsType<SecurityLogGame>(Minigame.Instance);
            Click(ModelPredicateWorker.getterPredicate);
            Assert.IsType<VitalsMinigame>(Minigame.Instance);

            Assert.Equal(Vector3.zero, agent.transform.position);
            Assert.All(Object.FindObjectsOfType<SystemConsole>(), c => Assert.Equal(1f, c.usableDistance));
            Assert.Equal(1f, Object.FindObjectOfType<MapConsole>().usableDistance);
            Assert.All(AgentButtons, b => Assert.True(b.IsCoolingDown()));
        }

        [Fact]
        public void DoorLogShowsNamesWithoutTheirRoleLine()
        {
            Host.Lobby(3);
            Set(LcidList.SameRolesKnowEachOther, 1);
            foreach (var pair in ValTaskComp.m_Listener) Set(pair.Value._SystemTask, (byte)(pair.Key == TabAppearance.Agent ? 1 : 0));
            Game.StartRound(2);
            Game.Frame(6f);
            Assert.Equal("Player0\nAgent", PlayerControl.LocalPlayer.JCLEEAHKPKG.JCLLONBMJCP);

            Click(ModelPredicateWorker.resolverPredicate);
            Game.Frame();

            Assert.Equal(new[] { "Player0", "Player1", "Player2" }, ((SecurityLogGame)Minigame.Instance).Lines);
            Assert.Equal("Player0\nAgent", PlayerControl.LocalPlayer.JCLEEAHKPKG.JCLLONBMJCP);
        }

        [Theory]
        [InlineData(LcidList.AgentAdminMapUseToggle, 0)]
        [InlineData(LcidList.AgentCameraUseToggle, 1)]
        [InlineData(LcidList.AgentDoorLogsUseToggle, 2)]
        [InlineData(LcidList.AgentVitalsUseToggle, 3)]
        public void AgentButtonIsHiddenWithItsOptionOffOrItsConsoleGone(LcidList toggle, int index)
        {
            Round(TabAppearance.Agent, 3, 0);
            Set(toggle, 0);
            Game.Frame();
            Assert.False(AgentButtons[index].killButtonManager.gameObject.activeSelf);

            Set(toggle, 1);
            Game.Frame();
            Assert.True(AgentButtons[index].killButtonManager.gameObject.activeSelf);

            var icon = new[] { ImageNames.AdminMapIcon, ImageNames.SecurityCameraIcon, ImageNames.DoorLogsIcon, ImageNames.VitalsIcon }[index];
            Object.Destroy(index == 0 ? Console<MapConsole>(icon).gameObject : Console<SystemConsole>(icon).gameObject);
            Game.Frame();
            Assert.False(AgentButtons[index].killButtonManager.gameObject.activeSelf);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void SharedCooldownCoversAllFourOnlyWithItsOption(byte shared)
        {
            Round(TabAppearance.Agent, 3, 0);
            Set(LcidList.AgentShareCooldown, shared);
            Game.Frame(6f);

            Click(ModelPredicateWorker._WorkerPredicate);

            Assert.True(ModelPredicateWorker._WorkerPredicate.IsCoolingDown());
            Assert.All(AgentButtons.Where(b => b != ModelPredicateWorker._WorkerPredicate), b => Assert.Equal(shared == 1, b.IsCoolingDown()));
        }
    }
}
