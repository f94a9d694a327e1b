/*
 * Shows the saved "Best Score" from PlayerPrefs on this object's UILabel once at start, or 0 if
 * none is saved.
 */
using UnityEngine;

public class BScore : MonoBehaviour {

    int bScore;

    // Use this for initialization
    void Start ()
    {
        if (PlayerPrefs.HasKey("Best Score"))
        {
            bScore = PlayerPrefs.GetInt("Best Score");
        } else
        {
            bScore = 0;
        }

        gameObject.GetComponent<UILabel>().text = bScore.ToString();
    }
	
}
