using System.IO;
using System.Net.Sockets;
using Xunit;

// One test a job of the installation, each app in its own process as on its own device.

public class DuckHuntController
{
  [Fact]
  public void JoinsTheGameChoosesAnOptionSendsAMessageAndClearsItsConsole()
  {
    // A fresh port for each test keeps tests from reaching each other's servers and apps.
    int port = App.FreePort();
    using App server = App.Server(port);
    using App game = App.Script(port, "RenbedorDemo", "--app", "game1", "controllerOptions=duck,goose");
    using App phone = App.Script(port, "RenbedorControllerGame1");
    // The udid is taken from the phone's log line by skipping the "log: this.udid = " prefix; it
    // is then used to find this phone on the game's screen.
    string udid = phone.WaitFor("this.udid = ").Substring("log: this.udid = ".Length);
    phone.WaitFor("analytics: MyCategory/MyAction/Renbedor Duck Hunt");
    // Both texts must appear in one screen entry, not in two separate ones.
    phone.WaitFor(screen => screen.Contains("background: green") && screen.Contains("button: goose"), "lobby");
    phone.Type("goose");
    phone.WaitFor("background: blue");
    game.WaitFor("button: " + udid + " [green]");
    phone.Type("Send message");
    game.WaitFor("ServerConnection : " + udid + " : eventName:key1=A,key2=B,key3=C");
    phone.Type("Clear console");
    // Inside a screen entry, a box's line breaks appear as the two characters backslash and n, so
    // this checks the box's whole remaining text.
    phone.WaitFor(screen => screen.EndsWith("box: renbedor-game-server.local\\n" + udid + "\\nRenbedorControllerGame1"), "cleared console");
  }
}

public class MarioKartController
{
  [Fact]
  public void JoinsTheGameAndIsListedOnceReady()
  {
    int port = App.FreePort();
    using App server = App.Server(port);
    using App game = App.Script(port, "RenbedorDemo", "--app", "game2");
    using App phone = App.Script(port, "RenbedorControllerGame2");
    phone.WaitFor("analytics: MyCategory/MyAction/Renbedor Mario Kart");
    phone.WaitFor(screen => screen.Contains("background: green") && screen.Contains("button: ready"), "lobby");
    phone.Type("ready");
    // Both parts are matched within one screen, so the ready mark must sit on the screen that
    // lists the phone.
    game.WaitFor(screen => screen.Contains("button: game2") && screen.Contains(" [black]"), "ready player");
    phone.Type("Send Message");
    game.WaitFor("eventName:key1=A,key2=B,key3=C");
  }

  [Fact]
  public void StartedBeforeTheServerTurnsYellowOnceItIsUp()
  {
    int port = App.FreePort();
    using App phone = App.Script(port, "RenbedorControllerGame2");
    // With no server yet, the phone shows red.
    phone.WaitFor("background: red");
    using App server = App.Server(port);
    // Connection retries about once a second, so the phone turns yellow within the 30-second wait
    // after the server starts.
    phone.WaitFor("background: yellow");
  }
}

public class IntermediateScreen
{
  [Fact]
  public void ShowsTheLogoAndColoursByPresenceAndInit()
  {
    int port = App.FreePort();
    using App server = App.Server(port);
    using App phone = App.Script(port, "GUIIntermediate");
    // The logo shows on a yellow screen while no game is present. The game's arrival turns it
    // green, and killing the game makes the server report it gone, which turns it magenta.
    phone.WaitFor(screen => screen.Contains("background: yellow") && screen.Contains("box: *** RENBEDOR Logo ***"), "logo");
    using App game = App.Script(port, "RenbedorDemo", "--app", "game1");
    phone.WaitFor("background: green");
    // Killing the game process makes it leave only because its link closes.
    game.Kill();
    phone.WaitFor("background: magenta");
  }
}

public class Docent
{
  [Fact]
  public void IsRegisteredByTheLauncherAndSendsItsCommands()
  {
    int port = App.FreePort();
    using App server = App.Server(port);
    using App launcher = App.Script(port, "RenbedorLauncher");
    using App docent = App.Script(port, "RenbedorDocent");
    docent.WaitFor("background: green");
    docent.Type("Game 1: Pause");
    launcher.WaitFor("RenbedorLauncher : OnGamePause = game1");
    docent.Type("Game 1: Stop");
    // The leading backslash and n anchor the match to the start of a line in the box.
    docent.WaitFor("\\ngame:gameID=game1,option=stop");
    docent.Type("Clear console");
    docent.WaitFor(screen => screen.EndsWith("box: game-server.example\\ndocent"), "cleared console");
  }
}

public class Launcher
{
  [Fact]
  public void ShowsItsGamesAndOpensTheOneTheDocentLoads()
  {
    int port = App.FreePort();
    using App server = App.Server(port);
    using App launcher = App.Script(port, "RenbedorLauncher");
    launcher.WaitFor(screen => screen.Contains("button: Renbedor Duck Hunt") && screen.Contains("button: Renbedor Mario Kart"), "tiles");
    using App docent = App.Script(port, "RenbedorDocent");
    docent.WaitFor("background: green");
    docent.Type("Game 1: Start");
    docent.WaitFor("\\ngame:gameID=game1");
    docent.Type("Game 2: Start");
    launcher.WaitFor("OnGameLoad = game1");
    // The StartsWith check limits the match to screen entries, since log lines also lack the
    // title.
    launcher.WaitFor(screen => screen.StartsWith("screen") && !screen.Contains("Renbedor Duck Hunt"), "hidden tiles");
    Assert.Equal("log: OpenURL: game2://", launcher.WaitFor(entry => entry.StartsWith("log: OpenURL"), "opened game"));
  }

  [Fact]
  public void IgnoresAnUnknownOptionAndLogsAnInvalidGameId()
  {
    int port = App.FreePort();
    using App server = App.Server(port);
    using App launcher = App.Script(port, "RenbedorLauncher");
    launcher.WaitFor("button: Renbedor Duck Hunt");
    using TcpClient docent = new TcpClient("127.0.0.1", port);
    StreamWriter commands = new StreamWriter(docent.GetStream()) { AutoFlush = true };
    commands.WriteLine("docent");
    commands.WriteLine("launcher\tgame:gameID=game1,option=rewind");
    commands.WriteLine("launcher\tgame:gameID=1game");
    // The first launcher log is for "1game", which shows that the unknown option "rewind" raised
    // no handler.
    Assert.Equal("log: RenbedorLauncher : OnGameLoad = 1game", launcher.WaitFor(entry => entry.StartsWith("log: RenbedorLauncher :"), "launcher log"));
    launcher.WaitFor("RenbedorLauncher : invalid game ID = 1game");
  }
}

public class DemoGame
{
  [Fact]
  public void FollowsTheDocentsCommandsWithItsControllers()
  {
    int port = App.FreePort();
    using App server = App.Server(port);
    using App launcher = App.Script(port, "RenbedorLauncher");
    using App docent = App.Script(port, "RenbedorDocent");
    using App game = App.Script(port, "RenbedorDemo", "--app", "game1");
    using App phone = App.Script(port, "RenbedorControllerGame2");
    docent.WaitFor("From Server: registered");
    game.WaitFor("button: game1");
    phone.WaitFor("button: ready");
    phone.Type("ready");
    game.WaitFor(" [black]");
    docent.Type("Game 1: Restart");
    game.WaitFor("button: Game Started");
    phone.WaitFor("From Server: gameStart:gameID=game1");
    docent.Type("Game 1: Pause");
    game.WaitFor("button: Game Paused");
    phone.WaitFor("background: gray");
    // The second Pause resumes the game, because ServerConnection toggles `gamePaused`.
    docent.Type("Game 1: Pause");
    game.WaitFor(screen => screen.StartsWith("screen") && !screen.Contains("Game Paused"), "resumed game");
    phone.WaitFor("background: blue");
    docent.Type("Game 1: Stop");
    // Stop ends the game process; Exited waits up to 30 seconds for that.
    Assert.True(game.Exited());
    phone.WaitFor("LoadLevel: RenbedorIntermediate");
    // The game's leaving can turn the phone magenta in the same frame as gameEnd's yellow.
    string ended = phone.WaitFor("From Server: gameEnd");
    Assert.True(ended.Contains("background: yellow") || ended.Contains("background: magenta"), ended);
  }
}

public class PlayerCubes
{
  [Fact]
  public void ACubeFollowsItsControllersTiltToTheEdge()
  {
    int port = App.FreePort();
    using App server = App.Server(port);
    using App game = App.Script(port, "RenbedorDemo", "--app", "game1");
    using App phone = App.Script(port, "RenbedorControllerGame1");
    game.WaitFor("object: playerCube(Clone) (0.0, 0.0, 0.0)");
    phone.Type("tilt 1 0 0");
    // Tilting along x moves the cube until the game's screen shows it at x 5.0.
    game.WaitFor("object: playerCube(Clone) (5.0, 0.0, 0.0)");
  }
}
