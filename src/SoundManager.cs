using UnityEngine;

/// <summary>
/// Plays the game's sound effects once each on the AudioSource of its object; a state with no clip
/// plays nothing.
/// </summary>
public class SoundManager : SingeltonBase<SoundManager>
{
    /// <summary>
    /// Indexed by GameManager.SoundState.
    /// </summary>
    public AudioClip[] clips = { };
    public AudioClip fireworksClip;

    public void Play(GameManager.SoundState sound)
    {
        int i = (int)sound;
        if (i < clips.Length && clips[i])
        {
            GetComponent<AudioSource>().PlayOneShot(clips[i]);
        }
    }

    public void Fireworks()
    {
        if (fireworksClip)
        {
            GetComponent<AudioSource>().PlayOneShot(fireworksClip);
        }
    }
}
