namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Art, animations and logic of one entity of a pack. ROM entities fill the protected fields
    /// in their constructor; others build each part on first use through the Setup methods, and
    /// UnloadProtectedFields lets them be built again.
    /// </summary>
    public abstract class AEntityData
    {
        private readonly int pack;
        private readonly string name;

        protected ASpriteProvider iconSprite;
        protected IGameObjectProvider largeIconSprite;
        protected ASpriteProvider[] spriteFrames;
        protected LogicData logicData;
        protected AnimationsSetData animationsSetData;

        public string Name => name;

        /// <summary>
        /// Whether the frames hold palette indexes, drawn through the palette material.
        /// </summary>
        public virtual bool UsePalette => false;

        protected AEntityData(int pack, string name)
        {
            this.pack = pack;
            this.name = name;
        }

        public ASpriteProvider GetIconSprite()
        {
            return iconSprite ??= SetupIconSprite();
        }

        public IGameObjectProvider GetLargeIconSprite()
        {
            return largeIconSprite;
        }

        public ASpriteProvider[] GetSpriteFrames()
        {
            SetupSpriteFrames();
            return spriteFrames;
        }

        /// <summary>
        /// Data read from a file has no precomputed frame starts yet, so they are computed once
        /// it is loaded.
        /// </summary>
        public AnimationsSetData GetAnimationsData()
        {
            if (animationsSetData == null)
            {
                animationsSetData = SetupAnimationsData();
                animationsSetData?.PrecomputeInitialFramesOnAllAnimations();
            }
            return animationsSetData;
        }

        public LogicData GetLogicData()
        {
            return logicData ??= SetupLogicsData();
        }

        /// <summary>
        /// The frame shown at a given progress (in ticks) of an animation; null when the entity
        /// has no such animation.
        /// </summary>
        public AnimationFrameData GetFrameData(int animationId, int frameProgress)
        {
            AnimationData[] animations = GetAnimationsData()?.animations;
            if (animations == null || animationId < 0 || animationId >= animations.Length || animations[animationId] == null)
                return null;

            AnimationData animation = animations[animationId];
            return animation.frames[animation.GetFrameIndex(frameProgress)];
        }

        /// <summary>
        /// Entities without an icon file or ROM icon have none.
        /// </summary>
        protected virtual ASpriteProvider SetupIconSprite()
        {
            return null;
        }

        /// <summary>
        /// ROM sprites carry their own pivots, so only entities read from files have settings.
        /// </summary>
        protected virtual SpriteSettingsData SetupSpriteSettingsData()
        {
            return null;
        }

        protected virtual AnimationsSetData SetupAnimationsData()
        {
            return null;
        }

        protected virtual LogicData SetupLogicsData()
        {
            return null;
        }

        /// <summary>
        /// An entity whose constructor built no frames has an empty set.
        /// </summary>
        protected virtual void SetupSpriteFrames()
        {
            spriteFrames ??= new ASpriteProvider[0];
        }

        /// <summary>
        /// Releases the sprites and drops every built part, so the next use builds it again.
        /// </summary>
        protected virtual void UnloadProtectedFields()
        {
            iconSprite?.Unload();
            if (spriteFrames != null)
            {
                foreach (ASpriteProvider frame in spriteFrames)
                {
                    frame?.Unload();
                }
            }
            iconSprite = null;
            spriteFrames = null;
            logicData = null;
            animationsSetData = null;
        }
    }
}
