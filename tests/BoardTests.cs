/*
 * Exercises the program board through the commands a player would give. Each test opens a fresh
 * level with Game.Level, which resets PlayerPrefs and opens the board. It then builds or edits the
 * program with Place, Program, Move and Argue. Last, it reads the result back from the scene as
 * line texts, line numbers, console messages, alpha values and scales. All tests share one scene,
 * so the assembly runs them one at a time.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BoardTests
{
    /// <summary>
    /// Zero-based index into ActiveControlsContent, so Line(0) is the line the board numbers 1.
    /// </summary>
    static Transform Line(int line) => Game.Content.GetChild(line);

    /// <summary>
    /// Gives the control block on that line as the "#" plus instance-id string that Player commands
    /// accept as a drag source or drop target.
    /// </summary>
    static string ControlOf(int line) => Game.Id(Line(line).GetComponentInChildren<ActiveControlDraggable>());

    /// <summary>
    /// Texts come in hierarchy order, so the sidebar assertions also check the order of the
    /// entries.
    /// </summary>
    static string[] Texts(string parent) => GameObject.Find(parent).GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).ToArray();

    [Fact]
    public void TheBoardOpensAndCloses()
    {
        // Game.Level already clicked OpenControlboardButton. The wait lets the panels finish
        // sliding, and precision 1 compares x rounded to one decimal.
        Player player = Game.Level(2);
        player.Wait(0.5f);
        Assert.Equal(-456, GameObject.Find("Panels").transform.localPosition.x, 1);
        Assert.False(Game.Shown("OpenControlboardButton"));

        player.Run("click CloseControlboardButton");
        player.Wait(0.5f);
        Assert.Equal(1500, GameObject.Find("Panels").transform.localPosition.x, 1);
        Assert.True(Game.Shown("OpenControlboardButton"));
    }

    [Fact]
    public void TheSidebarOffersWhatTheLevelAllowsAndPulsesWhatIsNew()
    {
        Player player = Game.Level(5);
        Assert.Equal(new[] { "Action", "GoTo", "If", "Else", "MPI_Init", "MPI_Comm_rank", "MPI_Finalize", "MPI_Send", "MPI_Recv" }, Texts("ControlsContent"));
        Assert.Equal(new[] { "==", "!=", "<", ">", "<=", ">=", "%", "AND", "OR" }, Texts("OperatorsContent"));
        Assert.Equal(new[] { "Rank", "Rank + 1", "Rank - 1" }, Texts("VariablesContent"));
        Assert.Equal(new[] { "Crate", "Platform", "Button", "Inverter", "Transformer" }, Texts("ObjectsContent"));
        Assert.Equal(new[] { "0", "1", "2", "3" }, Texts("IntegersContent"));

        // After 0.3 s, MPI_Send and Rank + 1 are expected mid-pulse, off scale 1, while Action
        // stays at 1. Target returns the label, so its parent is the block that scales.
        player.Wait(0.3f);
        Assert.NotEqual(1, Player.Target("ControlsContent/\"MPI_Send\"").transform.parent.localScale.x);
        Assert.NotEqual(1, Player.Target("VariablesContent/\"Rank + 1\"").transform.parent.localScale.x);
        Assert.Equal(1, Player.Target("ControlsContent/\"Action\"").transform.parent.localScale.x);
    }

    [Fact]
    public void HoveringABlockForASecondShowsItsDescriptionAndParameter()
    {
        Player player = Game.Level(5);
        // At 0.5 s the description is still hidden and by 1.1 s it shows, so the hover delay lies
        // between those times. Hovering anything else hides it at once.
        player.Run("hover Sidebar/\"MPI_Send\"");
        player.Wait(0.5f);
        Assert.False(Game.Shown("ControlDescription"));
        player.Wait(0.6f);
        Assert.Equal("Sends the held item to another worker, which must call MPI_Recv.", Player.Target("ControlDescription/Description").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("Parameter: The rank of the receiving worker.", Player.Target("ControlDescription/Parameter").GetComponent<TextMeshProUGUI>().text);

        player.Run("hover PlayButton");
        Assert.False(Game.Shown("ControlDescription"));
    }

    [Fact]
    public void ControlsGoWhereTheyAreDroppedWithLineNumbersAndSingleOnesGreyOut()
    {
        Player player = Game.Level(3);
        player.Place("MPI_Init");
        player.Place("Action");
        // Dropping onto a line inserts before it: MPI_Finalize takes index 1 and pushes Action
        // down to index 2.
        player.Place("MPI_Finalize", Game.Id(Line(1)));
        Assert.Equal(new[] { "MPI_Init", "MPI_Finalize", "Action" }, Game.Lines());
        Assert.Equal(new[] { "1", "2", "3" }, Texts("CodeLines"));

        // MPI_Init is single-use: once placed, its sidebar block drops to alpha 0.5 and a second
        // drop adds no line.
        Image sidebarInit = Player.Target("ControlsContent/\"MPI_Init\"").transform.parent.GetComponent<Image>();
        Assert.Equal(0.5f, sidebarInit.color.a);
        player.Place("MPI_Init");
        Assert.Equal(3, Game.Lines().Count);

        player.Move(ControlOf(0), "Sidebar");
        Assert.Equal(new[] { "MPI_Finalize", "Action" }, Game.Lines());
        Assert.Equal(1, sidebarInit.color.a);
        Assert.Equal(new[] { "1", "2" }, Texts("CodeLines"));
    }

    [Fact]
    public void PlacedControlsMoveAndAreDeletedWithTheirArgumentsEndAndCurve()
    {
        Player player = Game.Level(4);
        player.Program("Action Crate", "GoTo Button", "If Rank == 0", "Action Platform", "End");
        player.Move(ControlOf(1), Game.Id(Line(0)));
        Assert.Equal(new[] { "GoTo Button", "Action Crate", "If Rank == 0", "Action Platform", "End" }, Game.Lines());

        // Holds Action Crate over the sidebar by hand. No Temp placeholder line appears, either at
        // once or a frame later, and a TrashCan group becomes visible.
        player.Run("drag " + ControlOf(1));
        player.Run("over Sidebar");
        Assert.Null(Game.Content.Find("Temp"));
        player.Frames(1);
        Assert.Null(Game.Content.Find("Temp"));
        Assert.True(Line(0).parent.parent.GetComponentsInChildren<CanvasGroup>().Concat(GameObject.Find("ControlBoard").GetComponentsInChildren<CanvasGroup>()).Any(g => g.name == "TrashCan" && g.alpha > 0));
        player.Run("drop");
        // The drop deletes the line together with its Crate argument.
        Assert.Equal(new[] { "GoTo Button", "If Rank == 0", "Action Platform", "End" }, Game.Lines());
        Assert.DoesNotContain(Object.FindObjectsOfType<ArgumentDraggable>(), a => a.argument.name == "Crate" && a is ActiveArgumentDraggable);

        // Deleting the If also removes its End and its curve, but Action Platform from its body
        // stays as a plain line.
        player.Move(ControlOf(1), "Sidebar");
        Assert.Equal(new[] { "GoTo Button", "Action Platform" }, Game.Lines());
        Assert.Empty(Object.FindObjectsOfType<BezierCurve>());
    }

    [Fact]
    public void IfGetsAnEndAndACurveIndentsItsBodyAndReportsMisplacedEndAndElse()
    {
        Player player = Game.Level(4);
        player.Program("If Rank == 0", "Action Crate", "End");
        Assert.Equal(new[] { "If Rank == 0", "Action Crate", "End" }, Game.Lines());
        // One If gives one curve with 15 child objects, and only the body line gets a Tab indent.
        Assert.Equal(15, Object.FindObjectsOfType<BezierCurve>().Single().transform.childCount);
        Assert.NotNull(Line(1).Find("Tab"));
        Assert.Null(Line(0).Find("Tab"));

        player.Move(ControlOf(2), Game.Id(Line(0)));
        Assert.Equal(new[] { "CompilerError: The 'End' control must be under an 'If' control." }, Game.Console());
        player.Move(ControlOf(0), "ActiveControlsScrollPanel");
        Assert.Empty(Game.Console());

        // Else inserted before Action Crate brings its own End, so the If has no End ahead of the
        // Else.
        player.Place("Else", Game.Id(Line(1)));
        Assert.Equal(new[] { "CompilerError: Must have an 'End' control before 'Else' control." }, Game.Console());
        // Moving the Else to the end leaves its End right after the If, which orphans the If's
        // first End. Moving that End after the Else gives If, body, End, Else, End and clears the
        // error.
        player.Move(ControlOf(1), "ActiveControlsScrollPanel");
        Assert.Equal(new[] { "CompilerError: The 'End' control must be under an 'If' control." }, Game.Console());
        player.Move(ControlOf(1), "ActiveControlsScrollPanel");
        Assert.Empty(Game.Console());
        Assert.Equal(new[] { "If Rank == 0", "Action Crate", "End", "Else", "End" }, Game.Lines());
    }

    [Fact]
    public void ArgumentsDropIntoControlsMoveOutAndWrongOnesStopPlay()
    {
        Player player = Game.Level(4);
        player.Program("Action Crate", "GoTo");
        player.Move(Game.Id(Line(0).GetComponentInChildren<ArgumentDraggable>()), Game.Id(Line(1)) + "/TempArgument");
        Assert.Equal(new[] { "Action", "GoTo Crate" }, Game.Lines());

        player.Argue(0, "Rank");
        Assert.Equal(new[] { "CompilerError: Invalid argument inserted in 'Action'" }, Game.Console());
        // Play is refused while a compiler error is listed: the console asks for a fix, and a
        // second later worker 0's model is still at the origin.
        player.Run("click PlayButton");
        Assert.Contains("Fix compiler errors before starting", Game.Console());
        player.Wait(1);
        Assert.Equal(Vector3.zero, Game.Worker(0).transform.Find("Model").localPosition);

        player.Move(Game.Id(Line(0).GetComponentInChildren<ArgumentDraggable>()), "Sidebar");
        Assert.Equal(new[] { "Action", "GoTo Crate" }, Game.Lines());
        Assert.Empty(Game.Console());
    }

    [Theory]
    [InlineData("If Rank == 0", null)]
    [InlineData("If Rank % 2 == 0 AND Rank < 3", null)]
    [InlineData("If 1 >= Rank OR Rank == 3", null)]
    [InlineData("If == Rank", "A variable or an integer was expected in the if control, but got BoolOperator")]
    [InlineData("If Rank 0", "An operator was expected in the if control, but got Integer")]
    [InlineData("If Rank == Crate", "A variable or an integer was expected in the if control, but got Object")]
    [InlineData("If Rank == 0 Rank", "An 'OR' operator or an 'AND' operator was expected in the if control, but got Rank")]
    [InlineData("If Rank % 2 AND", "An 'OR' operator or an 'AND' operator was expected in the if control, but got AND")]
    [InlineData("If Rank % 2 == 0 1", "An 'OR' operator or an 'AND' operator was expected in the if control, but got 1")]
    public void TheIfConditionIsCheckedInOrder(string condition, string error)
    {
        // Program places the If, adds one argument per word and lets the If bring its End. For
        // example, "If Rank 0" fails at the 0, because an operator must follow a variable.
        Player player = Game.Level(4);
        player.Program(condition);
        Assert.Equal(error == null ? new string[0] : new[] { "CompilerError: " + error }, Game.Console());
    }
}
