using UnityEngine;

/// <summary>
/// Match HUD: life bars, round-win icons, timer label and the saved win count.
/// </summary>
public class GUICtrl : MonoBehaviour {

	public bool 			showGuide;
	
	public UISlider			p1HPBar;							// A reference to the slider that represents the player's lifebar
	public UISprite			p1win1Txtr;							// A reference to the icon that represents the player's first victory
	public UISprite			p1win2Txtr;							// A reference to the icon that represents the player's second victory
	public GameObject		buttons;
	
	public UISprite			guide;
	
	public UISlider			p2HPBar;							// A reference to the slider that represents the player's lifebar
	public UISprite			p2win1Txtr;							// A reference to the icon that represents the player's first victory
	public UISprite			p2win2Txtr;							// A reference to the icon that represents the player's second victory
	
	public UILabel			tmr;								// A reference to the label in the GUI that will show the Time Count

    int bestScore;									// The number of won matches, stored in the player prefs

	private CharacterInfoUFE	player1;						// The character 1 info, used to read its max life
	private float				player1TotalLife;				// A variable to hold the max life of player1 for the GUI to use
	private CharacterInfoUFE	player2;						// The character 2 info, used to read its max life
	private float				player2TotalLife;				// A variable to hold the max life of player2 for the GUI to use

	private bool 			guideShowed;
		
	void Awake (){

	}
	
	// Use this for initialization
	void Start () {
		// Registering to the UFE events:
		UFE.OnGameBegin += OnGameBegin;
		UFE.OnRoundBegins += OnRoundBegins;
		UFE.OnRoundEnds += OnRoundEnds;
		UFE.OnGameEnds += OnGameEnds;
		UFE.OnTimer += OnTimer;
		UFE.OnLifePointsChange += OnLifePointsChange;
		player1 = UFE.config.player1Character;
		player2 = UFE.config.player2Character;
		// Max life is read once here; the bars divide by these values for the whole match.
		player1TotalLife = player1.lifePoints;
		player2TotalLife = player2.lifePoints;
        if (PlayerPrefs.HasKey("Best Score"))
        {
            bestScore = PlayerPrefs.GetInt("Best Score");
        }
        else
        {
            bestScore = 0;
        }
        // The buttons object is switched on whenever the HUD starts.
        buttons.SetActive(true);
    }

	// The UFE events are static, so the handlers are taken off again when the HUD goes.
	void OnDestroy () {
		UFE.OnGameBegin -= OnGameBegin;
		UFE.OnRoundBegins -= OnRoundBegins;
		UFE.OnRoundEnds -= OnRoundEnds;
		UFE.OnGameEnds -= OnGameEnds;
		UFE.OnTimer -= OnTimer;
		UFE.OnLifePointsChange -= OnLifePointsChange;
	}

    void Update()
    {
        // Update still runs while timeScale is 0, so any key press can close the paused guide.
        if (guideShowed)
            if (Input.anyKeyDown)
                HideGuide();
    }
	
	void FixedUpdate () {

	}

	private void OnTimer (float timer){
		if(tmr){ 															// If the timer label exists
			// RoundToInt rounds halves to even, e.g. 2.5 shows 2 and 3.5 shows 4.
			tmr.text = Mathf.RoundToInt(timer).ToString();					// we round the timer and display it
		} else {
			Debug.Log ("Timer Label is " + tmr);
		}
	}	

	private void OnRoundEnds(CharacterInfoUFE winner, CharacterInfoUFE loser){
		if(winner == UFE.config.player1Character){							// If the winner of the round was player1...
			if(p1win1Txtr && !p1win1Txtr.enabled){							// We check if the the victory icon is enabled
				p1win1Txtr.enabled = true;									// and if not, we enable it
			} else if(p1win2Txtr && !p1win2Txtr.enabled){					// Otherwise this is the second victory
				p1win2Txtr.enabled = true;
			}
		}
		if(winner == UFE.config.player2Character){							// Or if the winner of the round was player2...
			if(p2win1Txtr && !p2win1Txtr.enabled){							// We check if the the victory icon is enabled
				p2win1Txtr.enabled = true;									// and if not, we enable it
			} else if(p2win2Txtr && !p2win2Txtr.enabled){					// Otherwise this is the second victory
				p2win2Txtr.enabled = true;
			}
		}
	}
	
	private void OnGameEnds(CharacterInfoUFE winner, CharacterInfoUFE loser){
		
		if(winner == UFE.config.player1Character){							// If the winner of the match was player1...
            // Player 1 wins are counted and stored under the key BScore reads.
            bestScore++;
            PlayerPrefs.SetInt("Best Score", bestScore);
            NGameMenu.Instance.OnWon();
		}
		if(winner == UFE.config.player2Character){							// Or if the winner of the match was player2...
            NGameMenu.Instance.OnLost();
		}
	}

    void ShowGuide()
    {
        guideShowed = true;
         guide.gameObject.SetActive(true);
        // Pauses everything driven by scaled time until HideGuide sets it back to 1.
        Time.timeScale = 0f;
    }

    void HideGuide()
    {
        guideShowed = false;
        guide.gameObject.SetActive(false);
        Time.timeScale = 1f;
    }
    
	/// <summary>
	/// Both arguments are ignored; both bars are refreshed from current life, e.g. 750 / 1000 gives
	/// 0.75.
	/// </summary>
	private void OnLifePointsChange(float newFloat, CharacterInfoUFE player){
		p1HPBar.value = UFE.config.player1Character.currentLifePoints / player1TotalLife;
		p2HPBar.value = UFE.config.player2Character.currentLifePoints / player2TotalLife;
	}
	
	// We need to re-initialize the GUI after each round
	private void OnRoundBegins(int newInt){
		InitGUI ();
	}
	
	// We need to initialize the GUI at the beginning of the match
	private void OnGameBegin (CharacterInfoUFE player1, CharacterInfoUFE player2, StageOptions stage){
		InitGUI ();
		if (showGuide)
			ShowGuide();
	}
	
	private void InitGUI (){															// We use a method to initialize the GUI
		// Resets the label to the configured round length.
		OnTimer(UFE.config.roundOptions.timer);											// and reset the timer
		OnLifePointsChange(0, null); // We pass null on the player argument 
									 // because we want the GUI to update both players at the same time
	}
}
