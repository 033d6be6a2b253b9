/*
 * Lets a content pack build its HUD under a root transform from a read-only game model.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public interface IHudProvider
    {
        void SetupHud(Transform root, in GameModel game);
    }
}
