/*
 * Lists the skins and saves each unlock as a PlayerPrefs flag whose key joins "SkinUnlocked" and
 * the ID, as in SkinUnlocked2.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinsController : MonoBehaviour
{
    //--SET THESE IN THE INSPECTOR--------------
    public List<Player> playerPrefabs = new List<Player>();

    //---------------------------------------

    public void UnlockSkin(int id)
    {
        PlayerPrefsX.SetBool("SkinUnlocked" + id, true);
        PlayerPrefs.Save();
        Debug.Log("Skin unlocked: " + id);
    }
}
