/*
 * Plays whole levels to check winning and its rewards, the rule that workers must finalize, the C
 * view of the program and the tutorials. Results are read from three places. The first is the
 * LevelCompleted panel. The second is PlayerPrefs, where "Level N" holds the best time and
 * "LevelNStars" the stars. The third is the active scene's build index, which equals the level
 * number in these tests.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// Reads a named text from the instantiated LevelCompleted panel.
    /// </summary>
    static string Text(string name) => Utility.FindText(GameObject.Find("LevelCompleted(Clone)"), name).text;

    /// <summary>
    /// Counts Image components under Stars; the tests read that count as the stars shown.
    /// </summary>
    static int FilledStars() => GameObject.Find("Stars").GetComponentsInChildren<Image>().Length;

    [Fact]
    public void WinningShowsRunTimeHighScoreAndStarsAndUnlocksTheNextLevel()
    {
        Player player = Game.Level(1);
        player.Program("Action Crate", "Action Platform", "Action Button");
        player.Play(12);

        Assert.StartsWith("Your program completed the level in:", Text("RunTime"));
        // The high score line shows the saved best time with one decimal.
        float seconds = PlayerPrefs.GetFloat("Level 1");
        Assert.Equal($"Level high score: {seconds:F1} seconds", Text("Highscore"));
        Assert.Equal(3, FilledStars());
        Assert.Equal(3, PlayerPrefs.GetInt("Level1Stars"));
        player.Run("click CCodeButton");
        Assert.Contains("Action</color>(<color=lightblue>crate</color>);", GameObject.Find("CodeText").GetComponent<TextMeshProUGUI>().text);
        player.Run("click CloseButton");
        player.Run("click PlayAgainButton");
        player.Wait(0.5f);
        Assert.False(Game.Shown("LevelCompleted"));

        // Escape, then MainMenuButton, leads back to the level selector. There the first level
        // shows three Filled images, and the unlocked level 2 loads as build index 2.
        player.Run("key Escape");
        player.Run("click MainMenuButton");
        player.Wait(2);
        player.Run("click StartButton");
        player.Wait(1);
        Transform levels = GameObject.Find("Levels").transform;
        Assert.Equal(3, levels.GetChild(0).GetComponentsInChildren<Image>().Count(i => i.name == "Filled"));
        player.Run("click \"2\"");
        player.Wait(3);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void StarsFollowTheThresholdsAndOnlyABetterTimeBecomesTheHighScore()
    {
        Player player = Game.Level(1);
        // Seeds a best time of 3 s with three stars, then moves the run's start 40 s earlier so
        // the win takes over 40 s. The saved time stays 3, one star is shown, and the stored stars
        // keep the earlier 3.
        PlayerPrefs.SetFloat("Level 1", 3);
        PlayerPrefs.SetInt("Level1Stars", 3);
        player.Program("Action Crate", "Action Platform", "Action Button");
        player.Run("click PlayButton");
        GameHandler._instance.timeStartedPlayLevel -= 40;
        player.Wait(12);

        Assert.Equal("Level high score: 3.0 seconds", Text("Highscore"));
        Assert.Equal(3, PlayerPrefs.GetFloat("Level 1"));
        Assert.Equal(1, FilledStars());
        Assert.Equal(3, PlayerPrefs.GetInt("Level1Stars"));
    }

    [Fact]
    public void FromLevelThreeTheWinWaitsForEveryWorkerToFinalize()
    {
        Player player = Game.Level(3);
        // Without MPI_Finalize, no win shows after twelve seconds.
        player.Program("MPI_Init", "MPI_Comm_rank", "If Rank == 0", "Action Crate", "Action Platform", "Action Button", "End");
        player.Play(12);
        Assert.False(Game.Shown("LevelCompleted"));

        // With MPI_Finalize appended after the If block, the next run wins, and NextLevelButton
        // loads build index 4.
        player.Run("click PlayButton");
        player.Program("MPI_Finalize");
        player.Play(12);
        Assert.True(Game.Shown("LevelCompleted"));
        player.Run("click NextLevelButton");
        player.Wait(2);
        Assert.Equal(4, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void LevelsNineAndTenAreWonOnTheFirstPlayByAssemblingWithTheDroppedPart()
    {
        // Each level is opened fresh and must win with this same program and an empty console
        // after 40 seconds.
        foreach (int level in new[] { 9, 10 })
        {
            Player player = Game.Level(level);
            player.Program("MPI_Init", "MPI_Comm_rank", "Action Crate", "Action Platform", "Action Button", "If Rank == 0", "Action Cube", "End", "MPI_Scatter 0",
                "Disassemble", "If Rank % 2 == 1", "Action Inverter", "End", "Assemble Part", "Action Platform", "Action Button", "MPI_Finalize");
            player.Play(40);
            Assert.Empty(Game.Console());
            Assert.True(Game.Shown("LevelCompleted"));
        }
    }

    [Fact]
    public void TheCodeViewShowsTheLastRunAsCWithMPICalls()
    {
        Player player = Game.Level(4);
        player.Program("MPI_Init", "MPI_Comm_rank", "If Rank == 0", "Action Crate", "End", "Else", "GoTo Button", "End", "MPI_Finalize");
        player.Play(1);
        player.Run("key C");

        string code = GameObject.Find("CodeText").GetComponent<TextMeshProUGUI>().text;
        // Strips rich-text tags to match the C as plain text. Each control becomes one indented
        // call, and each If or Else body gets braces with a blank line before the closing one.
        string plain = System.Text.RegularExpressions.Regex.Replace(code, "<[^>]*>", "");
        Assert.Contains("int rank;", plain);
        Assert.Contains("\tMPI_Init(&argc, &argv);\n\tMPI_Comm_rank(MPI_COMM_WORLD, &rank);\n\tif(rank == 0)\n\t{\n\t\tAction(crate);\n\n\t}\n\telse\n\t{\n\t\tGoTo(button);\n\n\t}\n\tMPI_Finalize();", plain);
        player.Run("click CloseButton");
        player.Wait(0.5f);
        Assert.False(Game.Shown("MPICode"));
    }

    [Theory]
    [InlineData("MPI_Bcast", "MPI_Bcast(pickedUpObject, 1, MPI_INT, 0, MPI_COMM_WORLD);")]
    [InlineData("MPI_Recv", "MPI_Recv(pickedUpObject, 1, MPI_INT, 0, 0, MPI_COMM_WORLD, MPI_STATUS_IGNORE);")]
    [InlineData("MPI_Gather", "MPI_Gather(pickedUpObject, 1, MPI_INT, pickedUpObject, 1, MPI_INT, 0, MPI_COMM_WORLD);")]
    [InlineData("MPI_Sendrecv", "MPI_Sendrecv(pickedUpObject, 1, MPI_INT, 0, 0, pickedUpObject, 1, MPI_INT, 0, 0, MPI_COMM_WORLD, MPI_STATUS_IGNORE);")]
    public void MPICallsGetTheirArgumentsAtTheirPlaceInTheC(string name, string call)
    {
        Game.Start();
        // Builds the control straight from the controls JSON resource, without the board. The same
        // integer argument 0 fills each of its maxParameters slots, so the expected call shows
        // where arguments land among the fixed MPI parameters.
        Control control = new Control(JsonUtility.FromJson<ControlsWrapper>(Resources.Load<TextAsset>("controls").text).controls.Single(c => c.Name == name));
        control.arguments.AddRange(Enumerable.Repeat(new Argument { name = "0", argumentType = Argument.ArgumentType.Integer }, control.maxParameters));
        string code = System.Text.RegularExpressions.Regex.Replace(ConvertToCode.StartConvert(new[] { control }), "<[^>]*>", "");
        Assert.Contains("\t" + call + "\n", code);
    }

    [Fact]
    public void LevelOneTutorialAdvancesOnTheUsersActionsAndCloses()
    {
        // Passing false keeps the tutorial open and the board closed.
        Player player = Game.Level(1, false);
        Assert.True(Game.Shown("Window0"));
        player.Run("click OpenControlboardButton");
        Assert.True(Game.Shown("Window1"));
        player.Wait(1);
        Assert.Equal(new[] { "Crate" }, GameObject.Find("ArgumentsContent").GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));
        // Each user step moves the tutorial on: opening the board, placing Action Crate, playing,
        // then pressing PlayButton again.
        player.Program("Action Crate");
        Assert.True(Game.Shown("Window3"));
        player.Play(4);
        Assert.True(Game.Shown("Window4"));
        player.Run("click PlayButton");
        Assert.True(Game.Shown("Window5"));

        // LeftButton goes back one window and Window4's last button forward again. Closing from
        // Window5 removes the tutorial and leaves five entries in ObjectsContent.
        player.Run("click Window5/LeftButton");
        Assert.True(Game.Shown("Window4"));
        player.Run($"click {Game.Id(GameObject.Find("Window4").GetComponentsInChildren<Button>().Last())}");
        Assert.True(Game.Shown("Window5"));
        player.Run("click Window5/Close");
        Assert.False(Game.Shown("Tutorial"));
        Assert.Equal(5, GameObject.Find("ObjectsContent").transform.childCount);
    }

    [Fact]
    public void LevelThreeTutorialMovesOnWhenARunCannotFindTheCrate()
    {
        Player player = Game.Level(3, false);
        player.Run("click OpenControlboardButton");
        player.Program("Action Crate");
        Assert.True(Game.Shown("Window0"));
        // The run logs a NullReference line for the missing crate, and the tutorial moves to
        // Window1.
        player.Play(4);
        Assert.Contains("NullReference (1): Can't find object Crate.", Game.Console());
        Assert.True(Game.Shown("Window1"));
    }

    [Theory]
    [InlineData(4, "", 1)]
    [InlineData(6, "MPI_Bcast", 1)]
    public void EachTutorialOpensItsFirstWindowAndAdvancesOnItsAction(int level, string block, int window)
    {
        // Level 4 advances on opening the board alone, while level 6 also needs MPI_Bcast placed.
        Player player = Game.Level(level, false);
        Assert.True(Game.Shown("Window0"));
        player.Run("click OpenControlboardButton");
        if (block != "") player.Program(block);
        Assert.True(Game.Shown("Window" + window));
        player.Run($"click Window{window}/Close");
        Assert.False(Game.Shown("Tutorial"));
    }
}
