/*
 * Holds the current weather effect so that other code can reach it.
 */
using UnityEngine;

public class EnvController : MonoBehaviour
{
    public WeatherEffect CurrentWeatherEffect;
}
