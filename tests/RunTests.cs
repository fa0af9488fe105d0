/*
 * Runs block programs on levels with four workers, ranked 0 to 3, and checks what each worker
 * holds, where its model stands and the lines written to the game console. Player.Program places
 * blocks from strings made of a block name and its arguments, and Play runs them for a given time.
 * Clicking PlayButton during a run stops it and resets the level, so several tests run twice.
 * Console errors read as a kind, the worker's rank in parentheses and a message, and a runtime
 * error sets timeScale to 0. The MPI tests cover init, rank, point-to-point and collective blocks
 * and the hand checks each one makes.
 */
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using Xunit;

public class RunTests
{
    /// <summary>
    /// Worker ranks on the four-worker levels; Holding and the per-worker assertions iterate over
    /// them.
    /// </summary>
    static readonly int[] ranks = { 0, 1, 2, 3 };

    /// <summary>
    /// Item names in rank order with null for empty hands, so new string[4] means no worker holds
    /// anything.
    /// </summary>
    static string[] Holding() => ranks.Select(Game.Holds).ToArray();

    /// <summary>
    /// Workers move through their child named Model; after a stop its local position is back at
    /// zero.
    /// </summary>
    static Transform Model(int rank) => Game.Worker(rank).transform.Find("Model");

    [Fact]
    public void PlayRunsEveryWorkerAndStopPutsAllBackForTheSameSecondRun()
    {
        Player player = Game.Level(1);
        player.Program("Action Crate");
        player.Play(4);
        Assert.Equal(new[] { "Crate", "Crate", "Crate", "Crate" }, Holding());
        Assert.NotEqual(Vector3.zero, Model(2).localPosition);

        // Pressing play while running stops the run: hands empty, models at local zero and all
        // four pickups back, so the second run gives the same result.
        player.Run("click PlayButton");
        Assert.Equal(new string[4], Holding());
        Assert.All(ranks, r => Assert.Equal(Vector3.zero, Model(r).localPosition));
        Assert.Equal(4, Object.FindObjectsOfType<InteractablePickup>().Length);
        player.Play(4);
        Assert.Equal(new[] { "Crate", "Crate", "Crate", "Crate" }, Holding());
    }

    [Fact]
    public void PauseStopsTimeAndFastForwardSpeedsItUp()
    {
        Player player = Game.Level(1);
        // Pause toggles timeScale between 0 and 1, and fast forward sets 1.5.
        player.Run("click PauseButton");
        Assert.Equal(0, Time.timeScale);
        player.Run("click PauseButton");
        Assert.Equal(1, Time.timeScale);
        player.Run("click FastForwardButton");
        Assert.Equal(1.5f, Time.timeScale);
    }

    [Fact]
    public void ARuntimeErrorIsPrintedWithTheRankAndPauses()
    {
        Player player = Game.Level(1);
        player.Program("Action Platform");
        player.Play(4);
        Assert.Contains("RuntimeError (2): Can't place on platform; does not have an item picked up.", Game.Console());
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void ActionPicksUpAnItemAndFullHandsAreAnError()
    {
        Player player = Game.Level(2);
        // The second action fails because hands are full; the error kind is NullReference, and the
        // crate stays held even after pausing and waiting.
        player.Program("Action Crate", "Action Key");
        player.Play(10);
        Assert.Equal("Crate", Game.Holds(0));
        Assert.Contains("NullReference (0): Can't pick up object: already have an item picked up.", Game.Console());
        player.Run("click PauseButton");
        player.Wait(2);
        Assert.Equal("Crate", Game.Holds(0));
    }

    /// <summary>
    /// Each row sets up one refusal: level 2's platform is disabled until a key is used, the
    /// inverter changes the crate's colour, a scattered cube is only a chunk, and a received crate
    /// lands on a platform rank 0 already filled.
    /// </summary>
    [Theory]
    [InlineData(2, "Action Crate|Action Platform", "Can't place on platform; platform is disabled.")]
    [InlineData(1, "Action Crate|Action Inverter|Action Platform", "Can't place on platform; is not the same color.")]
    [InlineData(7, "MPI_Init|MPI_Comm_rank|If Rank_==_0|Action Cube|End|MPI_Scatter 0|Action Platform", "Can't place on platform; object is a chunk of an object.")]
    [InlineData(5, "MPI_Init|MPI_Comm_rank|Action Crate|If Rank == 1|MPI_Send 0|End|If Rank == 0|Action Platform|MPI_Recv 1|Action Platform|End", "Can't place on platform; already an object on platform.")]
    public void APlatformRefusesWhatItCannotTake(int level, string program, string error)
    {
        Player player = Game.Level(level);
        // After splitting, the token "Rank_==_0" is rewritten to the spaced condition "Rank == 0".
        player.Program(program.Split('|').Select(b => b.Replace("Rank_==_0", "Rank == 0")).ToArray());
        player.Play(20);
        // Only the end of each line is matched, so the kind and rank prefix are not checked here.
        Assert.Contains(Game.Console(), line => line.EndsWith(error));
    }

    [Fact]
    public void AKeyUnlocksTheDisabledPlatformAndLevelTwoIsWonWithoutMPI()
    {
        Player player = Game.Level(2);
        // Key first unlocks the platform, then the crate goes on it and the button ends the level;
        // an empty console proves no block failed.
        player.Program("Action Key", "Action Platform", "Action Crate", "Action Platform", "Action Button");
        player.Play(20);
        Assert.Empty(Game.Console());
        Assert.True(Game.Shown("LevelCompleted"));
    }

    /// <summary>
    /// Each row holds a crate first; from the rows, one inverter gives Orange, two give Blue again,
    /// and the transformer gives White.
    /// </summary>
    [Theory]
    [InlineData("Action Inverter", "Orange")]
    [InlineData("Action Transformer", "White")]
    [InlineData("Action Inverter|Action Inverter", "Blue")]
    public void TheInverterAndTheTransformerChangeTheHeldItemsColour(string blocks, string color)
    {
        Player player = Game.Level(1);
        player.Program(blocks.Split('|').Prepend("Action Crate").ToArray());
        player.Play(28);
        Assert.Equal(color, Game.Worker(1).PickedUpObject.color);
    }

    [Fact]
    public void GoToWalksToTheObject()
    {
        Player player = Game.Level(2);
        player.Program("GoTo Button");
        player.Play(5);
        // After walking, the model stands within 0.1 of the offset (2, 0, -1) from the worker's
        // root, and GoTo picks nothing up.
        Assert.True(Vector3.Distance(Model(3).position, Game.Worker(3).transform.position + new Vector3(2, 0, -1)) <= 0.1f);
        Assert.Null(Game.Holds(3));
    }

    [Fact]
    public void DisassembleDropsAPartThatAssemblesOnlyWithItsColour()
    {
        Player player = Game.Level(9);
        // Rank 0 takes the cube, scatter splits it, and each worker disassembles its chunk and
        // tries to assemble with a part.
        player.Program("MPI_Init", "MPI_Comm_rank", "If Rank == 0", "Action Cube", "End", "MPI_Scatter 0", "Disassemble", "Assemble Part");
        player.Play(12);
        // A local scale of 0.125 is an eighth of the whole cube's size.
        Assert.Equal(0.125f, Game.Worker(2).PickedUpObject.transform.localScale.x, 3);
        Assert.Contains("NullReference (1): Can't assemble object part(Clone), parts does not have the same color.", Game.Console());
        Assert.Equal("Orange", Game.Worker(1).PickedUpObject.color);
        // Worker 1's orange item does not match the blue part, so the assembly fails and the blue
        // part is left unparented in the scene.
        Assert.Contains(Object.FindObjectsOfType<InteractablePickup>(), p => p.Name == "part" && p.color == "Blue" && p.transform.parent == null);
    }

    /// <summary>
    /// Disassembling needs a held item that has parts, and assembling needs a part of the same
    /// colour.
    /// </summary>
    [Theory]
    [InlineData("Action Crate|Disassemble", "NullReference (0): Can't disassemble object Crate, doesn't have any parts to disassemble.")]
    [InlineData("Disassemble", "RuntimeError (0): Does not have an item picked up.")]
    [InlineData("MPI_Init|MPI_Comm_rank|If Rank == 0|Action Cube|End|MPI_Scatter 0|Disassemble|Assemble Platform", "NullReference (0): Can't assemble object part(Clone), parts does not have the same color.")]
    public void OnlyAHeldCubeIsDisassembledAndOnlyWithAPart(string program, string error)
    {
        Player player = Game.Level(9);
        player.Program(program.Split('|'));
        player.Play(10);
        Assert.Contains(error, Game.Console());
    }

    /// <summary>
    /// Every rank evaluates the condition; those where it holds pick a crate, the rest take the
    /// Else branch to the button and then fail on the platform. For "Rank % 2 == 0" ranks 0 and 2
    /// place crates while 1 and 3 log the error.
    /// </summary>
    [Theory]
    [InlineData("Rank == 0", new[] { 0 })]
    [InlineData("Rank % 2 == 0", new[] { 0, 2 })]
    [InlineData("Rank < 2 AND Rank != 0", new[] { 1 })]
    [InlineData("Rank == 3 OR Rank <= 0", new[] { 0, 3 })]
    [InlineData("Rank >= 2 AND 1 > 0", new[] { 2, 3 })]
    [InlineData("Rank_+_1 == 2", new[] { 1 })]
    public void IfRunsItsBodyOnlyWhereTheConditionHoldsAndElseOnTheOthers(string condition, int[] crate)
    {
        Player player = Game.Level(5);
        player.Program("MPI_Init", "MPI_Comm_rank", "If " + condition, "Action Crate", "End", "Else", "GoTo Button", "End", "Action Platform");
        player.Play(12);
        // Expected console is exactly one empty-hands error per rank outside the crate list, in
        // rank order.
        Assert.Equal(ranks.Select(r => crate.Contains(r) ? null : "RuntimeError (" + r + "): Can't place on platform; does not have an item picked up.").Where(l => l != null), Game.Console());
        // Each rank that held a crate must have its own platform with a pickup as a child.
        Assert.All(crate, r => Assert.Contains(Object.FindObjectsOfType<InteractablePlatform>(), p => p.worker == Game.Worker(r) && p.GetComponentInChildren<InteractablePickup>() != null));
    }

    [Fact]
    public void ANestedIfJumpsPastItsOwnEndAndItsCodeClosesEachBraceAfterItsBody()
    {
        Player player = Game.Level(4);
        // Only rank 0 passes both conditions, yet every rank still reaches GoTo, so each End
        // closes only its own If.
        player.Program("MPI_Init", "MPI_Comm_rank", "If Rank < 2", "If Rank == 0", "Action Crate", "End", "End", "GoTo Button");
        player.Play(10);
        Assert.Equal(new[] { "Crate", null, null, null }, Holding());
        Assert.All(ranks, r => Assert.True(Vector3.Distance(Model(r).position, Game.Worker(r).transform.position + new Vector3(2, 0, -1)) <= 0.1f));

        player.Run("key C");
        // Rich-text tags are stripped so the generated code can be matched as plain text with tabs
        // and braces.
        string code = Regex.Replace(GameObject.Find("CodeText").GetComponent<TextMeshProUGUI>().text, "<[^>]*>", "");
        Assert.Contains("\t\tif(rank == 0)\n\t\t{\n\t\t\tAction(crate);\n\n\t\t}\n\n\t}\n\tGoTo(button);", code);
    }

    [Theory]
    [InlineData("If Rank == 0", "Could not retrieve rank, did you forget to add MPI_Comm_rank?")]
    [InlineData("MPI_Init|MPI_Comm_rank|If Rank ==", "Control 'If' does not have 3 arguments")]
    public void AnIfThatCannotBeEvaluatedReportsWhy(string program, string error)
    {
        Player player = Game.Level(4);
        // Action Crate and End are appended so each If has a body and a closing block.
        player.Program(program.Split('|').Append("Action Crate").Append("End").ToArray());
        player.Play(2);
        Assert.Contains("RuntimeError (0): " + error, Game.Console());
    }

    [Fact]
    public void MPIBlocksNeedInitAndFinalizeEndsTheRun()
    {
        // Without MPI_Init a rank block fails; the first run's error is reported for rank 3.
        Player player = Game.Level(3);
        player.Program("MPI_Comm_rank");
        player.Play(1);
        Assert.Contains("RuntimeError (3): MPI not initialized!", Game.Console());

        player.Run("click PlayButton");
        // MPI_Init is placed using the id of the first block under Game.Content, then the run is
        // repeated.
        player.Place("MPI_Init", Game.Id(Game.Content.GetChild(0)));
        player.Program("MPI_Finalize", "Action Crate");
        player.Play(4);
        // MPI_Finalize ends the run before Action Crate, so nobody holds anything and every worker
        // is marked finalized.
        Assert.Equal(new string[4], Holding());
        Assert.All(ranks, r => Assert.True(Game.Worker(r).mpiFinalized));
    }

    [Fact]
    public void BcastCopiesTheRootsItemToEveryWorker()
    {
        Player player = Game.Level(6);
        player.Program("MPI_Init", "MPI_Comm_rank", "If Rank == 0", "Action Crate", "End", "MPI_Bcast 0");
        // A short first run is stopped and time allowed to pass, so the broadcast is checked on a
        // run started after a stop.
        player.Play(2.2f);
        player.Run("click PlayButton");
        player.Wait(3);
        player.Play(8);
        Assert.Equal(new[] { "Crate", "Crate", "Crate", "Crate" }, Holding());
    }

    [Fact]
    public void SendMovesTheItemToTheReceiver()
    {
        Player player = Game.Level(5);
        // Rank 0 sends to Rank + 1 and rank 1 receives from Rank - 1, so the crate moves from
        // worker 0 to worker 1.
        player.Program("MPI_Init", "MPI_Comm_rank", "If Rank == 0", "Action Crate", "MPI_Send Rank_+_1", "End", "If Rank == 1", "MPI_Recv Rank_-_1", "End");
        player.Play(8);
        Assert.Equal(new[] { null, "Crate", null, null }, Holding());
    }

    [Fact]
    public void ScatterGivesEachWorkerAQuarterAndGatherMakesItWholeAgain()
    {
        Player player = Game.Level(8);
        player.Program("MPI_Init", "MPI_Comm_rank", "If Rank == 0", "Action Cube", "End", "MPI_Scatter 0");
        player.Play(8);
        // Scattering gives each worker a chunk of scale 0.25.
        Assert.All(ranks, r => Assert.Equal(0.25f, Game.Worker(r).PickedUpObject.scale));

        player.Run("click PlayButton");
        // After the stop, a gather to rank 0 is programmed and run; the whole cube must return to
        // rank 0 at scale 1 with no errors.
        player.Program("MPI_Gather 0");
        player.Play(12);
        Assert.Equal(new[] { "Cube", null, null, null }, Holding());
        Assert.Equal(1, Game.Worker(0).PickedUpObject.scale);
        Assert.Empty(Game.Console());
    }

    [Fact]
    public void SendrecvSwapsTwoWorkersItems()
    {
        Player player = Game.Level(9);
        // All pick a crate, rank 1 turns its crate White, and ranks 0 and 1 swap with each other,
        // so their colours end up exchanged.
        player.Program("MPI_Init", "MPI_Comm_rank", "Action Crate", "If Rank == 1", "Action Transformer", "End",
            "If Rank == 0", "MPI_Sendrecv 1 Rank", "End", "If Rank == 1", "MPI_Sendrecv 0 Rank", "End");
        player.Play(25);
        Assert.Equal("White", Game.Worker(0).PickedUpObject.color);
        Assert.Equal("Blue", Game.Worker(1).PickedUpObject.color);
    }

    /// <summary>
    /// Send and Bcast on the root need a held item, Recv and Bcast on the others need empty hands,
    /// Gather needs a chunk, and Sendrecv needs two arguments.
    /// </summary>
    [Theory]
    [InlineData(5, "MPI_Init|MPI_Send 1", "RuntimeError (0): Does not have an item picked up to send.")]
    [InlineData(5, "MPI_Init|Action Crate|MPI_Recv 1", "RuntimeError (0): Already has an item picked up.")]
    [InlineData(6, "MPI_Init|MPI_Bcast 0", "RuntimeError (0): Does not have an item picked up.")]
    [InlineData(6, "MPI_Init|Action Crate|MPI_Bcast 0", "RuntimeError (1): Does have an item picked up.")]
    [InlineData(8, "MPI_Init|Action Crate|MPI_Gather 0", "RuntimeError (1): Must be a chunk of an object.")]
    [InlineData(9, "MPI_Init|MPI_Sendrecv 1", "RuntimeError (0): Control 'MPI_Sendrecv' does not have 2 arguments")]
    public void EachMPIBlockChecksItsWorkersHands(int level, string program, string error)
    {
        Player player = Game.Level(level);
        player.Program(program.Split('|'));
        player.Play(6);
        Assert.Contains(error, Game.Console());
    }

    [Fact]
    public void ACollectiveWaitsForEveryWorker()
    {
        Player player = Game.Level(6);
        // Rank 3 never enters the broadcast, so it cannot complete and only rank 0 ends up holding
        // the crate.
        player.Program("MPI_Init", "MPI_Comm_rank", "If Rank == 0", "Action Crate", "End", "If Rank < 3", "MPI_Bcast 0", "End");
        player.Play(8);
        Assert.Equal(new[] { "Crate", null, null, null }, Holding());
    }
}
