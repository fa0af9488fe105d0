using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the player does and drives it with the player's typed commands.
static class Game
{
    public static Player Start()
    {
        PlayerPrefs.DeleteAll();
        return new Player();
    }

    // Opens a level from the level selector, with the levels before it passed, and its board.
    public static Player Level(int level, bool closeTutorial = true)
    {
        PlayerPrefs.DeleteAll();
        for (int i = 1; i < level; i++) PlayerPrefs.SetFloat("Level " + i, 100);
        Player player = new Player();
        player.Run("click StartButton");
        player.Wait(1);
        player.Run($"click \"{level}\"");
        player.Wait(3);
        if (closeTutorial && level <= 6) player.Run("click Close");
        if (closeTutorial) player.Run("click OpenControlboardButton");
        return player;
    }

    public static Transform Content => GameObject.Find("ActiveControlsContent").transform;

    public static string Id(Component c) => "#" + c.gameObject.GetInstanceID();

    public static bool Shown(string name) => Player.Find(name) != null;

    // Each line of the program: the control's name and its arguments.
    public static List<string> Lines() => Content.Cast<Transform>().Select(w => string.Join(" ", w.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text))).ToList();

    public static List<string> Console() => GameObject.Find("ConsoleContent").GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).ToList();

    public static Worker Worker(int rank) => GameObject.Find("Worker" + rank).GetComponent<Worker>();

    public static string Holds(int rank) => Worker(rank).PickedUpObject == null ? null : Worker(rank).PickedUpObject.Name;

    // Drags what is on the screen onto the target and drops it there.
    public static void Move(this Player player, string what, string target)
    {
        player.Run("drag " + what);
        player.Run("over " + target);
        player.Run("drop");
    }

    // Drags a control from the sidebar onto the target: the end of the program by default.
    public static void Place(this Player player, string control, string target = "ActiveControlsScrollPanel")
    {
        player.Move($"Sidebar/\"{control}\"", target);
    }

    // Drags arguments from the sidebar into the control on the given line.
    public static void Argue(this Player player, int line, params string[] arguments)
    {
        foreach (string argument in arguments)
        {
            player.Move($"Sidebar/\"{argument}\"", $"{Id(Content.GetChild(line))}/TempArgument");
        }
    }

    // Appends blocks such as "Action Crate" or "MPI_Send Rank_+_1"; the blocks after an If or Else go before its End,
    // until an "End" of their own.
    public static void Program(this Player player, params string[] blocks)
    {
        Stack<Transform> ends = new Stack<Transform>();
        foreach (string block in blocks)
        {
            string[] words = block.Split(' ');
            if (words[0] == "End")
            {
                ends.Pop();
                continue;
            }
            int line = ends.Count > 0 ? ends.Peek().GetSiblingIndex() : Content.childCount;
            player.Place(words[0], ends.Count > 0 ? Id(ends.Peek()) : "ActiveControlsScrollPanel");
            player.Argue(line, words.Skip(1).Select(w => w.Replace('_', ' ')).ToArray());
            if (words[0] == "If" || words[0] == "Else") ends.Push(Content.GetChild(line + 1));
        }
    }

    public static void Play(this Player player, float seconds)
    {
        player.Run("click PlayButton");
        player.Wait(seconds);
    }
}
