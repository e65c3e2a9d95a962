using UnityEngine;

public class Level : MonoBehaviour
{
    //--SET THESE IN THE INSPECTOR--------------
    public AudioClip MusicClip;
    public AudioClip MenuMusicClip;
    public MusicVisualizer MusicVisualizer;
}
