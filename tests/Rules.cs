/*
 * Xunit tests check four behaviours: event text parsing and formatting, clamping of a player's
 * cube to the play area, loading key bindings from the working directory, and saving and reloading
 * a game's scores.
 */
using System;
using System.IO;
using Renbedor;
using UnityEngine;
using Xunit;

public class EventText
{
  [Fact]
  public void ReadsAndWritesNameAndAttributesInOrder()
  {
    // The attribute "broken" has no '=', so it is dropped from both attributes and output, while
    // "url" keeps everything after its first '='.
    RenbedorEvent evt = RenbedorEvent.FromString("game:gameID=game1,option=pause,broken,url=a=b");
    Assert.Equal("game", evt.name);
    Assert.Equal(new[] { "gameID", "option", "url" }, evt.attributes.Keys);
    Assert.Equal("a=b", evt.attributes["url"]);
    Assert.Equal("game:gameID=game1,option=pause,url=a=b", evt.ToString());
    Assert.Equal("registered", RenbedorEvent.FromString("registered").ToString());
  }
}

public class PlayArea
{
  static Player PlayerAt(float x, float y, float z)
  {
    // A main camera is created only when none exists, so later calls reuse it.
    if (Camera.main == null) new GameObject("Main Camera").AddComponent<Camera>();
    Player player = new Player(1, "ann");
    player.cube = new GameObject("cube");
    player.cube.transform.position = new Vector3(x, y, z);
    return player;
  }

  [Fact]
  public void ACubeIsPulledBackToEachBoundAndLeavesItAgain()
  {
    Player player = PlayerAt(4.98f, -2.98f, -4.98f);
    // Two frames push each axis past 5, -3 and -5, and the position stays at exactly those bounds.
    for (int frame = 0; frame < 2; frame++)
    {
      player.OnAccelerateX(1f);
      player.OnAccelerateY(-1f);
      player.OnAccelerateZ(-1f);
    }
    Assert.Equal(new Vector3(5, -3, -5), player.cube.transform.position);
    // Moving z inward gives -5 to -4.95, while a null X input leaves x at 5.
    player.OnAccelerateZ(1f);
    player.OnAccelerateX(null);
    Assert.Equal(new Vector3(5, -3, -4.95f), player.cube.transform.position);
  }
}

public class DataFiles : IDisposable
{
  /// <summary>
  /// Xunit builds a new instance for each test, so each test gets its own temporary directory.
  /// </summary>
  readonly string empty = Directory.CreateTempSubdirectory().FullName;

  /// <summary>
  /// The working directory is moved back to App.Root before deletion, because tests may leave the
  /// temporary directory current.
  /// </summary>
  public void Dispose() { Directory.SetCurrentDirectory(App.Root); Directory.Delete(empty, true); }

  [Fact]
  public void KeyBindingsMapABoundKeyToItsActionAndAnyOtherToNone()
  {
    Directory.SetCurrentDirectory(App.Root);
    Assert.True(KeyBindings.createBindings());
    Assert.Equal("jump", KeyBindings.getKeyBinding(UnityEngine.Event.KeyboardEvent("space")));
    Assert.Equal("none", KeyBindings.getKeyBinding(UnityEngine.Event.KeyboardEvent("x")));
    // With no bindings file present, createBindings still succeeds and leaves the map empty.
    Directory.SetCurrentDirectory(empty);
    Assert.True(KeyBindings.createBindings());
    Assert.Empty(KeyBindings.keyBindings);
  }

  [Fact]
  public void AScoreboardLoadsAddsUpdatesAndSavesAGamesScores()
  {
    Directory.SetCurrentDirectory(empty);
    Scoreboard first = new Scoreboard("Test Game");
    Assert.Empty(first.scoresList);
    first.Destroy();
    // Destroy saves the scores to "testgame", derived from "Test Game".
    Assert.True(File.Exists("testgame"));
    File.WriteAllText("testgame", "<scores><score name=\"ann\" score=\"10\" datetime=\"5\" /></scores>");
    Scoreboard scoreboard = new Scoreboard("Test Game");
    Player bob = new Player(7, "bob");
    bob.score = 20;
    scoreboard.addPlayerScore(bob);
    bob.score = 30;
    scoreboard.updatePlayerScore(bob);
    scoreboard.Destroy();
    Scoreboard saved = new Scoreboard("Test Game");
    // The loaded entry stays first, and bob appears once with 30, so the update replaced his 20.
    Assert.Equal(new[] { "ann 10", "bob 30" }, saved.scoresList.ConvertAll(score => score.playerName + " " + score.score));
  }
}
