// Stand-in for the fighting engine (UFE and the types that the game's scripts use). It runs a
// match of rounds: the clock, life points, the fighters walking and jumping by their input axes,
// and a line for each button pressed. It simulates no combat: the host deals hits with DealDamage.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UFE : MonoBehaviour
{
    class Fighter
    {
        public string tag;
        public CharacterInfoUFE info;
        public ControlsScript controls;
        public AbstractInputController controller;
        public int wins;
    }

    public static GlobalInfo config;

    public static event Action<CharacterInfoUFE, CharacterInfoUFE, StageOptions> OnGameBegin;
    public static event Action<int> OnRoundBegins;
    public static event Action<CharacterInfoUFE, CharacterInfoUFE> OnRoundEnds;
    public static event Action<CharacterInfoUFE, CharacterInfoUFE> OnGameEnds;
    public static event Action<float> OnTimer;
    public static event Action<float, CharacterInfoUFE> OnLifePointsChange;

    public float walkSpeed = 4f;
    public float jumpTime = 0.5f;
    public float startDistance = 10f;

    static UFE instance;
    Fighter[] fighters = new Fighter[0];
    bool starting;
    bool running;
    float timer;
    int round;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The match begins on the engine's next frame.
    /// </summary>
    public static void StartGame(float fadeTime)
    {
        // fadeTime is ignored: the match begins on the next Update with no fade, where UFE fades
        // the screen over that time.
        instance.starting = true;
    }

    public static ControlsScript GetPlayer1ControlsScript() { return instance.fighters[0].controls; }
    public static ControlsScript GetPlayer2ControlsScript() { return instance.fighters[1].controls; }
    public static AbstractInputController GetPlayer1Controller() { return instance.fighters[0].controller; }
    public static AbstractInputController GetPlayer2Controller() { return instance.fighters[1].controller; }

    /// <summary>
    /// For the host: player (1 or 2) loses points of life; at 0 the other one wins the round.
    /// </summary>
    public static void DealDamage(int player, float points)
    {
        if (!instance.running)
            return;
        CharacterInfoUFE info = instance.fighters[player - 1].info;
        info.currentLifePoints = Math.Max(0f, info.currentLifePoints - points);
        OnLifePointsChange?.Invoke(info.currentLifePoints, info);
        if (info.currentLifePoints <= 0f)
            instance.EndRound(2 - player);
    }

    void Update()
    {
        if (starting)
        {
            starting = false;
            fighters = new[] { NewFighter("P1", config.player1Character, config.player1Buttons), NewFighter("P2", config.player2Character, config.player2Buttons) };
            round = 1;
            Debug.Log("UFE: " + config.player1Character.name + " vs " + config.player2Character.name + " on " + config.selectedStage.prefab.name);
            OnGameBegin?.Invoke(config.player1Character, config.player2Character, config.selectedStage);
            BeginRound();
            return;
        }
        if (!running)
            return;
        timer = Math.Max(0f, timer - Time.deltaTime);
        OnTimer?.Invoke(timer);
        foreach (Fighter f in fighters)
            Drive(f);
        // When time runs out the fighter with more life wins the round; a draw goes to player 1.
        if (timer <= 0f)
            EndRound(fighters[0].info.currentLifePoints >= fighters[1].info.currentLifePoints ? 0 : 1);
    }

    Fighter NewFighter(string tag, CharacterInfoUFE info, string[] buttons)
    {
        // The body is a bare object and the character's prefab is not instantiated, where UFE
        // spawns it for each player.
        GameObject body = new GameObject(tag + " " + info.name);
        body.AddComponent<PhysicsScript>();
        AbstractInputController controller = new AbstractInputController();
        controller.horizontalAxis = new InputReferences { inputButtonName = tag + "Horizontal" };
        controller.verticalAxis = new InputReferences { inputButtonName = tag + "Vertical" };
        controller.inputs[controller.horizontalAxis] = new InputEvents();
        controller.inputs[controller.verticalAxis] = new InputEvents();
        foreach (string name in buttons)
        {
            InputReferences button = new InputReferences { inputButtonName = name };
            controller.buttons.Add(button);
            controller.inputs[button] = new InputEvents();
        }
        return new Fighter { tag = tag, info = info, controls = body.AddComponent<ControlsScript>(), controller = controller };
    }

    void BeginRound()
    {
        timer = config.roundOptions.timer;
        for (int i = 0; i < fighters.Length; i++)
        {
            fighters[i].info.currentLifePoints = fighters[i].info.lifePoints;
            fighters[i].controls.transform.position = new Vector3((i - 0.5f) * startDistance, 0, 0);
        }
        running = true;
        OnRoundBegins?.Invoke(round);
        OnTimer?.Invoke(timer);
    }

    /// <summary>
    /// Walks by the horizontal axis, jumps when the vertical one is up, reports each button set;
    /// every input is cleared once read.
    /// </summary>
    void Drive(Fighter f)
    {
        PhysicsScript physics = f.controls.GetComponent<PhysicsScript>();
        physics.jumpLeft -= Time.deltaTime;
        f.controls.transform.position += new Vector3(f.controller.inputs[f.controller.horizontalAxis].axis * walkSpeed * Time.deltaTime, 0, 0);
        if (f.controller.inputs[f.controller.verticalAxis].axis > 0f && !physics.IsJumping())
        {
            physics.jumpLeft = jumpTime;
            Debug.Log(f.tag + " jumps");
        }
        foreach (KeyValuePair<InputReferences, InputEvents> input in f.controller.inputs)
        {
            if (input.Value.button)
                Debug.Log(f.tag + " presses " + input.Key.inputButtonName);
            input.Value.button = false;
            input.Value.axis = input.Value.axisRaw = 0f;
        }
    }

    void EndRound(int winner)
    {
        Fighter won = fighters[winner];
        Fighter lost = fighters[1 - winner];
        running = false;
        Debug.Log("UFE: " + won.tag + " wins round " + round);
        OnRoundEnds?.Invoke(won.info, lost.info);
        if (++won.wins == 2)
            OnGameEnds?.Invoke(won.info, lost.info);
        else
        {
            round++;
            BeginRound();
        }
    }
}

public class GlobalInfo
{
    public CharacterInfoUFE[] characters;
    public StageOptions[] stages;
    public StageOptions selectedStage;
    public CharacterInfoUFE p1CharStorage;
    public CharacterInfoUFE p2CharStorage;
    public CharacterInfoUFE player1Character;
    public CharacterInfoUFE player2Character;
    public RoundOptions roundOptions = new RoundOptions();
    public string[] player1Buttons;
    public string[] player2Buttons;
}

public class RoundOptions
{
    public float timer;
}

public class CharacterInfoUFE : UnityEngine.Object
{
    public GameObject characterPrefab;
    public float lifePoints;
    public float currentLifePoints;
}

public class StageOptions
{
    public GameObject prefab;
}

public enum PossibleStates
{
    Stand,
    Down,
    HitStun
}

public class ControlsScript : MonoBehaviour
{
    public PossibleStates currentState;
    public bool isBlocking;
}

public class PhysicsScript : MonoBehaviour
{
    internal float jumpLeft;

    public bool IsJumping()
    {
        return jumpLeft > 0f;
    }
}

public class HitBoxesScript : MonoBehaviour
{
}

public class InputReferences
{
    public string inputButtonName;
}

public class InputEvents
{
    public float axis;
    public float axisRaw;
    public bool button;
}

public class AbstractInputController
{
    public Dictionary<InputReferences, InputEvents> inputs = new Dictionary<InputReferences, InputEvents>();
    public List<InputReferences> buttons = new List<InputReferences>();
    public InputReferences horizontalAxis;
    public InputReferences verticalAxis;
}
