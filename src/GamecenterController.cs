using UnityEngine;

/// <summary>
/// Achievements. The achievements service is not part of this build: the controller logs each report.
/// </summary>
public class GamecenterController : MonoBehaviour
{
    private static GamecenterController _instance;
    public static GamecenterController Instance { get { return _instance; } }

    public GamecenterController()
    {
        _instance = this;
    }

    public void ReportAchievement(SkinAchievementIDs ids, float percent)
    {
        Debug.Log("Achievement reported: " + ids.AndroidAchievementID + " " + percent + "%");
    }
}
