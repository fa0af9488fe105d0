/*
 * Checks the sound, labels, camera controls, animated menu scenery, highlighted floor face and
 * selection panel. Music is read from the BackgroundMusic object, and the tests reach the
 * GameHandler and BackgroundAudioBehaviour singletons through their static _instance fields. Most
 * checks compare transforms, material values or AudioSource state directly, with Player commands
 * supplying input and frames.
 */
using System.Collections.Generic;
using System.Linq;
using ProBuilder2.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SceneryTests
{
    /// <summary>
    /// Looked up on every use, because a new scene brings its own BackgroundMusic object.
    /// </summary>
    static AudioSource Music => GameObject.Find("BackgroundMusic").GetComponent<AudioSource>();

    [Fact]
    public void EachSceneLoopsItsOwnSongAtTheMusicVolume()
    {
        Player player = Game.Level(1);
        Assert.Equal("Song2", Music.clip.name);
        player.Wait(5.5f);
        Assert.Equal("Song2", Music.clip.name);
        Assert.True(Music.isPlaying);
        // Setting MusicValue on the GameHandler singleton changes the music source's volume
        // straight away.
        GameHandler._instance.MusicValue = 0.25f;
        Assert.Equal(0.25f, Music.volume);
    }

    /// <summary>
    /// Rows map a scene index to a song number: 0 to 0, 1 to 2, 2 to 3, 3 to 1 and 7 to 2.
    /// </summary>
    [Theory]
    [InlineData(0, 0)]
    [InlineData(1, 2)]
    [InlineData(2, 3)]
    [InlineData(3, 1)]
    [InlineData(7, 2)]
    public void PlaySongMapsLevelsIntoTheLevelSongs(int index, int song)
    {
        Player player = Game.Start();
        BackgroundAudioBehaviour._instance.PlaySong(index);
        Assert.Equal("Song" + song, Music.clip.name);
        // The clip must still be the same song after a wait that grows with the song number.
        player.Wait(song + 3.5f);
        Assert.Equal("Song" + song, Music.clip.name);
    }

    [Fact]
    public void DraggingPlacingAndStarsPlayTheirSoundsAtTheFXVolume()
    {
        Player player = Game.Level(1);
        player.Run("key Escape");
        player.Run("click SettingsButton");
        player.Run("set FXSlider 0.7");
        player.Run("click BackButton");
        player.Run("key Escape");
        // Placing a block plays a drag sound and then a place sound, each a new source named
        // "Sound Object".
        player.Place("Action");

        List<AudioSource> sounds = Object.FindObjectsOfType<AudioSource>().Where(s => s.name == "Sound Object").ToList();
        Assert.Equal(new[] { "DraggedControl", "PlacedControl" }, sounds.Select(s => s.clip.name));
        // Both sounds use 0.7, the FX volume set through the escape menu's settings a moment
        // before.
        Assert.All(sounds, s => Assert.Equal(0.7f, s.volume));
        // Giving the first block the argument Crate completes level 1's program, which must then
        // produce three star sounds.
        player.Argue(0, "Crate");
        player.Program("Action Platform", "Action Button");
        player.Play(14);
        Assert.Equal(3, Object.FindObjectsOfType<AudioSource>().Count(s => s.clip?.name == "StarSound"));
    }

    [Fact]
    public void LabelsShowRanksAndNamesAboveThemTurnedToTheCameraAndFollowTheWorkers()
    {
        Player player = Game.Level(2);
        // Rank labels are found as text under "IdText(Clone)" and must show 0 to 3.
        List<TextMeshProUGUI> ids = Object.FindObjectsOfType<TextMeshProUGUI>().Where(t => t.transform.parent.name == "IdText(Clone)").ToList();
        Assert.Equal(new[] { "0", "1", "2", "3" }, ids.Select(t => t.text).OrderBy(t => t));
        TextMeshProUGUI crate = Object.FindObjectsOfType<TextMeshProUGUI>().First(t => t.transform.parent.name == "NameText(Clone)" && t.text == "Crate");
        Transform camera = Camera.main.transform;
        // A name label's rotation must equal the look rotation from the camera towards it.
        Assert.Equal(Quaternion.LookRotation(crate.transform.position - camera.position).eulerAngles, crate.transform.rotation.eulerAngles);

        player.Program("GoTo Button");
        player.Play(5);
        TextMeshProUGUI id = ids.First(t => t.text == "2");
        // After the walk, worker 2's label sits 1.25 above its model.
        Assert.Equal(Game.Worker(2).transform.Find("Model").position + Vector3.up * 1.25f, id.transform.position);
    }

    [Fact]
    public void TheCameraMovesWithKeysWheelAndTurnsAndPansWithMouseButtons()
    {
        Player player = Game.Level(1);
        Transform camera = Camera.main.transform;
        player.Wait(1);
        Vector3 start = camera.position;
        player.Run("key W 0.5");
        // The camera's end point must equal its start plus forward times the distance moved,
        // within 0.01, so W moves only forward.
        Assert.True(Vector3.Distance(start + camera.forward * Vector3.Distance(start, camera.position), camera.position) < 0.01f);
        Vector3 before = camera.position;
        player.Run("key D 0.5");
        Assert.True(Vector3.Distance(camera.position - before, camera.right * Vector3.Distance(before, camera.position)) < 0.01f);

        player.Run("hover Worker0/Model");
        before = camera.position;
        // Scrolling over a worker must move the camera with a positive dot product against its
        // forward direction.
        player.Run("scroll 1");
        Vector3 moved = camera.position - before;
        Assert.True(moved.x * camera.forward.x + moved.y * camera.forward.y + moved.z * camera.forward.z > 0);
        before = camera.position;
        player.Run("key Mouse2 0.5");
        // Middle mouse held with no target leaves the camera where it was, while the same drag
        // onto Worker3 pans it.
        Assert.Equal(before, camera.position);
        player.Run("key Mouse2 0.5 Worker3/Model");
        Assert.NotEqual(before, camera.position);
        float yaw = camera.eulerAngles.y;
        player.Run("key Mouse1 0.5 Worker0/Model");
        Assert.NotEqual(yaw, camera.eulerAngles.y);
        // Turning with the right mouse button changes yaw and leaves the cursor unlocked.
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact]
    public void TheMenuSceneryMovesTurnsDissolvesFlickersAndHighlights()
    {
        Player player = Game.Start();
        player.Wait(2);
        Assert.Equal(new Vector3(-2, 2, 2), GameObject.Find("ZoomPivot").transform.localPosition);
        Transform cube = GameObject.Find("MenuCube").transform;
        // The cube's yaw tracks Time.time times 10, so it turns 10 degrees per unit of Time.time.
        Assert.Equal(Time.time * 10, cube.eulerAngles.y, 0);
        Assert.NotEqual(Vector3.zero, GameObject.Find("MenuObjects").transform.eulerAngles);
        // Dissolve amount follows sin(time) / 2 + 0.5, which stays within 0 to 1.
        Assert.Equal(Mathf.Sin(Time.time) / 2 + 0.5f, GameObject.Find("Sphere").GetComponent<Renderer>().material.GetFloat("_DissolveAmount"), 3);
        Light light = GameObject.Find("FlickeringLight").GetComponent<Light>();
        // Over 200 single frames the light must be seen both on and off.
        bool[] states = Enumerable.Range(0, 200).Select(_ => { player.Frames(1); return light.enabled; }).ToArray();
        Assert.Contains(true, states);
        Assert.Contains(false, states);

        // AdjustPosition(3) moves the pivot from (-2, 2, 2) to (-3, 3, 3), and after
        // AdjustSpeed(100) six frames add 10 degrees of yaw.
        GameObject.Find("ZoomPivot").GetComponent<CameraZoom>().AdjustPosition(3);
        cube.GetComponent<RotateCube>().AdjustSpeed(100);
        float angle = cube.eulerAngles.y;
        player.Frames(6);
        Assert.Equal(new Vector3(-3, 3, 3), GameObject.Find("ZoomPivot").transform.localPosition);
        Assert.Equal(angle + 10, cube.eulerAngles.y, 1);
    }

    [Fact]
    public void TheFaceNearestTheMoverIsTheOneColoured()
    {
        Player player = Game.Start();
        pb_Object plane = Object.FindObjectsOfType<pb_Object>().Single();
        Transform mover = GameObject.Find("Highlighter").transform;
        for (int i = 0; i < 3; i++)
        {
            player.Wait(1);
            Vector3 local = plane.transform.InverseTransformPoint(mover.position);
            // Face centres are the mean of four distinct vertices in the plane's local space,
            // compared with the mover's position in the same space.
            pb_Face nearest = plane.faces.OrderBy(f => Vector3.Distance(local, f.distinctIndices.Select(v => plane.vertices[v]).Aggregate((a, b) => a + b) / 4)).First();
            // The nearest face must be the only one whose first vertex colour is blue.
            Assert.Equal(new[] { nearest }, plane.faces.Where(f => plane.meshColors[f.distinctIndices[0]] == Color.blue));
        }
    }

    [Fact]
    public void SelectionUIOffersAButtonPerChoiceAndEscapeCancels()
    {
        Player player = Game.Start();
        SelectionUI selection = new GameObject("SelectionUI").AddComponent<SelectionUI>();
        // The panel is made by hand as a child of the selection object before StartUI runs.
        new GameObject("Panel").transform.SetParent(selection.transform);
        string selected = null;
        bool cancelled = false;
        selection.StartUI(new List<string> { "Left", "Right" }, s => selected = s, () => cancelled = true);
        Assert.Equal(new[] { "Left", "Right" }, selection.GetComponentsInChildren<Button>().Select(b => b.GetComponentInChildren<TextMeshProUGUI>().text));

        // Clicking a choice passes its label to the select callback.
        player.Run("click \"Right\"");
        Assert.Equal("Right", selected);
        // Escape calls the cancel callback and hides the panel.
        player.Run("key Escape");
        Assert.True(cancelled);
        Assert.False(Game.Shown("SelectionUI"));
    }
}
