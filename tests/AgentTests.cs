/*
 * Exercises the Agent, Operative and Informant roles end to end through the Host and Game helpers.
 * Each test calls Round to open a lobby, switch options on and start a round, then advances time
 * with Game.Frame and presses role buttons with Click before asserting on buttons, minigames, map
 * points, name texts and task notices. Options set before StartRound shape the round, while a test
 * that changes one mid-round lets a frame pass before checking the result. MapPoints and Notices
 * read the map and the task list so the assertions can stay short.
 */
using System.Linq;
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;
using UnityEngine;
using Xunit;
using static TownOfImpostors.Tests.Host;

namespace TownOfImpostors.Tests
{
    /// <summary>The Agent's remote consoles, the Operative's tracker and scanner, and the Informant's reveal.</summary>
    public class AgentTests
    {

        /// <summary>
        /// A round in which every crewmate draws <paramref name="role"/> and the last player is the impostor,
        /// with the toggles <paramref name="on"/> switched on before it starts.
        /// </summary>
        private static void Round(Role role, int players, int local, params OptionReference[] on)
        {
            // local picks which seat is the local player: with 0 the local player is Player0, and
            // in the three-player Informant test below, 2 makes the local player the impostor.
            Host.Lobby(players, local);
            // Toggles are switched on before the round starts, so they are already in force when
            // roles are handed out.
            foreach (var key in on) Set(key, 1);
            // Every other role's count is set to 0 so that no crewmate can draw a different role;
            // 10 is more than any lobby here has crewmates.
            foreach (var pair in CustomRoles.Roles) Set(pair.Value.CountOption, (byte)(pair.Key == role ? 10 : 0));
            // The impostor is the last seat: with 3 players that is index 2, which the Informant
            // tests read as Player2.
            Game.StartRound((byte)(players - 1));
        }

        /// <summary>
        /// The order here matches the index values of the theory below and the icon list it builds,
        /// so AgentButtons[0] is the admin map and AgentButtons[3] is vitals.
        /// </summary>
        private static CustomButton[] AgentButtons => new CustomButton[]
            { CustomButtonManager.AdminMapButton, CustomButtonManager.CamerasButton, CustomButtonManager.DoorLogButton, CustomButtonManager.VitalsButton };

        [Fact]
        public void AgentOpensEachConsoleFromAfarAndStartsItsCooldown()
        {
            Round(Role.Agent, 3, 0);
            // Six seconds pass before any click, which these tests rely on for the buttons to be
            // usable.
            Game.Frame(6f);
            var agent = PlayerControl.LocalPlayer;

            Click(CustomButtonManager.AdminMapButton);
            Assert.True(MapBehaviour.Instance.gameObject.activeSelf);
            Click(CustomButtonManager.CamerasButton);
            Assert.StartsWith("SurveillanceMinigame", Minigame.Instance.name);
            Click(CustomButtonManager.DoorLogButton);
            Assert.IsType<SecurityLogGame>(Minigame.Instance);
            Click(CustomButtonManager.VitalsButton);
            Assert.IsType<VitalsMinigame>(Minigame.Instance);

            // The agent never moved from the origin, so each console was opened from afar, and the
            // usable distance of 1 on every console shows that range was not widened to make that
            // possible.
            Assert.Equal(Vector3.zero, agent.transform.position);
            Assert.All(Object.FindObjectsOfType<SystemConsole>(), c => Assert.Equal(1f, c.usableDistance));
            Assert.Equal(1f, Object.FindObjectOfType<MapConsole>().usableDistance);
            Assert.All(AgentButtons, b => Assert.True(b.IsCoolingDown()));
        }

        [Fact]
        public void DoorLogShowsNamesWithoutTheirRoleLine()
        {
            Round(Role.Agent, 3, 0, OptionReference.SameRolesKnowEachOther);
            Game.Frame(6f);
            // With SameRolesKnowEachOther on, the local name text carries a second line with the
            // role before the door log is opened.
            Assert.Equal("Player0\nAgent", PlayerControl.LocalPlayer.JCLEEAHKPKG.JCLLONBMJCP);

            Click(CustomButtonManager.DoorLogButton);
            Game.Frame();

            // The log lists bare names, and the local name line is unchanged afterwards, so
            // building the log did not strip the role line for good.
            Assert.Equal(new[] { "Player0", "Player1", "Player2" }, ((SecurityLogGame)Minigame.Instance).Lines);
            Assert.Equal("Player0\nAgent", PlayerControl.LocalPlayer.JCLEEAHKPKG.JCLLONBMJCP);

            var crewmate = PlayerControl.AllPlayerControls[1];
            var data = crewmate.JCLEEAHKPKG;
            // Setting the crewmate's JCLEEAHKPKG to null and calling Update checks that the log
            // copes with such a player; it is restored right after so the rest of the round sees
            // the player as before.
            crewmate.JCLEEAHKPKG = null;
            ((SecurityLogGame)Minigame.Instance).Update();
            crewmate.JCLEEAHKPKG = data;
            Assert.Equal("Player0\nAgent", PlayerControl.LocalPlayer.JCLEEAHKPKG.JCLLONBMJCP);
        }

        [Theory]
        [InlineData(OptionReference.AgentAdminMapUseToggle, 0)]
        [InlineData(OptionReference.AgentCameraUseToggle, 1)]
        [InlineData(OptionReference.AgentDoorLogsUseToggle, 2)]
        [InlineData(OptionReference.AgentVitalsUseToggle, 3)]
        public void AgentButtonIsHiddenWithItsOptionOffOrItsConsoleGone(OptionReference toggle, int index)
        {
            Round(Role.Agent, 3, 0);
            // Setting the toggle to 0 after the round has started, then one frame, must hide the
            // button.
            Set(toggle, 0);
            Game.Frame();
            Assert.False(AgentButtons[index].killButtonManager.gameObject.activeSelf);

            Set(toggle, 1);
            Game.Frame();
            Assert.True(AgentButtons[index].killButtonManager.gameObject.activeSelf);

            // The icons are listed in AgentButtons order, so index picks the console that backs
            // the button under test.
            var icon = new[] { ImageNames.AdminMapIcon, ImageNames.SecurityCameraIcon, ImageNames.DoorLogsIcon, ImageNames.VitalsIcon }[index];
            // The admin map is found as the single MapConsole, while the other three are
            // SystemConsoles told apart only by useIcon.
            Object.Destroy(index == 0 ? Object.FindObjectOfType<MapConsole>().gameObject : Object.FindObjectsOfType<SystemConsole>().First(c => c.useIcon == icon).gameObject);
            Game.Frame();
            // The toggle is still on here, so the button is hidden only because its console is
            // gone.
            Assert.False(AgentButtons[index].killButtonManager.gameObject.activeSelf);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void SharedCooldownCoversAllFourOnlyWithItsOption(byte shared)
        {
            Round(Role.Agent, 3, 0);
            Set(OptionReference.AgentShareCooldown, shared);
            Game.Frame(6f);

            Click(CustomButtonManager.CamerasButton);

            Assert.True(CustomButtonManager.CamerasButton.IsCoolingDown());
            // Only the clicked button starts its cooldown when shared is 0; with 1 all three
            // others cool down with it.
            Assert.All(AgentButtons.Where(b => b != CustomButtonManager.CamerasButton), b => Assert.Equal(shared == 1, b.IsCoolingDown()));
        }
        /// <summary>The Operative's map point of each other player, in player order.</summary>
        private static SpriteRenderer[] MapPoints()
        {
            // The players' points are siblings of HerePoint on the map.
            var root = MapBehaviour.Instance.HerePoint.transform.parent;
            return Enumerable.Range(0, root.childCount).Select(i => root.GetChild(i).GetComponent<SpriteRenderer>())
                .Where(point => point != null && point.GetComponentInChildren<TextRenderer>() != null).ToArray();
        }

        [Fact]
        public void TrackerSticksToTheFirstPlayerWhoComesCloseAndShowsThemUntilItRunsOut()
        {
            Round(Role.Operative, 3, 0, OptionReference.OperativeShowTrackingArrows);
            // Eleven seconds pass so the tracker is charged before it is clicked; the test without
            // a charge below lets only one frame pass.
            Game.Frame(11f);
            var crewmate = PlayerControl.AllPlayerControls[1];

            Click(CustomButtonManager.TrackerButton);
            // At 0.5 units from the operative at the origin, Player1 comes close and is the one
            // the tracker sticks to.
            crewmate.transform.position = new Vector3(0.5f, 0f, 0f);
            Game.Frame();

            var point = MapPoints()[0];
            Assert.True(point.enabled);
            Assert.Equal("Player1", point.GetComponentInChildren<TextRenderer>().Text);
            // The second point belongs to Player2, who never came close, so it stays hidden.
            Assert.False(MapPoints()[1].enabled);
            crewmate.transform.position = new Vector3(8f, 0f, 0f);
            Game.Frame();
            Assert.Equal(crewmate.transform.position, crewmate.GetComponentInChildren<ArrowBehaviour>().target);
            // Moving Player1 to x = 8 moves both the arrow target and the map point, whose local
            // position is the world position divided by the map scale, with z fixed at -1.
            Assert.Equal(new Vector3(8f / ShipStatus.Instance.MapScale, 0f, -1f), point.transform.localPosition);

            // Fifteen more seconds run the tracking out, hiding the point and removing the arrow.
            Game.Frame(15f);
            Assert.False(point.enabled);
            Assert.Null(crewmate.GetComponentInChildren<ArrowBehaviour>());
        }

        [Fact]
        public void TrackerWithoutChargeDropsNothing()
        {
            Round(Role.Operative, 3, 0);
            Game.Frame();

            Click(CustomButtonManager.TrackerButton);

            // With only one frame since the round started the tracker has no charge, so clicking
            // it places no TrackerObject.
            Assert.Null(GameObject.Find("TrackerObject"));
        }

        [Fact]
        public void ScannerShowsPlayersInItsRadiusGreyAndUnnamedForItsDuration()
        {
            Round(Role.Operative, 3, 0);
            // Sixteen seconds pass so the scanner is ready before it is clicked.
            Game.Frame(16f);

            Click(CustomButtonManager.ScannerButton);
            Game.Frame();

            var point = MapPoints()[0];
            Assert.True(point.enabled);
            // A scanned player is shown with an empty label and in the anonymous colour, as under
            // comms anonymity.
            Assert.Equal("", point.GetComponentInChildren<TextRenderer>().Text);
            Assert.Equal(CommsAnonymity.AnonymousColor, point.material.GetColor("_BodyColor"));
            // Twenty seconds outlast the scan, so the point is hidden again.
            Game.Frame(20f);
            Assert.False(point.enabled);
        }

        [Fact]
        public void ScannerDoesNotShowAPlayerOutsideItsRadius()
        {
            Round(Role.Operative, 3, 0);
            Game.Frame(16f);

            Click(CustomButtonManager.ScannerButton);
            // Player1 is moved to x = 3.1 before the next frame, outside the scanner radius, so no
            // point shows.
            PlayerControl.AllPlayerControls[1].transform.position = new Vector3(3.1f, 0f, 0f);
            Game.Frame();

            Assert.All(MapPoints(), point => Assert.False(point.enabled));
        }

        [Fact]
        public void WithDeadBodyTrackingTheScannerShowsABodyInItsRadiusWhereverTheGhostGoes()
        {
            Round(Role.Operative, 4, 0, OptionReference.OperativeTrackDeadBodies);
            Game.Frame(16f);

            Click(CustomButtonManager.ScannerButton);
            // The impostor at seat 3 kills Player1, then the ghost is moved to x = 10, far outside
            // the radius; the point still shows because the body stays where Player1 died.
            Game.RpcMurderPlayer(PlayerControl.AllPlayerControls[3], PlayerControl.AllPlayerControls[1]);
            PlayerControl.AllPlayerControls[1].transform.position = new Vector3(10f, 0f, 0f);
            Game.Frame();

            Assert.True(MapPoints()[0].enabled);
        }
        /// <summary>
        /// Collects the texts of the player's ImportantTextTask entries, where these roles post
        /// their notices.
        /// </summary>
        private static string[] Notices(PlayerControl player) => player.myTasks.ToArray().OfType<ImportantTextTask>().Select(t => t.Text).ToArray();

        [Fact]
        public void ImpostorsSeeTheInformantOnceFewEnoughTasksAreLeft()
        {
            // The local player here is the impostor at seat 2, so
            // Notices(PlayerControl.LocalPlayer) below reads what the impostor is told.
            Round(Role.Informant, 3, 2, OptionReference.ShowInformantArrows);
            var informant = PlayerControl.AllPlayerControls[0];

            // One finished task brings the informant down to the threshold at which impostors are
            // told.
            Game.CompleteTask(informant, informant.myTasks[0]);
            Game.Frame();

            var colour = CustomRoles.Roles[Role.Informant].Info.Color;
            Assert.Equal("Player0\nInformant", informant.nameText.Text);
            Assert.Equal(colour, informant.nameText.Color);
            Assert.Contains("[FF0000FF]AN INFORMANT HAS BEEN REVEALED!\n[FFFFFFFF]", Notices(PlayerControl.LocalPlayer));
            Assert.Equal(informant.transform.position, informant.GetComponentInChildren<ArrowBehaviour>().target);
            // Player1 is also an Informant, since every crewmate drew that role, but has finished
            // nothing and so is shown by name only.
            Assert.Equal("Player1", PlayerControl.AllPlayerControls[1].nameText.Text);
        }

        [Fact]
        public void InformantWithNoTaskLeftIsRevealedAndSeesTheImpostorsInMeetingsToo()
        {
            Round(Role.Informant, 3, 0, OptionReference.ShowInformantArrows, OptionReference.SeeCrewmatesAfterTasks);
            var informant = PlayerControl.LocalPlayer;
            var impostor = PlayerControl.AllPlayerControls[2];

            // Finishing the informant's first NormalPlayerTask leaves no task, which both reveals
            // the informant and informs them.
            Game.CompleteTask(informant, informant.myTasks.ToArray().OfType<NormalPlayerTask>().First());
            Game.Frame();

            Assert.Contains("[FF0000FF]YOU ARE REVEALED!\n[FFFFFFFF]", Notices(informant));
            Assert.Contains("[FF0000FF]YOU ARE NOW INFORMED!\n[FFFFFFFF]", Notices(informant));
            Assert.Equal("Player2\nImpostor", impostor.nameText.Text);
            Assert.Equal(Color.red, impostor.nameText.Color);
            Assert.Equal(impostor.transform.position, impostor.GetComponentInChildren<ArrowBehaviour>().target);
            // Player1's role line shows too, as SeeCrewmatesAfterTasks is on.
            Assert.Equal("Player1\nInformant", PlayerControl.AllPlayerControls[1].nameText.Text);

            Game.StartMeeting(informant, null);
            Game.Frame();
            // The impostor's meeting entry keeps the role line, wrapped in red and white colour
            // tags.
            Assert.Equal("[FF0000FF]Player2\nImpostor[FFFFFFFF]", MeetingHud.Instance.DHCOPOOJCLN[2].NameText.Text);
        }

        [Fact]
        public void ImpostorsAreNotToldWhileTheInformantHasMoreTasksLeft()
        {
            Round(Role.Informant, 3, 2);
            // A threshold of 0 means impostors are only told once the informant has no task left.
            Set(OptionReference.TasksLeftWhenImpostorsNotified, 0);
            var informant = PlayerControl.AllPlayerControls[0];
            var tasks = Enumerable.Range(0, 2).Select(id =>
            {
                var task = new GameObject("Task").AddComponent<NormalPlayerTask>();
                task.Id = (uint)id;
                return (PlayerTask)task;
            }).ToList();
            // The informant is given exactly two tasks, so completing one below leaves one, which
            // is above the threshold.
            informant.SetTasks(tasks);

            Game.CompleteTask(informant, tasks[0]);
            Game.Frame();

            Assert.Equal("Player0", informant.nameText.Text);
            // Neither the name nor the impostor's notices change while a task is left.
            Assert.Empty(Notices(PlayerControl.LocalPlayer));
        }
    }
}
