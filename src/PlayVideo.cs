/*
 * Shows the VideoPlayer's texture through the material's albedoMap and, when a looping video ends,
 * restarts this object's AudioSource if there is one.
 */
using System;
using FalcoEngine;

public class PlayVideo : MonoBehaviour
{
    public Material material;

    // Object init
    void Start()
    {
        VideoPlayer videoPlayer = GetComponent<VideoPlayer>();
        material.SetParameter("albedoMap", videoPlayer.texture);
        // Set callback for when video has ended playing
        videoPlayer.onEnded += Player_onEnded;
    }
    void Player_onEnded(VideoPlayer sender)
    {
        // Only looping videos restart the sound; a non-looping video leaves the audio alone when
        // it ends.
        if (sender.loop)
        {
            AudioSource audioPlayer = GetComponent<AudioSource>();
            if (audioPlayer != null)
            {
                audioPlayer.Play();
            }
        }
    }

    // Object update
    void Update()
    {
    }
}
