/*
 * Tints a UITexture toward random picks from a fixed list of eight colours. Each frame the tint
 * eases toward the target by Time.deltaTime, and once a random real-time delay between 0 and
 * MaxInterval has passed, it picks a new target. The tint resets to white on disable.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class LoadingBackgroundColor : MonoBehaviour
{
    UITexture tex;

    Color currentColor;
    Color nextColor;

    List<Color> colors;

    float delay;

    float lastTimeChangedColor;

    public float MaxInterval = 1f;

    void Start()
    {
        tex = GetComponent<UITexture>();
        currentColor = tex.color;
        colors = new List<Color>();

        colors.Add(Color.blue);
        colors.Add(Color.cyan);
        colors.Add(Color.green);
        colors.Add(Color.grey);
        colors.Add(Color.magenta);
        colors.Add(Color.red);
        colors.Add(Color.white);
        colors.Add(Color.yellow);

        NextColor();
    }

    // Update is called once per frame
    void Update()
    {
        // At 60 fps this closes about 1/60 of the remaining gap per frame, so a target is often
        // replaced before the tint reaches it.
        currentColor = Color.Lerp(currentColor, nextColor, Time.deltaTime);

        if (Time.realtimeSinceStartup > lastTimeChangedColor + delay)
            NextColor();

        tex.color = currentColor;
    }

    void NextColor()
    {
        delay = UnityEngine.Random.Range(0f, MaxInterval);
        lastTimeChangedColor = Time.realtimeSinceStartup;

        nextColor = GetRandomColor();
    }

    Color GetRandomColor()
    {
        return colors[UnityEngine.Random.Range(0, colors.Count)];
    }
	
    void OnDisable()
    {
        if (tex)
            tex.color = Color.white;
    }
}
