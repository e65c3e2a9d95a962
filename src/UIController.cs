/*
 * A singleton that tracks the current screen name, which starts at Menu; the post-purchase call
 * switches it to LevelComplete.
 */
using UnityEngine;

public class UIController : MonoBehaviour
{
    public string Screen = "Menu";

    private static UIController _instance;
    public static UIController Instance { get { return _instance; } }

    public UIController()
    {
        _instance = this;
    }

    public void ShowLevelCompleteScreenAfterPurchase(Player skin)
    {
        Screen = "LevelComplete";
        Debug.Log("Screen " + Screen + " shows skin " + skin.name);
    }
}
