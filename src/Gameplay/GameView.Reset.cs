using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public partial class GameView
    {
        /// <summary>
        /// Drops every entity view and puts the camera back at the origin. The entity views are
        /// built again by the next UpdateView. The positioner is the parent of the entity views; it
        /// is kept across resets and made again once its scene is gone.
        /// </summary>
        public void Reset()
        {
            if (entitiesViews != null)
            {
                foreach (var view in entitiesViews)
                    view.DestroyViewObject();
            }

            entitiesViews = new ItemAutoView[GameModel.EntitiesCount];
            for (int i = 0; i < entitiesViews.Length; i++)
                entitiesViews[i] = new ItemAutoView();

            if (CameraPossitioner == null)
                CameraPossitioner = new GameObject("CameraPossitioner").transform;
            ResetCameraPosition();
        }

        /// <summary>
        /// Also unloads the background of the state being replaced, so the next UpdateView loads
        /// the background of the new state.
        /// </summary>
        public void Reset(in GameModel previousGame)
        {
            UnloadBackgrounds(in previousGame);
            Reset();
        }
    }
}
