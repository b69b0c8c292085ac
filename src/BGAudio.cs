/*
 * Starts background music by playing the AudioSource on its object.
 */
using UnityEngine;

public class BGAudio : MonoBehaviour
{
    public void PlayGameMusic()
    {
        audio.Play();
    }
}
