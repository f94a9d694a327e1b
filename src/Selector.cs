/*
 * Runs a menu picker for a character and a stage. Awake copies the character and stage prefabs out
 * of globalInf, spawns one preview of each and hides all but the first of each. The Location and
 * Character buttons set ActiveSelection, whose setter recolors those buttons and shows or hides
 * the next and previous arrows. The arrows then step the counter for whichever kind is active and
 * swap the visible preview. After every step, ApplyCharLocSelection writes the choice back into
 * globalInf and picks player 2's character at random.
 */
using UnityEngine;

public class Selector : MonoBehaviour
{
    public enum SelectionState
    {
        None,
        Location,
        Character
    }

    /// <summary>
    /// Supplies the character and stage lists, and receives both players' characters and the chosen
    /// stage prefab.
    /// </summary>
    public GlobalInfo globalInf;
    
    /// <summary>
    /// Position and rotation given to every character preview.
    /// </summary>
    public Transform point;
    
    /// <summary>
    /// Replaces the animator controller on every character preview.
    /// </summary>
    public RuntimeAnimatorController anCtrlr;

    public GameObject allButtons;

	public UISprite locButton;
	public UISprite charButton;
	public UISprite nextButton;
	public UISprite previousButton;

    /// <summary>
    /// When true, player 2's random pick may be the same character as player 1's.
    /// </summary>
    public bool allowSameCharacters = false;

    /// <summary>
    /// Prefab arrays whose indexes match globalInf.characters and globalInf.stages; charInsts and
    /// locInsts hold the spawned previews at the same indexes.
    /// </summary>
    private GameObject[] chars;
    private GameObject[] locations;

    private GameObject[] charInsts;
    private GameObject[] locInsts;

    private GameObject[] allowedChars;

    /// <summary>
    /// Unbounded counters, wrapped by ClampNumberPro on every use. For example, three Previous
    /// presses from 0 with four characters leave -3, and (-3 % 4 + 4) % 4 gives preview 1.
    /// </summary>
    private int selectedChar = 0;
    private int selectedLoc = 0;

    /// <summary>
    /// Assigning this field directly, for example from the Inspector, skips the setter, so button
    /// colors and arrows stay unchanged; code should assign ActiveSelection.
    /// </summary>
    public SelectionState activeSelection = SelectionState.None;
    public SelectionState ActiveSelection
    {
        get
        {
            return activeSelection;
        }
        set
        {
            activeSelection = value;
            // None dims both buttons and hides the arrows; the other two states show the arrows
            // and highlight only their own button.
            switch (activeSelection)
            {
                case SelectionState.None:
                    locButton.color = deselectedColor;
                    charButton.color = deselectedColor;
			        nextButton.gameObject.SetActive(false);
			        previousButton.gameObject.SetActive(false);
                    break;
                case SelectionState.Location:
                    nextButton.gameObject.SetActive(true);
			        previousButton.gameObject.SetActive(true);
                    locButton.color = selectedColor;
                    charButton.color = deselectedColor;
                    break;
                case SelectionState.Character:
                    nextButton.gameObject.SetActive(true);
			        previousButton.gameObject.SetActive(true);
			        locButton.color = deselectedColor;
                    charButton.color = selectedColor;
                    break;
                default:
                    Debug.Log("Oshibka Bleat'");
			        break;
            }
        }
    }

    private Color selectedColor = Color.white;
    /// <summary>
    /// Same white at 0.8 alpha, so an unselected button is slightly faded.
    /// </summary>
    private Color deselectedColor = new Color(1f,1f,1f,0.8f);

    private void Awake()
    {
        // Init has to run first because ApplyCharLocSelection reads the lengths of chars and
        // locInsts.
        Init();
        ApplyCharLocSelection();
    }
    
	private void Start ()
    {
    }
	
    private void Update()
    {
        // Polled every frame, but SetActive is called only when the visible state has to change.
        if(NMenu.Instance.State == NMenu.NMenuState.Normal)
        {
            if(!allButtons.activeSelf)
                allButtons.SetActive(true);
        }
        else
        {
            if (allButtons.activeSelf)
                allButtons.SetActive(false);
        }
    }
	
    public void NextBotton()
    {
        SoundPlayer.Instance.PlayClick();
        // The old preview is hidden before the counter moves and the new one shown after, both
        // wrapped by the same length. With None active nothing moves, but ApplyCharLocSelection
        // still runs and re-rolls player 2.
        if (ActiveSelection == SelectionState.Character)
        {
            charInsts[ClampNumberPro(selectedChar, charInsts.Length)].SetActive(false);
            selectedChar++;
            charInsts[ClampNumberPro(selectedChar, charInsts.Length)].SetActive(true);
        }
        else if (ActiveSelection == SelectionState.Location)
        {
            locInsts[ClampNumberPro(selectedLoc, locInsts.Length)].SetActive(false);
            selectedLoc++;
            locInsts[ClampNumberPro(selectedLoc, locInsts.Length)].SetActive(true);
        }
        ApplyCharLocSelection();
    }

    public void PreviousBotton()
    {
        SoundPlayer.Instance.PlayClick();
        if (ActiveSelection == SelectionState.Character)
        {
            charInsts[ClampNumberPro(selectedChar, charInsts.Length)].SetActive(false);
            selectedChar--;
            charInsts[ClampNumberPro(selectedChar, charInsts.Length)].SetActive(true);
        }
        else if (ActiveSelection == SelectionState.Location)
        {
            locInsts[ClampNumberPro(selectedLoc, locInsts.Length)].SetActive(false);
            selectedLoc--;
            locInsts[ClampNumberPro(selectedLoc, locInsts.Length)].SetActive(true);
        }
        ApplyCharLocSelection();
    }

    public void ApplyCharLocSelection()
    {
        // Indexes globalInf.characters with a count taken from chars, which Init sized from that
        // same array.
        globalInf.p1CharStorage = globalInf.characters[ClampNumberPro(selectedChar, chars.Length)];
        // With one character, or with duplicates allowed, player 2 is drawn from the whole range
        // and may match player 1.
        if (allowSameCharacters || globalInf.characters.Length < 2)
        {
            globalInf.p2CharStorage = globalInf.characters[Random.Range(0, chars.Length)];
        }
        else
        {
            if (chars.Length >= 2)
            {
                // With exactly two characters, player 2 is always the other one.
                if (chars.Length == 2)
                {
                    if (ClampNumberPro(selectedChar, chars.Length) == 0)
                    {
                        globalInf.p2CharStorage = globalInf.characters[1];
                    }
                    else
                    {
                        globalInf.p2CharStorage = globalInf.characters[0];
                    }
                }
                else
                {
                    // Draws are repeated until one differs from player 1. With n characters each
                    // draw succeeds with chance (n-1)/n, which is at least 2/3 here.
                    int r = Random.Range(0, chars.Length);

                    for (; r == ClampNumberPro(selectedChar, chars.Length); )
                    {
                        r = Random.Range(0, chars.Length);
                    }

                    globalInf.p2CharStorage = globalInf.characters[r];
                }
            }
        }

        globalInf.selectedStage.prefab = locations[ClampNumberPro(selectedLoc, locInsts.Length)];
    }

    /// <summary>
    /// Wraps an unbounded index into 0..max-1. For example, with max 4, 5 gives 1 and -1 gives 3,
    /// so stepping backwards past zero wraps to the last item as a forward wrap does to the first.
    /// A value equal to max falls into the last branch and gives 0. max must be non-zero.
    /// </summary>
    private int ClampNumberPro(int value, int max)
    {
        if(value >= 0 && value < max)
        {
            return value;
        }
        else
        {
            if (value > max)
            {
                return value % max;
            }
            else
            {
                return (value % max + max) % max;
            }
        }
    }

    /// <summary>
    /// Pressing the active button again returns to None; pressing the other kind switches to it
    /// directly.
    /// </summary>
    public void OnLocButton()
    {
        SoundPlayer.Instance.PlayClick();
        if(ActiveSelection == SelectionState.Location)
        {
            ActiveSelection = SelectionState.None;
        }
        else
        {
            ActiveSelection = SelectionState.Location;
        }
    }

    public void OnCharButton()
    {
        SoundPlayer.Instance.PlayClick();
        if (ActiveSelection == SelectionState.Character)
        {
            ActiveSelection = SelectionState.None;
        }
        else
        {
            ActiveSelection = SelectionState.Character;
        }
    }
	
    private void Init()
    {
        chars = new GameObject[globalInf.characters.Length];
        for(int i = 0; i < globalInf.characters.Length; i++)
        {
            chars[i] = globalInf.characters[i].characterPrefab;
        }

        locations = new GameObject[globalInf.stages.Length];
        for (int i = 0; i < globalInf.stages.Length; i++)
        {
            locations[i] = globalInf.stages[i].prefab;
        }

        // Goes through the setter so the arrows start hidden and both buttons dimmed.
        ActiveSelection = Selector.SelectionState.None;

        charInsts = new GameObject[chars.Length];
        for (int i = 0; i < chars.Length; i++)
        {
            charInsts[i] = Instantiate(chars[i], point.position, point.rotation) as GameObject;
            // Unity's Destroy removes the component at the end of the frame, so the preview keeps
            // no HitBoxesScript.
            Destroy(charInsts[i].GetComponentInChildren<HitBoxesScript>());
            charInsts[i].GetComponentInChildren<Animator>().runtimeAnimatorController = anCtrlr;
            if (i != selectedChar)
            {
                charInsts[i].SetActive(false);
            }
        }

        locInsts = new GameObject[locations.Length];
        for (int i = 0; i < locations.Length; i++)
        {
            locInsts[i] = Instantiate(locations[i], Vector3.zero, Quaternion.identity) as GameObject;
            if (i != selectedChar)
            {
                locInsts[i].SetActive(false);
            }
        }

		// A kind with at most one entry loses its toggle button, so it can never become the active
		// selection.
		if (charInsts.Length <= 1)
		{
			charButton.gameObject.SetActive(false);
		}
		if (locInsts.Length <= 1)
		{
			locButton.gameObject.SetActive(false);
		}
    }
}
