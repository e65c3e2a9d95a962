/*
 * Adds purchased snails and shields to running totals saved in PlayerPrefs; the latest constructed
 * instance becomes Instance.
 */
using UnityEngine;

public class BonusesController : MonoBehaviour
{
    public enum BonusesSource { Purchase }

    private static BonusesController _instance;
    public static BonusesController Instance { get { return _instance; } }

    public BonusesController()
    {
        _instance = this;
    }

    public void AddSnail(int count, BonusesSource source)
    {
        Add("Snails", count, source);
    }

    public void AddShield(int count, BonusesSource source)
    {
        Add("Shields", count, source);
    }

    void Add(string key, int count, BonusesSource source)
    {
        // A key that is not set yet reads as 0, so a first AddSnail(10) stores 10.
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) + count);
        PlayerPrefs.Save();
        Debug.Log(key + " +" + count + " (" + source + "): " + PlayerPrefs.GetInt(key));
    }
}
