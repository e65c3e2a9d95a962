/*
 * Holds the level that is currently in play.
 */
using UnityEngine;

public class LevelSpawner : MonoBehaviour
{
    public Level CurrentLevel;
}
