using UnityEngine;

/// <summary>
/// Scales its object by the spectrum of the music playing.
/// </summary>
public class MusicVisualizer : MonoBehaviour
{
    public float Sensitivity = 20f;

    float[] spectrum = new float[64];
    Vector3 baseScale = Vector3.one;

    /// <summary>
    /// Readies it for the track that starts: the scale it has now is the scale of silence.
    /// </summary>
    public void Init()
    {
        baseScale = transform.localScale;
    }

    public void Update()
    {
        SfxController.Instance.MusicPlayer.GetSpectrumData(spectrum, 0, FFTWindow.BlackmanHarris);
        float level = 0f;
        foreach (float sample in spectrum)
        {
            level += sample;
        }
        transform.localScale = baseScale * (1f + level * Sensitivity);
    }
}
