/*
 * Plays one of six assigned clips on this object's audioSource. Each method sets that single
 * source's clip and starts it, so all sounds share one channel. GameController calls these only
 * while effects are on.
 */
using FalcoEngine;

public class PlaySound : MonoBehaviour
{
   
    public AudioClip WinSound;
    public AudioClip ClickSound;
    public AudioClip CubeClickSound;
    public AudioClip CubeWasPlacedSound;
    public AudioClip JumpSound;
    public AudioClip DieSound;

    void Start()
    {
    }

    public void PlayWinSound()
    {
        audioSource.audioClip = WinSound;
        audioSource.Play();
    }

    public void PlayClickSound()
    {
        audioSource.audioClip = ClickSound;
        audioSource.Play();
    }

    public void PlayCubeClickSound()
    {
        audioSource.audioClip = CubeClickSound;
        audioSource.Play();
    }

    public void PlayCubeWasPlacedSound()
    {
        audioSource.audioClip = CubeWasPlacedSound;
        audioSource.Play();
    }

    public void PlayJumpSound()
    {
        audioSource.audioClip = JumpSound;
        audioSource.Play();
    }

    public void PlayDieSound()
    {
        audioSource.audioClip = DieSound;
        audioSource.Play();
    }

}
