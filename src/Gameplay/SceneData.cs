/*
 * Carries what a scene is built from: music, enter, update and exit codes, wall and scroll limits,
 * background and loadcues. It also derives the scroll limits adjusted for widescreen.
 */
using Sor2NewEra.RomExtract;
using Sor2NewEra.Music;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    ///
    /// This clas doesn't store nor data or settings. It is just a structure
    /// to be used while constructing scenes.
    ///
    /// </summary>
    public class SceneData
    {
        public string MusicName;
        public int SceneEnterCodeId;
        public int SceneUpdateCodeId;
        public SceneExitController.SceneExitType SceneExitCodeId;
        public SceneScreenShakeType ScreenShakeType;
        public SceneStartOffsetType StartOffsetType;
        public bool CenterScreenForWidescreen;

        public int[]                WallLimitsData;
        public int                  WallFlags;
        public int                  scrollXLimit;
        public Vector2Int           DiagonalScrollLimit;

        public IScrollableBackground ScrollableBackground;
        public SceneLoadcuesData     Loadcues;
        public string                alternativePalette;
        

        public bool HasExitCode => SceneExitCodeId != SceneExitController.SceneExitType.None;


        /// <summary>
        /// The extra width is added only when -scrollXLimit is larger than it. Example: -1000 with
        /// an extra width of 50 gives -950 and a left limit of -50. -30 stays -30 with a left limit
        /// of 0.
        /// </summary>
        public int ScrollXLimit => -scrollXLimit > GameModel.HalfScreenExtraWidth
                                   ? scrollXLimit + GameModel.HalfScreenExtraWidth : scrollXLimit;

        public int ScrollXLeftLimit => -scrollXLimit > GameModel.HalfScreenExtraWidth
                                       ? -GameModel.HalfScreenExtraWidth : 0;
        /// <summary>
        /// A zero vector means the scene has no diagonal scroll.
        /// </summary>
        public bool HasDiagonalScroll => DiagonalScrollLimit != Vector2Int.zero;
    }
}
