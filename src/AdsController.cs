using UnityEngine;

/// <summary>
/// Ads. The ad service is not part of this build: the controller keeps the flag.
/// </summary>
public class AdsController : MonoBehaviour
{
    public bool DisableInterstitials = false;

    private static AdsController _instance;
    public static AdsController Instance { get { return _instance; } }

    public AdsController()
    {
        _instance = this;
    }
}
