// Stand-in for the NGUI widgets: only the state that the game's scripts set and the host prints.
// It draws nothing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
}

public class UITexture : UIWidget
{
}

public class UISlider : MonoBehaviour
{
    public float value = 1f;
}
