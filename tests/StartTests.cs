using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    [Fact]
    public void StartShowsTheMainMenuAndFadesIn()
    {
        Player player = new Player();
        player.Wait(1);

        Assert.NotNull(GameObject.Find("StartButton"));
        Assert.Contains("#", player.Run("show Menu"));
        Assert.Equal(0, GameObject.Find("Fader").GetComponent<CanvasGroup>().alpha, 2);
        Assert.True(GameObject.Find("BackgroundMusic").GetComponent<AudioSource>().isPlaying);
    }
}
