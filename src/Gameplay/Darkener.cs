/*
 * Singleton overlay that UpdateDarkeness shows only when darker colours are on and VGA is not the
 * filter, because in VGA mode PostEffects uses that setting for the pixel mask instead.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Displayes a darker tint on the screen.
    /// </summary>
    public class Darkener : MonoBehaviour
    {
        private static Darkener Instance;

        private void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public static void UpdateDarkeness()
        {
            Instance.gameObject.SetActive(GameSessionConfiguration.useDarkerColors
                && GameSessionConfiguration.filter != Filter.Vga);
        }
    }
}
