/*
 * Checks the loading screen, the exit window, the best-score label and the character and stage
 * selector through the host's commands, reading widget state, NMenu.Instance.State and console log
 * lines. Some tests call Start twice: the second scene reads the PlayerPrefs values already
 * written in that test, and the log keeps the output of both starts. The showStartPopup flag is
 * set to true again in every test's constructor, so a test that clears it affects only its own
 * run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void TestModeShowsEachStatusForTestTimeThenEndsIntoMenu()
    {
        // In test mode each status stays for its own time: Checking for updates until 1.1 s,
        // Downloading for 2 s more, Installing for 2 s more, and only then the Normal state, with
        // the loading screen hidden.
        Start(fakeUpdateTest: true);
        FakeUpdateInterface face = Find<FakeUpdateInterface>();
        Assert.Equal("Checking for updates", face.LoadingLabel.text);
        Assert.Equal(128f, face.Rotator.speed);
        Host.Run("wait 1.1");
        Assert.Equal("Downloading update", face.LoadingLabel.text);
        Host.Run("wait 2");
        Assert.Equal("Installing update", face.LoadingLabel.text);
        Assert.Equal(NMenu.NMenuState.FakeUpdate, NMenu.Instance.State);
        Host.Run("wait 2");
        Assert.Equal(NMenu.NMenuState.Normal, NMenu.Instance.State);
        Assert.False(NMenu.Instance.loadingScreen.activeSelf);
    }

    [Fact]
    public void NormalModeShowsTheSdkStatusesAndEndsOneSecondAfter()
    {
        Start();
        // In normal mode the Downloading status has already been logged by the end of Start, and
        // the label already reads Installing. The state turns Normal between 0.9 s and 1.1 s
        // later.
        Assert.Contains("Change status to Downloading update", log.ToString());
        Assert.Equal("Installing update", Find<FakeUpdateInterface>().LoadingLabel.text);
        Host.Run("wait 0.9");
        Assert.Equal(NMenu.NMenuState.FakeUpdate, NMenu.Instance.State);
        Host.Run("wait 0.2");
        Assert.Equal(NMenu.NMenuState.Normal, NMenu.Instance.State);
        Start();
        // Split gives one piece more than the number of matches, so subtracting one counts the
        // status lines. Two lines mean the second Start showed the statuses again.
        Assert.Equal(2, log.ToString().Split("Change status to Downloading update").Length - 1);
    }

    [Fact]
    public void WithoutStartPopupTheLoadingScreenEndsAtOnce()
    {
        // This is set before Start, so the scene is built without the loading sequence: the state
        // is Normal at once and no status is logged.
        AMEvents.AMEvents.showStartPopup = false;
        Start();
        Assert.Equal(NMenu.NMenuState.Normal, NMenu.Instance.State);
        Assert.DoesNotContain("Change status", log.ToString());
    }

    [Fact]
    public void ExitWindowOpensOnEscapeReturnsAndCloses()
    {
        StartInMenu();
        Host.Run("key Escape");
        Assert.True(NMenu.Instance.exitWindow.activeSelf);
        Assert.Equal(NMenu.NMenuState.FakeExit, NMenu.Instance.State);
        // Return logs its analytics event, and one second later the window is closed and the menu
        // is Normal again.
        Host.Run("click FakeExitLogics.Return");
        Assert.Contains("Analytics: click ExitWindow_Return", log.ToString());
        Host.Run("wait 1");
        Assert.False(NMenu.Instance.exitWindow.activeSelf);
        Assert.Equal(NMenu.NMenuState.Normal, NMenu.Instance.State);

        Host.Run("key Escape");
        // With the offer left on, CloseApp shows the exit interstitial and then asks the
        // application to quit.
        Host.Run("click FakeExitLogics.CloseApp");
        Assert.Contains("exit interstitial", log.ToString());
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void OfferToggledOffClosesWithoutInterstitial()
    {
        StartInMenu();
        Host.Run("key Escape");
        // One OfferValueChanged click turns the offer off, so CloseApp logs the Exit event, skips
        // the interstitial and still quits.
        Host.Run("click FakeExitLogics.OfferValueChanged");
        Host.Run("click FakeExitLogics.CloseApp");
        Assert.Contains("Analytics: click ExitWindow_Exit", log.ToString());
        Assert.DoesNotContain("exit interstitial", log.ToString());
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void BestScoreShowsTheSavedValueOrZero()
    {
        Start();
        Assert.Equal("0", Find<BScore>().GetComponent<UILabel>().text);
        // The value is saved between the two starts, so the rebuilt scene shows 7 where the first
        // scene showed 0.
        PlayerPrefs.SetInt("Best Score", 7);
        Start();
        Assert.Equal("7", Find<BScore>().GetComponent<UILabel>().text);
    }

    [Fact]
    public void SelectorStepsAndStoresTheChoice()
    {
        Start();
        Selector selector = Find<Selector>();
        // The selector's buttons stay hidden during loading and appear after 1.1 s. Next stays
        // hidden until a category is chosen.
        Assert.False(selector.allButtons.activeSelf);
        Host.Run("wait 1.1");
        Assert.True(selector.allButtons.activeSelf);
        Assert.False(selector.nextButton.gameObject.activeSelf);

        Host.Run("click Selector.OnCharButton");
        // The chosen category turns white and shows Next. Next then stores characters[1] for
        // player one and a different character for player two.
        Assert.Equal(Color.white, selector.charButton.color);
        Assert.True(selector.nextButton.gameObject.activeSelf);
        Host.Run("click Selector.NextBotton");
        GlobalInfo config = UFE.config;
        Assert.Same(config.characters[1], config.p1CharStorage);
        Assert.NotSame(config.p1CharStorage, config.p2CharStorage);
        Assert.Contains("Sound: click", log.ToString());

        Host.Run("click Selector.OnLocButton");
        Assert.Equal(Color.white, selector.locButton.color);
        Assert.NotEqual(Color.white, selector.charButton.color);
        Host.Run("click Selector.NextBotton");
        Assert.Same(config.stages[1].prefab, config.selectedStage.prefab);
        // Clicking the location button a second time deselects it and hides Next again.
        Host.Run("click Selector.OnLocButton");
        Assert.False(selector.nextButton.gameObject.activeSelf);

        Host.Run("click NMenu.Play");
        // Play logs the chosen fighter and stage in its match line and hides the selector.
        Assert.Contains("UFE: Mara vs " + config.p2CharStorage.name + " on Harbour", log.ToString());
        Assert.False(selector.allButtons.activeSelf);
    }

    [Fact]
    public void PreviousFromTheFirstCharacterShowsTheLast()
    {
        StartInMenu();
        Host.Run("click Selector.OnCharButton");
        // Previous from the starting character lands on characters[2]. Only one cloned model is
        // left in the scene, so the earlier preview has been replaced and not kept.
        Host.Run("click Selector.PreviousBotton");
        Assert.Same(UFE.config.characters[2], UFE.config.p1CharStorage);
        Assert.Equal(new[] { "OlegModel(Clone)" }, UnityEngine.Object.FindObjectsOfType<Animator>().Select(a => a.gameObject.name).Where(n => n.EndsWith("(Clone)")));
    }
}
