/*
 * A singleton that records a special-offer purchase as a saved PlayerPrefs flag; Instance is the
 * last instance constructed.
 */
using UnityEngine;

public class GameSession : MonoBehaviour
{
    private static GameSession _instance;
    public static GameSession Instance { get { return _instance; } }

    public GameSession()
    {
        _instance = this;
    }

    public void OnSpecialOfferBought()
    {
        PlayerPrefsX.SetBool("SpecialOfferBought", true);
        PlayerPrefs.Save();
        Debug.Log("Special offer bought");
    }
}
