/*
 * Plays whole matches through the host's text commands (wait, click, key, hit, touch, mouse) and
 * checks the HUD, the saved best score, the stick's axis values, player positions and the lines
 * written to the console log. GameTest builds every test on an empty temporary PlayerPrefs file
 * and a fresh log, so counts and saved values here come only from this test's own steps. Each
 * assertion reads the state left by the commands before it, so the steps must keep their order.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MatchTests : GameTest
{
    [Fact]
    public void HudFollowsTheMatchAndSavesTheWin()
    {
        // The match is entered by hand instead of through StartMatch, so the guide can be checked
        // before Space closes it.
        Start();
        Host.Run("wait 1.1");
        Host.Run("click NMenu.Play");
        GUICtrl hud = Find<GUICtrl>();
        Assert.True(hud.guide.gameObject.activeSelf);
        // While the guide is open time is stopped: two seconds of waiting leave the timer at 99,
        // and one second after Space it reads 98.
        Assert.Equal(0f, Time.timeScale);
        Host.Run("wait 2");
        Assert.Equal("99", hud.tmr.text);
        Host.Run("key Space");
        Assert.False(hud.guide.gameObject.activeSelf);
        Host.Run("wait 1");
        Assert.Equal("98", hud.tmr.text);

        // A 250 hit lowers player one's bar to 0.75, while each 1000 hit on player two below ends
        // a round in player one's favour.
        Host.Run("hit 1 250");
        Assert.Equal(0.75f, hud.p1HPBar.value);
        Host.Run("hit 2 1000");
        Assert.True(hud.p1win1Txtr.enabled);
        // Player two's bar reads 1 again after the lost round, so the next round has already begun
        // with full health.
        Assert.Equal(1f, hud.p2HPBar.value);
        Host.Run("hit 2 1000");
        Assert.True(hud.p1win2Txtr.enabled);
        Assert.Equal(1, PlayerPrefs.GetInt("Best Score"));
        Assert.True(NGameMenu.Instance.wonWindow.activeSelf);
        // A second match won from the won window raises the saved score to 2, so each win adds one
        // to the stored count.
        Host.Run("click NMenu.Play");
        Host.Run("key Space");
        Host.Run("hit 2 1000");
        Host.Run("hit 2 1000");
        Assert.Equal(2, PlayerPrefs.GetInt("Best Score"));

        // StartMatch rebuilds the scene, so the label reading 2 shows the saved score is read
        // back, and one more win makes it 3.
        StartMatch();
        Assert.Equal("2", Find<BScore>().GetComponent<UILabel>().text);
        Host.Run("hit 2 1000");
        Host.Run("hit 2 1000");
        Assert.Equal(3, PlayerPrefs.GetInt("Best Score"));
    }

    [Fact]
    public void LostMatchShowsTheLostWindowAndSavesNothing()
    {
        StartMatch();
        Host.Run("hit 1 1000");
        Host.Run("hit 1 1000");
        Assert.True(NGameMenu.Instance.lostWindow.activeSelf);
        Assert.True(Find<GUICtrl>().p2win2Txtr.enabled);
        Assert.False(NGameMenu.Instance.wonWindow.activeSelf);
        // A loss must not create the Best Score key at all.
        Assert.False(PlayerPrefs.HasKey("Best Score"));
    }

    [Fact]
    public void TouchInTheLeftHalfDrivesTheStick()
    {
        StartMatch();
        Joystick stick = Find<Joystick>();
        // The same 45-pixel drag gives hor 0 when it starts at x 900 and hor 1 when it starts at x
        // 200.
        Host.Run("touch 900 300");
        Host.Run("touch 945 300");
        Assert.Equal(0f, stick.hor);
        Host.Run("release");

        Host.Run("touch 200 300");
        Host.Run("touch 245 300");
        Assert.Equal(1f, stick.hor);
        Assert.Equal(0f, stick.vert, 3);
        Assert.Contains(GUI.drawn, d => d.texture == "StickKnob");
        // 31.82 is 45 divided by the square root of two, so this point lies 45 pixels out on the
        // diagonal, and both axes still read 1 to three places.
        Host.Run("touch 231.82 331.82");
        Assert.Equal(1f, stick.hor, 3);
        Assert.Equal(1f, stick.vert, 3);
        Host.Run("release");
        // One frame after release the knob is no longer drawn, and the fire button at (960, 360,
        // 90, 90) is the only thing drawn.
        Host.Run("wait 0");
        Assert.Equal(0f, stick.hor);
        Assert.Equal(("FireButton", new Rect(960, 360, 90, 90)), GUI.drawn.Single());
    }

    [Fact]
    public void InTheEditorTheMouseDrivesTheStick()
    {
        StartMatch(editor: true);
        Joystick stick = Find<Joystick>();
        Host.Run("mouse 200 300");
        // A 45-pixel mouse drag upward on the screen gives vert -1, while the touch drag downward
        // above gave vert +1.
        Host.Run("mouse 200 255");
        Assert.Equal(-1f, stick.vert);
        Host.Run("mouseup");
        Assert.Equal(0f, stick.vert);
    }

    [Fact]
    public void StickPastTheThresholdMovesPlayerOneAndButtonsPressOnce()
    {
        StartMatch();
        Host.Run("touch 200 300");
        // A 10-pixel drag stays under the threshold and leaves player one at its start of -5. A
        // 45-pixel drag moves it past -4.
        Host.Run("touch 210 300");
        Host.Run("wait 0.5");
        Assert.Equal(-5f, X(1));
        Host.Run("touch 245 300");
        Host.Run("wait 0.5");
        Assert.True(X(1) > -4f);

        Host.Run("click InputInterface.P1Button1Press");
        Host.Run("wait 0.5");
        // One click logs exactly one press across the half second that follows.
        Assert.Single(Regex.Matches(log.ToString(), "P1 presses P1Button1"));
    }

    [Fact]
    public void OpponentWalksUpAttacksAndJumps()
    {
        StartMatch();
        Assert.Equal(5f, X(2));
        Host.Run("wait 3");
        // After three seconds the opponent has closed from a gap of 10 to between 3.5 and 4. Its
        // press count is taken here, so the next second must add one or two presses, and its first
        // jump must come within the next 1.5 seconds.
        Assert.InRange(X(2) - X(1), 3.5f, 4f);
        int presses = Regex.Matches(log.ToString(), "P2 presses P2Button[1-6]").Count;
        Assert.DoesNotContain("P2 jumps", log.ToString());
        Host.Run("wait 1");
        Assert.InRange(Regex.Matches(log.ToString(), "P2 presses P2Button[1-6]").Count - presses, 1, 2);
        Host.Run("wait 1.5");
        Assert.Contains("P2 jumps", log.ToString());
        Assert.Equal(-5f, X(1));
    }

    [Fact]
    public void OpponentStandsStillWhileDown()
    {
        StartMatch();
        // Player two is forced into the Down state, and after a second it is still at its start of
        // 5.
        UFE.GetPlayer2ControlsScript().currentState = PossibleStates.Down;
        Host.Run("wait 1");
        Assert.Equal(5f, X(2));
    }

    [Fact]
    public void ComputerPlayingBothSidesMovesAndAttacksForPlayerOne()
    {
        Start();
        Host.Run("wait 1.1");
        // AIPlayers is set before Play, so the computer also moves player one and presses its
        // buttons.
        NMenu.Instance.gameRoot.GetComponentInChildren<SimpleAI>().AIPlayers = Players.Both;
        Host.Run("click NMenu.Play");
        Host.Run("key Space");
        Host.Run("wait 2");
        Assert.True(X(1) > -4f);
        Assert.Matches("P1 presses P1Button[1-6]", log.ToString());

        Host.Run("click SimpleAI.P1ButtonPress");
        Assert.Contains("AI", log.ToString());
    }
}
