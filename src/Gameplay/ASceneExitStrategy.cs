/*
 * Ends a scene in stages. InitializeExit runs when the exit starts, and by default it heals every
 * player. UpdateFrame is then called during the transition, and in this base it does nothing and
 * returns false. Subclasses set how long the exit lasts through ExitFrames and call the protected
 * helpers to schedule the screen fade and the music fade. Both fade helpers compare the music name
 * of the current scene with that of the next scene, so music keeps playing into a scene that uses
 * the same track.
 */
namespace Sor2NewEra.Gameplay
{
    public abstract class ASceneExitStrategy
    {
        /// <summary>
        /// Length of the closing fade in frames. Stage2TruckExitStrategy compares its transition
        /// counter with this value to decide when its scripted walk ends and the fade begins.
        /// </summary>
        public const int FadeFrames = 60;

        public abstract int ExitFrames { get; }

        public virtual bool InitializeExit(IUpdateFrameControllableInfo frameInfo)
        {
            AddHealth(frameInfo);
            return true;
        }

        protected void AddHealth(IUpdateFrameControllableInfo frameInfo, int healthAmount = 8)
        {
            ref GameModel gameState = ref frameInfo.EditableGameState;
            gameState.players.Iterate(ref gameState, (ref GameModel game, ref PlayerModel player) =>
            {
                ref CharacterModel character = ref player.characterModel;
                character.health += healthAmount;
                // Health is capped at 104. A player at 100 who gets the default 8 ends at 104, not
                // 108.
                if (character.health > 104)
                {
                    character.health = 104;
                }
                CharacterController.UpdateVisualHealth(frameInfo, in character, -1, false, true);
                return true;
            }, false);
        }

        protected void ScheduleScreenFadeOut(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            bool fadeOutMusic = true;
            ContentPack pack = ContentPacks.Get(game.pack);
            // The next scene is looked up only when this level has a later scene. On the last
            // scene the flag stays true, so the music fades.
            if (game.sceneId < pack.Levels[game.levelId].Scenes.Length - 1)
            {
                string currentMusicTrack = ContentPacks.GetScene(in game).MusicName;
                string nextMusicTrack = ContentPacks.GetNextScene(in game).MusicName;

                fadeOutMusic = currentMusicTrack != nextMusicTrack;
            }

            // The screen effect is told whether to fade the music as well.
            frameInfo.Schedule(() => new ExitSceneEffect(fadeOutMusic), 0);
        }

        protected void ScheduleMusicFadeOut(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            bool fadeOutMusic = true;
            ContentPack pack = ContentPacks.Get(game.pack);
            if (game.sceneId < pack.Levels[game.levelId].Scenes.Length - 1)
            {
                string currentMusicTrack = ContentPacks.GetScene(in game).MusicName;
                string nextMusicTrack = ContentPacks.GetNextScene(in game).MusicName;

                fadeOutMusic = currentMusicTrack != nextMusicTrack;
            }

            // Returns without scheduling anything when the next scene reuses the current track,
            // which leaves the music playing into it.
            if (!fadeOutMusic)
            {
                return;
            }

            frameInfo.Schedule(() => new FadeOutMusicEffect(4f),
                               0);
        }

        public virtual bool UpdateFrame(IUpdateFrameControllableInfo frameInfo,
                                        AllEntitiesAnimationsController animationsUpdator,
                                        PlayerController[] controllers)
        {
            return false;
        }
    }
}
