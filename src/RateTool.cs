/*
 * Sends the player to the Android store rating page, either through a native rate dialog built
 * from AndtoidRateUrl or by opening that URL directly, and keeps a saved flag recording that the
 * direct link was used. The static methods go through the instance that the constructor stores, so
 * a RateTool must exist in the scene.
 */
using UnityEngine;

/// <summary>
/// Rate tool.
/// </summary>
public class RateTool : MonoBehaviour
{

    //--SET THESE IN THE INSPECTOR--------------

    public string IOSRateURL = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=APP_ID&onlyLatestVersion=true&pageNumber=0&sortOrdering=1&type=Purple+Software";

    public string IOSRateURL7 = "itms-apps://itunes.apple.com/app/idAPP_ID";

    public string AndtoidRateUrl = "market://details?id=com.bundle.name";


    //---------------------------------------

    static private RateTool _instance;
    static public RateTool Instance
    {
        get
        {
            return _instance;
        }
    }

    private RateTool()
    {
        _instance = this;
    }

    
    /// <summary>
    /// Backed by one PlayerPrefsX key that defaults to false; the setter calls PlayerPrefs.Save
    /// right away, so the flag is written immediately rather than only when PlayerPrefs next saves.
    /// </summary>
    public bool WasRateClicked
    {
        get
        {
            return PlayerPrefsX.GetBool("WasRateButtonClicked", false);
        }
        set
        {
            PlayerPrefsX.SetBool("WasRateButtonClicked", value);
            PlayerPrefs.Save();
        }
    }

    //----------------------------------------------

    public static void RateAppPopup()
    {
        string title = "Like this game?";
        string message = "Please rate to support future updates!";
        AndroidRateUsPopUp popUp = AndroidRateUsPopUp.Create(title, message,Instance.AndtoidRateUrl);


        // The close handler only logs the result and shows it in a dialog; only RateAppDirect sets
        // WasRateClicked.
        popUp.ActionComplete += OnRatePopUpCloseAndroid;
    }


    private static void OnRatePopUpCloseAndroid(AndroidDialogResult result) {
        switch(result) {
            case AndroidDialogResult.RATED:
                Debug.Log ("RATED button pressed");
                break;
            
            case AndroidDialogResult.REMIND:
                Debug.Log("REMIND button pressed");
                break;
            
            case AndroidDialogResult.DECLINED:
                Debug.Log("DECLINED button pressed");
                break;
        }
        AN_PoupsProxy.showMessage("Result", result.ToString() + " button pressed");
    }


    public static void RateAppDirect()
    {
        string url = Instance.AndtoidRateUrl;

        Debug.Log("****** REDIRECTING TO RATE URL: " + url);
        Application.OpenURL(url);

        // Marks the direct rate link as used after the store URL has been opened.
        if (Instance)
            Instance.WasRateClicked = true;
    }
}
