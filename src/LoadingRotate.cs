using UnityEngine;


public class LoadingRotate : MonoBehaviour {

    Transform tform;
    public float speed = 256f;

	// Use this for initialization
	void Start () {
        // Cached once, since Update uses it every frame.
        tform = transform;
	}
	
	// Update is called once per frame
	void Update () {
        // Scaled by deltaTime, so speed is degrees per second and the spinner stops while
        // timeScale is 0.
        tform.Rotate(tform.forward, Time.deltaTime * speed, Space.Self);
	}
}
