using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void MainMenuStartsAtItsCanvas()
    {
        Play.Start();
        string screen = Play.Run("show");
        Assert.Contains("scene MainMenu", screen);
        Assert.Contains("canvas CanvasMainMenu", screen);
        Assert.Null(GameObject.Find("background"));
    }
}
