/*
 * A singleton holding the inspector-set skins, environment and spawner; the constructor sets
 * Instance, so the last one built is returned.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{
    //--SET THESE IN THE INSPECTOR--------------
    public SkinsController skinsController;
    public EnvController envController;
    public LevelSpawner Spawn;
    public bool DEV_MODE = false;

    //---------------------------------------

    private static GameController _instance;
    public static GameController Instance { get { return _instance; } }

    public GameController()
    {
        _instance = this;
    }
}
