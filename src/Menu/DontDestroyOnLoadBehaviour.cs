/*
 * Keeps its GameObject alive across scene loads.
 */
using UnityEngine;

namespace Sor2NewEra.Menu
{
    public class DontDestroyOnLoadBehaviour : MonoBehaviour
    {
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
