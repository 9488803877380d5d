/*
 * Plays the assigned AudioSource clip once at its set volume.
 */
using UnityEngine;

public class AudioButton : MonoBehaviour
{
    public AudioSource soundEffect;

    public void MouseHover()
    {
        soundEffect.PlayOneShot(soundEffect.clip, soundEffect.volume);
    }
}
