// Stand-ins for the game-services, analytics and cross-promotion services, not the real ones: each
// prints what it was asked to do.
using System;
using UnityEngine;

public class UnityGameCenter
{
    static readonly UnityGameCenter s_instance = new UnityGameCenter();

    public static UnityGameCenter getInstance()
    {
        return s_instance;
    }

    public void ShowAchievements()
    {
        Console.WriteLine("game center: show achievements");
    }

    public void ShowLeaderboard()
    {
        Console.WriteLine("game center: show leaderboard");
    }

    public void ResetAllAchievements()
    {
        Console.WriteLine("game center: reset all achievements");
    }
}

// Added as components at start-up; the game calls nothing on them.
public class GameCircleManager : MonoBehaviour { }

public class AmazonGameCircleController : MonoBehaviour { }

public class GoogleGameServiceController : MonoBehaviour { }

public static class GoogleAnalyticsController
{
    public static void EventButtonClick(string name)
    {
        Console.WriteLine("analytics: button " + name);
    }
}

public class PromotionController : MonoBehaviour
{
    public void Complete()
    {
        Console.WriteLine("promotion: complete");
    }
}
