using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the host does, with its own saved values, and reads what it logs.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected StringWriter log = new StringWriter();

    protected GameTest()
    {
        PlayerPrefs.path = Path.GetTempFileName();
        File.Delete(PlayerPrefs.path);
        AMEvents.AMEvents.showStartPopup = true;
        Console.SetOut(log);
    }

    public void Dispose()
    {
        File.Delete(PlayerPrefs.path);
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
    }

    protected void Start(bool fakeUpdateTest = false, bool editor = false)
    {
        Host.BuildScene(fakeUpdateTest, editor);
        Host.Run("wait 0");
    }

    protected static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectsOfType<T>()[0];
    }

    /// <summary>
    /// Past the loading screen, into the menu.
    /// </summary>
    protected void StartInMenu()
    {
        Start();
        Host.Run("wait 1.1");
        Assert.Equal(NMenu.NMenuState.Normal, NMenu.Instance.State);
    }

    /// <summary>
    /// Play from the menu, then a key to close the guide.
    /// </summary>
    protected void StartMatch(bool editor = false)
    {
        Start(editor: editor);
        Host.Run("wait 1.1");
        Host.Run("click NMenu.Play");
        Host.Run("key Space");
    }

    protected static float X(int player)
    {
        return (player == 1 ? UFE.GetPlayer1ControlsScript() : UFE.GetPlayer2ControlsScript()).transform.position.x;
    }
}
