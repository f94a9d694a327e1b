/*
 * Turns a touch on the left half of the screen, or a mouse drag in the editor, into a virtual
 * stick whose readings land in hor and vert. A press starting in that area anchors the stick at
 * its start point. While the same finger or mouse button stays down, the offset from that point,
 * clamped to maxRadius, becomes two values from -1 to 1. Update picks the touch or mouse path each
 * frame and zeroes the outputs while the stick is inactive. OnGUI draws the stick where it sits,
 * plus a fire button image while the menu is inactive.
 */
using UnityEngine;
using System.Linq;

public class Joystick : MonoBehaviour {

    public float hor;
    public float vert;

    public Texture2D foregroundTexture;
    public Texture2D backgroundTexture;
    public Texture2D fireButtonTexture;

    /// <summary>
    /// Sized from the screen when the component is created: x runs from 0 to half the width over
    /// the full height. Since the area spans the whole height, containment depends only on x, so
    /// y-up touch and mouse positions need no flip.
    /// </summary>
    private Rect joystickArea = new Rect(0, 0, Screen.width/2, Screen.height);
    private Rect fireButtonArea = new Rect(Screen.width*3/4, Screen.height/2, Screen.height/8, Screen.height/8);

    private bool isActive;

    private Rect joyBGrct;
    private Rect joyFGrct;
    /// <summary>
    /// Integer division happens before the float conversion: at a height of 1080, maxRadius is 67
    /// and both stick sizes are 135.
    /// </summary>
    private float maxRadius = Screen.height / 16;
    private float joyBGSize = Screen.height / 8;
    private float joyFGSize = Screen.height / 8;

    void Start() {

    }

    private JoysticInput tmp;
    private Vector2 bgpos;
    private Vector2 fgpos;
    private Touch[] tchs;
    private Touch neededTouch;
    private Vector2 startPos;
    private Vector2 currPos;
    private int tid;
    private float h;
    private float v;
    private float offset;
    private float offsetCoef;
    private float currAngle;

    void Update() {

        // Both paths share isActive and startPos, so in the editor, where there are no touches, the
        // touch path would end the mouse's stick: it runs on devices only.
        if (!Application.isEditor)
            tmp = CheckJoysticInput();
        if (isActive) {
            hor = tmp.horizontal;
            vert = tmp.vertical;
        } else {
            hor = 0;
            vert = 0;
        }

        // In the editor the mouse drives the stick.
        if (Application.isEditor) {
            tmp = DemoMode();
            if (isActive) {
                hor = tmp.horizontal;
                vert = tmp.vertical;
            } else {
                hor = 0;
                vert = 0;
            }
        }

    }

    /// <summary>
    /// GUI rectangles measure y from the top, which is why the stick rects are built with InvertY.
    /// </summary>
    void OnGUI() {
        if (isActive) {
            GUI.DrawTexture(joyBGrct, backgroundTexture);
            GUI.DrawTexture(joyFGrct, foregroundTexture);
        }

        if (NGameMenu.Instance.State == NGameMenu.UIState.Inactive) {
            GUI.DrawTexture(fireButtonArea, fireButtonTexture);
        }
    }
   
    /// <summary>
    /// Returns zero on the frame a touch is picked up and whenever no stick is active. Later frames
    /// follow that touch by fingerId, so other fingers do not move the stick.
    /// </summary>
    public JoysticInput CheckJoysticInput() {
        var inpt = new JoysticInput(0, 0);

        if (!isActive) {
            if (NGameMenu.Instance.State == NGameMenu.UIState.Inactive) {
                if (Input.touchCount > 0) {

                    tchs = Input.touches;
                    if (CheckNewTouch(tchs, out neededTouch)) {

                        startPos = neededTouch.position;
                        currPos = startPos;
                        tid = neededTouch.fingerId;
                        bgpos = startPos;
                        fgpos = startPos;
                        isActive = true;
                    }
                    return inpt;
                }
                return inpt;
            }
            return inpt;
        } else {
            if (GetTouchByID(tid, out neededTouch)) {
                currPos = neededTouch.position;
                bgpos = startPos;
                // The knob sits at the start point plus the drag, cut to maxRadius: a 100-pixel
                // drag with maxRadius 67 places it 67 pixels out in the same direction.
                fgpos = startPos + ((currPos - startPos).magnitude <= maxRadius ? (currPos - startPos) : (currPos - startPos).normalized * maxRadius);
                offset = (fgpos - bgpos).magnitude;
                offsetCoef = offset / maxRadius;
                // Vector2.Angle is unsigned, so the cosine carries the sign, and dividing by sin
                // 45° lets an axis reach full value within 45° of it. Straight right at full
                // radius gives cos 0 / 0.707 = 1.41, clamped to 1, so horizontal is 1; the
                // vertical angle is 90°, so vertical is 0. At 45° both axes give 1, and a
                // half-radius drag halves each value. With no drag, offsetCoef is 0, so both
                // outputs are 0.
                var h = (Mathf.Cos(Vector2.Angle(Vector2.right, (fgpos - bgpos)) * Mathf.Deg2Rad) / Mathf.Sin(45 * Mathf.Deg2Rad));
                inpt.horizontal =  offsetCoef * (Mathf.Abs(h) > 1f ? Mathf.Sign(h) : h);
                var v = (Mathf.Cos(Vector2.Angle(Vector2.up, (fgpos - bgpos)) * Mathf.Deg2Rad) / Mathf.Sin(45 * Mathf.Deg2Rad));
                inpt.vertical = offsetCoef * (Mathf.Abs(v) > 1f ? Mathf.Sign(v) : v);
                joyBGrct = new Rect(bgpos.x - joyBGSize / 2f, InvertY(bgpos.y) - joyBGSize / 2f, joyBGSize, joyBGSize);
                joyFGrct = new Rect(fgpos.x - joyFGSize / 2f, InvertY(fgpos.y) - joyFGSize / 2f, joyFGSize, joyFGSize);
                return inpt;
            }

            // Losing the finger ends the stick; the next touch that begins in the area starts a
            // fresh one.
            isActive = false;
            return inpt;
        }
    }

    /// <summary>
    /// Same mapping as CheckJoysticInput, driven by the left mouse button: the press must start in
    /// joystickArea, and the stick lasts while the button is held.
    /// </summary>
    JoysticInput DemoMode() {
        var inpt = new JoysticInput(0, 0);
        if (!isActive) {
            if (NGameMenu.Instance.State == NGameMenu.UIState.Inactive) {
                if (Input.GetMouseButtonDown(0) && joystickArea.Contains(Input.mousePosition)) {

                    startPos = Input.mousePosition;
                    currPos = startPos;
                    bgpos = startPos;
                    fgpos = startPos;
                    isActive = true;
                }
                return inpt;
            }
            return inpt;

        } else {
            if (Input.GetMouseButton(0)) {
                currPos = Input.mousePosition;
                bgpos = startPos;
                fgpos = startPos + ((currPos - startPos).magnitude <= maxRadius ? (currPos - startPos) : (currPos - startPos).normalized * maxRadius);
                offset = (fgpos - bgpos).magnitude;
                offsetCoef = offset / maxRadius;
                var h = (Mathf.Cos(Vector2.Angle(Vector2.right, (fgpos - bgpos)) * Mathf.Deg2Rad) / Mathf.Sin(45 * Mathf.Deg2Rad));
                inpt.horizontal = offsetCoef * (Mathf.Abs(h) > 1f ? Mathf.Sign(h) : h);
                var v = (Mathf.Cos(Vector2.Angle(Vector2.up, (fgpos - bgpos)) * Mathf.Deg2Rad) / Mathf.Sin(45 * Mathf.Deg2Rad));
                inpt.vertical = offsetCoef * (Mathf.Abs(v) > 1f ? Mathf.Sign(v) : v);
                joyBGrct = new Rect(bgpos.x - joyBGSize / 2f, InvertY(bgpos.y) - joyBGSize / 2f, joyBGSize, joyBGSize);
                joyFGrct = new Rect(fgpos.x - joyFGSize / 2f, InvertY(fgpos.y) - joyFGSize / 2f, joyFGSize, joyFGSize);
                return inpt;
            }

            isActive = false;
            return inpt;
        }
    }

    /// <summary>
    /// Returns the first touch that began this frame inside joystickArea; otherwise returns false
    /// with a default Touch.
    /// </summary>
    public bool CheckNewTouch(Touch[] ts, out Touch tch1) {
        if (Input.touchCount > 0) {
            foreach (var i in ts) {
                if (i.phase == TouchPhase.Began && joystickArea.Contains(i.position)) {
                    tch1 = i;
                    return true;
                }
            }
            tch1 = new Touch();
            return false;
        }
        tch1 = new Touch();
        return false;
    }

    /// <summary>
    /// Returns false when that finger is no longer among the current touches.
    /// </summary>
    public bool GetTouchByID(int id, out Touch touch) {
        if (Input.touchCount > 0) {
            Touch[] tc = Input.touches;
            foreach (var i in tc) {
                if (i.fingerId == id) {
                    touch = i;
                    return true;
                }
            }
            touch = new Touch();
            return false;
        }
        touch = new Touch();
        return false;
    }

    /// <summary>
    /// Converts between screen coordinates, with y up, and GUI coordinates, with y down: at a
    /// height of 1080, a y of 1000 becomes 80.
    /// </summary>
    float InvertY(float i) {
        return Screen.height - i;
    }
    Vector2 InvertY(Vector2 i) {
        i.y = Screen.height - i.y;
        return i;
    }
    Vector3 InvertY(Vector3 i) {
        i.y = Screen.height - i.y;
        return i;
    }

    public struct JoysticInput {

        /// <summary>
        /// Takes vertical first, then horizontal.
        /// </summary>
        public JoysticInput(float p1, float p2) {
            this.vertical = p1;
            this.horizontal = p2;
        }
        public float vertical;
        public float horizontal;
    }
}
