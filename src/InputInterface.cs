/*
 * Feeds on-screen and scripted input into the two players' input controllers. When a game begins,
 * OnGameBegin fetches both players' controllers and builds per-player button maps, then sets
 * notNull so that Update starts calling UpdateButInput each frame. UpdateButInput turns pending
 * presses into button events and maps the Joystick component's stick values to player 1's axes. It
 * then applies the FakeInput moves to both players and clears those moves. Presses arrive through
 * the P1Button…Press methods or ButtonPress, which only flag an entry; the controller sees the
 * press on the next UpdateButInput.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InputInterface : MonoBehaviour {
  /// <summary>
  /// Dead zone for the on-screen stick. With a value of 0.3, a stick reading of 0.5 sets the axis
  /// to 1, while a reading of 0.2 leaves the axis unwritten.
  /// </summary>
  [Range(0,1)]
  public float joystickThreshold;

  public static InputInterface Instance;

  /// <summary>
  /// Taken from the same GameObject in Awake; UpdateButInput reads it every frame once a game has
  /// begun.
  /// </summary>
  [HideInInspector] public Joystick jstck;

  private PhysicsScript p1PhysicsScript;

  private PhysicsScript p2PhysicsScript;

  private ControlsScript p1Controls;

  private ControlsScript p2Controls;

  private AbstractInputController p1InputController;

  private AbstractInputController p2InputController;

  public FakeInput p1FakeInput;

  public FakeInput p2FakeInput;

  /// <summary>
  /// Keyed by controller button name and filled in OnGameBegin; a true pressed flag is a press
  /// waiting for the next UpdateButInput.
  /// </summary>
  public Dictionary<string, TrickBool> p1AttackButtons = new Dictionary<string, TrickBool>();
  public Dictionary<string, TrickBool> p2AttackButtons = new Dictionary<string, TrickBool>();

  /// <summary>
  /// Stays false until OnGameBegin has fetched the controllers and filled the maps, so Update does
  /// not call UpdateButInput before they exist.
  /// </summary>
  private bool notNull;

    void Awake() {
      // The last instance to wake is the one reachable through Instance.
      InputInterface.Instance = this;
      jstck = gameObject.GetComponent<Joystick>();
    }

  void Start() {
    // Subscribing here and unsubscribing in OnDestroy keeps a destroyed component from handling
    // later game starts.
    UFE.OnGameBegin += OnGameBegin;
    p1PhysicsScript = SimpleAI.Instance.p1PhysicsScript;
  }

  void OnDestroy() {
    UFE.OnGameBegin -= OnGameBegin;
  }

  void Update () {

  if (!p1PhysicsScript) {
        p1PhysicsScript = SimpleAI.Instance.p1PhysicsScript;

    }
  if (notNull)
    UpdateButInput();
  }

  public void UpdateButInput () {
    // Each pending press is consumed once: its flag is cleared, and every input whose button name
    // matches the key gets button set to true.
    foreach (KeyValuePair<string, TrickBool> keyValue in p1AttackButtons) {
      if (keyValue.Value.pressed) {
      keyValue.Value.pressed = false;
       foreach (KeyValuePair<InputReferences, InputEvents> inputPair in p1InputController.inputs) {
             if (inputPair.Key.inputButtonName == keyValue.Key) {
                inputPair.Value.button = true;
             }

        }

      }

    }
    foreach (KeyValuePair<string, TrickBool> keyValue in p2AttackButtons) {
      if (keyValue.Value.pressed) {
      keyValue.Value.pressed = false;
       foreach (KeyValuePair<InputReferences, InputEvents> inputPair in p2InputController.inputs) {
             if (inputPair.Key.inputButtonName == keyValue.Key) {
                inputPair.Value.button = true;
             }

        }

      }

    }


    // Only player 1 follows the stick, and only past the threshold, where the axis is forced to a
    // full 1 or -1; a reading inside the dead zone writes nothing here.
    if (jstck.vert != 0f) {
      if (jstck.vert > joystickThreshold) {
        InputEvents ev = null;
        p1InputController.inputs.TryGetValue(p1InputController.verticalAxis, out ev);
        ev.axis = 1f;
        ev.axisRaw = 1f;
      }
      if (jstck.vert < -joystickThreshold) {
        InputEvents ev = null;
        p1InputController.inputs.TryGetValue(p1InputController.verticalAxis, out ev);
        ev.axis = -1f;
        ev.axisRaw = -1f;
      }

    }
    if (jstck.hor != 0f) {
      if (jstck.hor > joystickThreshold) {
        InputEvents ev = null;
        p1InputController.inputs.TryGetValue(p1InputController.horizontalAxis, out ev);
        ev.axis = 1f;
        ev.axisRaw = 1f;
      }
      if (jstck.hor < -joystickThreshold) {
        InputEvents ev = null;
        p1InputController.inputs.TryGetValue(p1InputController.horizontalAxis, out ev);
        ev.axis = -1f;
        ev.axisRaw = -1f;
      }
    }

    if (p2FakeInput.vertical != 0) {
      if (p2FakeInput.vertical > 0f) {

        MoveUD(p2InputController, 1f);


      }
      if (p2FakeInput.vertical < 0f) {


        MoveUD(p2InputController, -1f);


      }

    }
    if (p2FakeInput.horizontal != 0) {
      if (p2FakeInput.horizontal > 0f) {

        MoveLR(p2InputController, 1f);


      }
      if (p2FakeInput.horizontal < 0f) {

        MoveLR(p2InputController, -1f);


      }

    }
    // Applied after the stick, so a nonzero p1FakeInput.horizontal overrides the stick's
    // horizontal value for this frame.
    if (p1FakeInput.horizontal != 0) {
      MoveLR(p1InputController, p1FakeInput.horizontal > 0f ? 1f : -1f);
    }
    // Cleared after use, so a move lasts only while it is set again before each call.
    p1FakeInput.horizontal = 0;
    p2FakeInput.horizontal = 0;
    p2FakeInput.vertical = 0;
  }



  /// <summary>
  /// Each of these flags a press for the next UpdateButInput; the indexer throws
  /// KeyNotFoundException if OnGameBegin did not add that name.
  /// </summary>
  public void P1Button1Press() {
    p1AttackButtons["P1Button1"].pressed = true;
  }
  public void P1Button2Press() {
    p1AttackButtons["P1Button2"].pressed = true;
  }
  public void P1Button3Press() {
    p1AttackButtons["P1Button3"].pressed = true;
  }
  public void P1Button4Press() {
    p1AttackButtons["P1Button4"].pressed = true;
  }
  public void P1Button5Press() {
    p1AttackButtons["P1Button5"].pressed = true;
  }
  public void P1Button6Press() {
    p1AttackButtons["P1Button6"].pressed = true;
  }



  /// <summary>
  /// Runs at each game start. Names already in a map are skipped, so the flag objects persist
  /// across games, and entries named P1Start are left out of both maps, player 2's included.
  /// </summary>
  private void OnGameBegin(CharacterInfoUFE player1, CharacterInfoUFE player2, StageOptions stage) {
    p1FakeInput = new FakeInput();
    p2FakeInput = new FakeInput();
    p1Controls = UFE.GetPlayer1ControlsScript();
    p2Controls = UFE.GetPlayer2ControlsScript();
    p1InputController = UFE.GetPlayer1Controller();
    p2InputController = UFE.GetPlayer2Controller();
    p1PhysicsScript = p1Controls.GetComponent<PhysicsScript>();
    p2PhysicsScript = p2Controls.GetComponent<PhysicsScript>();

    foreach (InputReferences newInput in p1InputController.buttons) {
      if (newInput.inputButtonName != "P1Start" && !p1AttackButtons.ContainsKey(newInput.inputButtonName)) {
          p1AttackButtons.Add(newInput.inputButtonName, new TrickBool(false));
       }
    }





    foreach (InputReferences newInput in p2InputController.buttons) {
      if (newInput.inputButtonName != "P1Start" && !p2AttackButtons.ContainsKey(newInput.inputButtonName)) {
          p2AttackButtons.Add(newInput.inputButtonName, new TrickBool(false));
       }
    }
    notNull = true;

  }


  /// <summary>
  /// The controller's inputs must hold an entry for its horizontal axis, as the looked-up event is
  /// written without a check; dir goes to both axis and axisRaw.
  /// </summary>
  public void MoveLR (AbstractInputController ctrl, float dir) {
    InputEvents ev = null;
    ctrl.inputs.TryGetValue(ctrl.horizontalAxis, out ev);
    ev.axis = dir;
    ev.axisRaw = dir;
  }

  public void MoveUD (AbstractInputController ctrl, float dir) {
    InputEvents ev = null;
    ctrl.inputs.TryGetValue(ctrl.verticalAxis, out ev);
    ev.axis = dir;
    ev.axisRaw = dir;
  }

  /// <summary>
  /// Throws KeyNotFoundException if buttName was never added, as is the case before the first
  /// OnGameBegin.
  /// </summary>
  public void ButtonPress(Dictionary<string, TrickBool> dict, string buttName) {
    dict[buttName].pressed = true;
  }

  /// <summary>
  /// A class rather than a bool, so a press can be set or cleared through the stored object without
  /// writing to the dictionary, including inside UpdateButInput's loop over it.
  /// </summary>
  public class TrickBool {
    public bool pressed;
    public TrickBool (bool pressed) {
      this.pressed = pressed;
    }
  }

  public class FakeInput {
    public float horizontal;
    public float vertical;
  }

}
