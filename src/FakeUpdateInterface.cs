/*
 * Display side of a fake update screen: Update copies Status into the label every frame, and
 * SetRotateSpeed scales a 0–1 value by MaxRotateSpeed for the spinner.
 */
using UnityEngine;

public class FakeUpdateInterface : MonoBehaviour
{
    public LoadingBackgroundColor back;
    public UILabel LoadingLabel;
    public LoadingRotate Rotator;
    public bool colorize;

    public float MaxRotateSpeed = 256f;

    // Use this for initialization
    void Start()
    {
        back.enabled = colorize;
    }

    public string Status = "TEST";

    // Update is called once per frame
    void Update()
    {
        LoadingLabel.text = Status;
	}

    public void SetRotateSpeed(float value)
    {
        // For example, 0.5 with the default 256 gives 128.
        Rotator.speed = value * MaxRotateSpeed;
    }
}
