/*
 * Registers itself as the shared Instance in Awake, and PlayClick plays the assigned click source.
 */
using UnityEngine;

public class SoundPlayer : MonoBehaviour
{
    public static SoundPlayer Instance;

    public AudioSource click;

    void Awake()
    {
        Instance = this;
    }

    public void PlayClick()
    {
        click.Play();
    }
}
