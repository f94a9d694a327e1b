using UnityEngine;

/// <summary>
/// In-match menu: shows the won or lost window when the match ends.
/// </summary>
public class NGameMenu : MonoBehaviour
{
    public enum UIState
    {
        Inactive,
        Won,
        Lost
    }

    public static NGameMenu Instance;

    public UIState State = UIState.Inactive;

    public GameObject wonWindow;
    public GameObject lostWindow;

    void Awake()
    {
        Instance = this;
    }

    public void OnWon()
    {
        State = UIState.Won;
        wonWindow.SetActive(true);
    }

    public void OnLost()
    {
        State = UIState.Lost;
        lostWindow.SetActive(true);
    }
}
