using UnityEngine;

/// <summary>
/// Main menu: the loading screen, the exit window and the play button, kept apart by State.
/// </summary>
public class NMenu : MonoBehaviour
{
    public enum NMenuState
    {
        FakeUpdate,
        Normal,
        FakeExit,
        Game
    }

    public static NMenu Instance;

    public NMenuState State = NMenuState.FakeUpdate;
    public bool FakeUpdateTest;

    public GameObject loadingScreen;
    public GameObject exitWindow;
    public GameObject gameRoot;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        // The back key opens the exit window, from the menu itself only.
        if (State == NMenuState.Normal && Input.GetKeyDown(KeyCode.Escape))
        {
            exitWindow.SetActive(true);
            State = NMenuState.FakeExit;
        }
    }

    public void EndFakeUpdate()
    {
        loadingScreen.SetActive(false);
        State = NMenuState.Normal;
    }

    public void EndFakeExit()
    {
        exitWindow.SetActive(false);
        State = NMenuState.Normal;
    }

    /// <summary>
    /// Hands the selector's choice to the engine and starts the match.
    /// </summary>
    public void Play()
    {
        UFE.config.player1Character = UFE.config.p1CharStorage;
        UFE.config.player2Character = UFE.config.p2CharStorage;
        gameRoot.SetActive(true);
        State = NMenuState.Game;
        UFE.StartGame(0f);
    }
}
