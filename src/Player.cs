using UnityEngine;

/// <summary>
/// A skin the player can play with.
/// </summary>
public class Player : MonoBehaviour
{
    //--SET THESE IN THE INSPECTOR--------------
    public int ID;
    public string Label;
    public SkinPurchaseIDs PurchaseIds = new SkinPurchaseIDs();
    public SkinAchievementIDs AchievementIds = new SkinAchievementIDs();
}
