using UnityEngine;
using Xunit;

// The engine stand-in's state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>Starts the program and enters the game from the menu, as a player would.</summary>
    static void NewGame()
    {
        Program.Start(7);
        Program.Run("play");
    }

    [Fact]
    public void Timer_CountsMinutesAndSeconds()
    {
        NewGame();
        Scenes.player.defense = 100000; // no contact hurts, so the player lives through the minute
        Program.Run("wait 65.5");
        Assert.Equal("1:5", Scenes.controler.timer.text);
    }
}
