/*
 * Drives one or both fighters with generated input during a UFE match. Start subscribes to UFE
 * events. OnGameBegin caches each player's controls, physics and input controller, builds the
 * attack button name lists and sets isRunning. From then until OnGameEnds, Update runs
 * SimpleAILogic and then GenerateRandomAttack every frame. SimpleAILogic counts down each player's
 * timers, walks a fighter toward the other while out of range and raises a can-attack flag when
 * close. GenerateRandomAttack reads that flag to press a random attack button, and OnTimer decides
 * when movement is allowed at all.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SimpleAI : MonoBehaviour
{
    /// <summary>
    /// Holds the most recently awakened instance.
    /// </summary>
    public static SimpleAI Instance;

    /// <summary>
    /// Selects which sides are driven: Player1, Player2 or Both.
    /// </summary>
    public Players AIPlayers = Players.Player2;
    public float p1StartAttackDelay = 0.5f;
    public float p2StartAttackDelay = 0.5f;
    /// <summary>
    /// Delays are in seconds and are reduced by Time.deltaTime. Only the first jump waits
    /// jumpDelay; later jumps wait a whole number from 10 to 19.
    /// </summary>
    public float jumpDelay = 5f;
    public float startFightDelay = 3f;
    public float attackDistance = 4f;
    /// <summary>
    /// Compared against an integer roll from 0 to 99, so 5 means rolls 0 to 4, which is 5 in 100.
    /// </summary>
    public float blockChance = 5f;


    private ControlsScript p1Controls;
    private ControlsScript p2Controls;
    public PhysicsScript p1PhysicsScript;
    public PhysicsScript p2PhysicsScript;

    float p1JumpDelay;

    float p2JumpDelay;

    float p1AttackDelay;

    float p2AttackDelay;

    /// <summary>
    /// These starting values only last until OnTimer, the only code that sets the move flags to
    /// true.
    /// </summary>
    bool p1CanMove = true;
    //true - enemy pressing attack button,
    //  else enemy can't attack
    bool p1CanAttack = true;

    bool p2CanMove = false;

    bool p2CanAttack = false;

    /// <summary>
    /// Filled by FillMoves when the game begins; GenerateRandomAttack and P1ButtonPress need at
    /// least one name in them.
    /// </summary>
    List<string> p1AttackButtonNames = new List<string>();

    List<string> p2AttackButtonNames = new List<string>();

    bool isRunning = false;

    AbstractInputController p1InputController;
    AbstractInputController p2InputController;

    /// <summary>
    /// The configured round timer, read once; OnTimer compares each tick against it.
    /// </summary>
    float startRoundTimer;
    int p1BlockRnd;
    int p2BlockRnd;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        SimpleAIInit();
    }

	void Update () {
        if (isRunning)
        {
            SimpleAILogic();
            GenerateRandomAttack();
        }
	}

    public void SimpleAIInit()
    {
        // OnDestroy removes these same handlers, so the static events stop calling into a
        // destroyed component.
        UFE.OnRoundEnds += OnRoundEnds;
        UFE.OnGameBegin += OnGameBegin;
        UFE.OnGameEnds += OnGameEnds;
        UFE.OnTimer += OnTimer;
        p1JumpDelay = p2JumpDelay = jumpDelay;

        p1AttackDelay = p1StartAttackDelay;
        p2AttackDelay = p2StartAttackDelay;

        startRoundTimer = UFE.config.roundOptions.timer;
    }

    private void OnDestroy()
    {
        UFE.OnRoundEnds -= OnRoundEnds;
        UFE.OnGameBegin -= OnGameBegin;
        UFE.OnGameEnds -= OnGameEnds;
        UFE.OnTimer -= OnTimer;
    }

    private void FillMoves()
    {
        foreach (InputReferences ir in p1InputController.buttons)
        {
            // The start button is left out, so a random press never chooses it.
            if (ir.inputButtonName != "P1Start")
            {
                p1AttackButtonNames.Add(ir.inputButtonName);
            }
        }

        foreach (InputReferences ir in p2InputController.buttons)
        {
            if (ir.inputButtonName != "P2Start")
            {
                p2AttackButtonNames.Add(ir.inputButtonName);
            }
        }
    }

    private void SimpleAILogic()
    {
        if(AIPlayers == Players.Player1 || AIPlayers == Players.Both)
        {
            // Down or HitStun clears the move flag, and only the next OnTimer call can set it
            // again.
            if (p1Controls.currentState == PossibleStates.Down || p1Controls.currentState == PossibleStates.HitStun)
            {
                p1CanMove = false;
            }
                
            //Чтобы ИИ не двигался когда надо
            if (p1CanMove)
            {
                // The timers only count down while the fighter may move.
                p1AttackDelay -= Time.deltaTime;

                p1JumpDelay -= Time.deltaTime;

                //if players are far away, move
                if (PlayersDistance() > attackDistance)
                {
                    Move(Players.Player1);
                    // While approaching, the attack flag stays false, so no attack is pressed out
                    // of range.
                    p1CanAttack = false;
                }
                //else if -> if distance is less attackDistance
                else
                {
                    // The flag is true for one frame, then the timer resets. For example, with a
                    // 0.5 s delay at 60 fps in range, it comes up about once every 30 frames.
                    if (p1AttackDelay <= 0)
                    {
                        p1CanAttack = true;
                        p1AttackDelay = p1StartAttackDelay;
                    }
                    else
                    {
                        p1CanAttack = false;
                    }
                }

                // Jumps are timed independently of distance.
                if (p1JumpDelay <= 0)
                {
                    Jump(Players.Player1);
                    p1JumpDelay = UnityEngine.Random.Range(10, 20);
                }
            }

        }
        

        if (AIPlayers == Players.Player2 || AIPlayers == Players.Both)
        {
            if (p2Controls.currentState == PossibleStates.Down || p2Controls.currentState == PossibleStates.HitStun)
            {
                p2CanMove = false;
            }

            //Чтобы ИИ не двигался когда надо
            if (p2CanMove)
            {
                p2AttackDelay -= Time.deltaTime;

                p2JumpDelay -= Time.deltaTime;

                if (PlayersDistance() > attackDistance)
                {
                    Move(Players.Player2);
                    p2CanAttack = false;
                }
                else
                {
                    if (p2AttackDelay <= 0)
                    {
                        p2CanAttack = true;
                        p2AttackDelay = p2StartAttackDelay;
                    }
                    else
                    {
                        p2CanAttack = false;
                    }
                }

                if (p2JumpDelay <= 0)
                {
                    Jump(Players.Player2);
                    p2JumpDelay = UnityEngine.Random.Range(10, 20);
                }
            }
        }
    }

    //Блоки 
    public void GenerateRandomAttack()
    {
        // No attack input is generated for either side while either fighter is Down.
        if (p1Controls.currentState != PossibleStates.Down && p2Controls.currentState != PossibleStates.Down)
        {
            //p1
            if (AIPlayers == Players.Player1 || AIPlayers == Players.Both)
            {

                // A new roll is made every frame, even when no attack follows.
                p1BlockRnd = UnityEngine.Random.Range(0, 100);

                if (p1CanAttack)
                {

                    p1Controls.isBlocking = false;

                    // A roll below blockChance while grounded skips the press. Otherwise one
                    // random name is chosen, and every input entry with that name gets its button
                    // set.
                    if (!(p1BlockRnd < blockChance && !p1PhysicsScript.IsJumping()))
                    {
                        string curButtonName = p1AttackButtonNames[UnityEngine.Random.Range(0, p1AttackButtonNames.Count)];

                        foreach (KeyValuePair<InputReferences, InputEvents> ie in p1InputController.inputs)
                        {
                            if (ie.Key.inputButtonName == curButtonName)
                            {
                                ie.Value.button = true;
                            }
                        }

                    }
                }
            }

            //p2
            if (AIPlayers == Players.Player2 || AIPlayers == Players.Both)
            {
                p2BlockRnd = UnityEngine.Random.Range(0, 100);

                if (p2CanAttack)
                {
                    p2Controls.isBlocking = false;

                    // Unlike player 1, this skip also needs player 1 not to be blocking, and the
                    // press goes through InputInterface.ButtonPress with its p2AttackButtons
                    // rather than through the controller's inputs.
                    if (!(p2BlockRnd < blockChance && !p2PhysicsScript.IsJumping() && !p1Controls.isBlocking))
                    {
                        string curButtonName = p2AttackButtonNames[UnityEngine.Random.Range(0, p2AttackButtonNames.Count)];

                        InputInterface.Instance.ButtonPress(InputInterface.Instance.p2AttackButtons, curButtonName);
                    }
                }
            }
                
        }
    }

    private void Move(Players player)
    {
        //Checking stun state on player
        if (player == Players.Player1)
        {
            //pay player - p1
            if (p1Controls.currentState != PossibleStates.Down)
            {
                InputInterface.Instance.p1FakeInput.horizontal = MoveDirection(player);
            }
            else
            {
                // Zero horizontal input while Down stops the walk.
                InputInterface.Instance.p1FakeInput.horizontal = 0;
            }
        }
        else
        {
            //pay player - p2
            if (p2Controls.currentState != PossibleStates.Down)
            {
                InputInterface.Instance.p2FakeInput.horizontal = MoveDirection(player);
            }
            else
            {
                InputInterface.Instance.p2FakeInput.horizontal = 0;
            }
        }
    }

    private void Jump(Players player)
    {
        //Checking stun state on player
        if (player == Players.Player1 && p1Controls.currentState != PossibleStates.Down)
        {
            // An up value of 1 is fed through MoveUD to the chosen controller.
            InputInterface.Instance.MoveUD(p1InputController, 1);
        }
        else if (p2Controls.currentState != PossibleStates.Down)
        {
            InputInterface.Instance.MoveUD(p2InputController, 1);
        }
    }


    //Help method
    private float MoveDirection(Players player)
    {
        if (player == Players.Player1)
        {
            // Returns the x part of the unit vector toward the opponent, not a full step. For
            // example, an offset of (3,4,0) normalizes to (0.6,0.8,0), giving 0.6.
            return Vector3.Normalize(p2Controls.gameObject.transform.position - p1Controls.gameObject.transform.position).x;
        }
        else
        {
            return Vector3.Normalize(p1Controls.gameObject.transform.position - p2Controls.gameObject.transform.position).x;
        }
    }

    private float PlayersDistance()
    {
        // A straight 3D distance, so height difference counts; a fighter in the air can read as
        // out of range.
        return Vector3.Distance(p1Controls.gameObject.transform.position, p2Controls.gameObject.transform.position);
    }

    private void OnGameBegin(CharacterInfoUFE player1, CharacterInfoUFE player2, StageOptions stage)
    {
        // Every reference that Update's logic needs is assigned here, and isRunning is set only
        // after them.
        p1Controls = UFE.GetPlayer1ControlsScript();
        p2Controls = UFE.GetPlayer2ControlsScript();

        p1InputController = UFE.GetPlayer1Controller();
        p2InputController = UFE.GetPlayer2Controller();

        p1PhysicsScript = p1Controls.GetComponent<PhysicsScript>();
        p2PhysicsScript = p2Controls.GetComponent<PhysicsScript>();
        
        FillMoves();

        isRunning = true;
    }

    private void OnGameEnds(CharacterInfoUFE winner, CharacterInfoUFE loser)
    {
        isRunning = false;
    }

    public void P1ButtonPress()
    {
        // Performs the same press as player 1's branch of GenerateRandomAttack, but without the
        // state checks or block roll, and logs once per matching input.
        string curButtonName = p1AttackButtonNames[UnityEngine.Random.Range(0, p1AttackButtonNames.Count)];

        foreach (KeyValuePair<InputReferences, InputEvents> ie in p1InputController.inputs)
        {
            if (ie.Key.inputButtonName == curButtonName)
            {
                Debug.Log("AI");
                ie.Value.button = true;
            }
        }
    }

    private void OnRoundEnds(CharacterInfoUFE winner, CharacterInfoUFE loser)
    {
    }

    //According to the rules of rounds
    private void OnTimer(float timer)
    {
        // Movement is frozen when the tick exactly equals the configured start value or is at or
        // below zero. For example, with a timer of 99, a tick of 99 freezes and 98.9 frees.
        if (timer == startRoundTimer || timer <= 0)
            p1CanMove = p2CanMove = false;
        else
            p1CanMove = p2CanMove = true;
    }
}
