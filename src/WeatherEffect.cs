/*
 * Mutes or unmutes the weather's audio source; WeatherSound must be set first.
 */
using UnityEngine;

public class WeatherEffect : MonoBehaviour
{
    public AudioSource WeatherSound;

    public void Mute(bool mute)
    {
        WeatherSound.mute = mute;
    }
}
