/*
 * When enabled, it ends any netplay session (posting an empty message briefly), fades the music
 * over one second and loads the title screen.
 */
using Sor2NewEra.Music;
using Sor2NewEra.Netplay;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Sor2NewEra.Menu
{
    public class ReturnToMenuAfterGameBehaviour : MonoBehaviour
    {
        private void OnEnable()
        {
            if (NetplayBehaviour.Instance.IsConnected)
            {
                NetplayBehaviour.Instance.Disconnect();
                ErrorDisplayBehaviour.LogMessage("", 0.1f);
            }
            MusicBehaviour.Instance.FadeOut(1);
            SceneManager.LoadScene("TitleScreen");
        }
    }
}
