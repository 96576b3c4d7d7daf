// Does the host's part: loads the plug-in as the loader does, then plays one short round with the stand-in game's flow.
using BepInEx.IL2CPP;
using TownOfImpostors.Wrappers;

PluginLoader.Load<Plugin>();

Game.Lobby(5);
System.Console.WriteLine("Lobby of 5 players, the HUD started.");

Game.StartRound(4);
for (int i = 0; i < 10; i++) Game.Frame();
foreach (var player in PlayerControl.AllPlayerControls)
    System.Console.WriteLine($"{player.nameText.Text.Replace('\n', ' ')}: impostor {player.JCLEEAHKPKG.CIDDOFDJHJH}, first task \"{(player.myTasks[0] as ImportantTextTask)?.Text}\"");

ShipStatus.Instance.PBKIGLMJEDH(JBJHCLOILBF.HumansByVote);
Game.Frame();
System.Console.WriteLine("Round over: " + Game.EndScreen.WinText.Text);
