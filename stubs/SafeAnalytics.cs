// Stand-in for the analytics service (SafeAnalytics): writes a line for each click it is told of.
public static class SafeAnalytics
{
    public static void ButtonClick(string name)
    {
        UnityEngine.Debug.Log("Analytics: click " + name);
    }
}
