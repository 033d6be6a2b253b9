/*
 * Explosion enemy modes. The spawner variants 18DC2, 18DF8 and 18E74 count a per-enemy delay down
 * in movementSpeed; each time it hits zero while distance is non-zero, they spawn a sub-explosion
 * at the next bitsOffsets entry. They pass objectMode 0xA, 6 or 8 respectively, and all then run
 * the shared animation in ExplosionController_18E96.Update. That animation walks a chain of linked
 * sub-items through referencedObjectId and moves each link by fixed screen steps on a script keyed
 * by modeTimer. enemy.distance counts the remaining spawns and indexes bitsOffsets,
 * enemy.movementSpeed is the spawn delay, and enemy.modeTimer is the animation clock.
 */
namespace Sor2NewEra.Gameplay
{
    public class ExplosionController_18DC2 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref CharacterModel character = ref enemy.characterModel;
            // Unlike the other spawners, this one runs the hit check first on every frame.
            controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, true, true);

            // The || short-circuits: with distance 0 the delay is left alone. Otherwise
            // movementSpeed is decremented, and a sub-explosion spawns only when it reaches 0. For
            // example, from 1 it spawns this frame, and sub_18E1A reloads it to 0xF.
            if (enemy.distance == 0 || --enemy.movementSpeed != 0) // d4 == 0 || --d5 != 0
            {
                ExplosionController_18E96.Update(frameInfo, ref enemy);
                return;
            }

            ExplosionController_18DF8.sub_18E1A(ref enemy, out var o, out var d3, out var d7);
            // This variant uses objectMode 0xA; ExplosionController_18DF8 uses 6 and
            // ExplosionController_18E74 uses 8.
            ExplosionController_18DF8.CallSpawnSubExplosion_18C44(frameInfo, o, 0xA, d3, d7);
            ExplosionController_18E96.Update(frameInfo, ref enemy);
        }
    }

    public class ExplosionController_18DF8 : IEnemyMoveController
    {
        /// <summary>
        /// Ten spawn offsets; each axis is 0 or ±(1 &lt;&lt; 20) = ±1048576. The table is indexed
        /// by the decremented distance, so spawns walk it from the end. distance must start at 10
        /// or less, or the lookup throws.
        /// </summary>
        private static IntVector2Model[] bitsOffsets = new IntVector2Model[10] {
            new IntVector2Model(1 << 16 << 4, 1 << 16 << 4),
            new IntVector2Model(-(1 << 16 << 4), 0),
            new IntVector2Model(1 << 16 << 4, -(1 << 16 << 4)),
            new IntVector2Model(-(1 << 16 << 4), 0),
            new IntVector2Model(0, 1 << 16 << 4),
            new IntVector2Model(1 << 16 << 4, -(1 << 16 << 4)),

            new IntVector2Model(0, 1 << 16 << 4),
            new IntVector2Model(-(1 << 16 << 4), -(1 << 16 << 4)),
            new IntVector2Model(1 << 16 << 4, 0),
            new IntVector2Model(-(1 << 16 << 4), 1 << 16 << 4)
        };

        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            if (enemy.distance == 0 || --enemy.movementSpeed != 0) // d4 == 0 || --d5 != 0
            {
                ExplosionController_18E96.Update(frameInfo, ref enemy);
                return;
            }

            sub_18E1A(ref enemy, out var o, out var d3, out var d7);
            CallSpawnSubExplosion_18C44(frameInfo, o, 6, d3, d7);
            ExplosionController_18E96.Update(frameInfo, ref enemy);
        }

        public static void CallSpawnSubExplosion_18C44(IUpdateFrameControllableInfo frameInfo, IntVector2Model position_d0_d1, int objectMode_d2, int direction_d3, int velocityY_d7)
        {
            var x = position_d0_d1.x;
            // The second position keeps x and adds velocityY_d7 to y; both positions, plus x on
            // its own, go to CharacterController.SpawnSubExplosion_18C74.
            var b = new IntVector2Model(x, (int)(velocityY_d7 + position_d0_d1.y));
            CharacterController.SpawnSubExplosion_18C74(frameInfo, position_d0_d1, objectMode_d2, direction_d3, x, b, velocityY_d7);
        }

        /// <summary>
        /// Consumes one spawn: it reloads the delay to 0xF and decrements distance. It returns the
        /// item's position plus the offset for the new distance, the item's velocity3.y, and the
        /// new distance as direction. For example, distance 3 becomes 2, giving bitsOffsets[2] =
        /// (+1048576, -1048576) added to the current position.
        /// </summary>
        public static void sub_18E1A(ref EnemyModel enemy, out IntVector2Model pos_d0_d1, out int direction_d3, out int velocityY_d7)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;

            /* Unit itemModel->name = 0xD at 0x18E1E */
            enemy.movementSpeed = 0xF;
            enemy.distance--;
            pos_d0_d1 = bitsOffsets[enemy.distance] + item.position;
            velocityY_d7 = item.velocity3.y;
            direction_d3 = enemy.distance;
        }
    }

    public class ExplosionController_18E74 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // Same spawn countdown as the other variants, with objectMode 8, but it finishes
            // through ExplosionController_18E90 so the hit check also runs.
            if (enemy.distance == 0 || --enemy.movementSpeed != 0) // d4 == 0 || --d5 != 0
            {
                ExplosionController_18E90.Update(frameInfo, ref enemy, controller);
                return;
            }

            ExplosionController_18DF8.sub_18E1A(ref enemy, out var o, out var d3, out var d7);
            ExplosionController_18DF8.CallSpawnSubExplosion_18C44(frameInfo, o, 8, d3, d7);
            ExplosionController_18E90.Update(frameInfo, ref enemy, controller);
        }
    }

    public class ExplosionController_18E90 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }
        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // Hit check with a single true argument, then the shared animation.
            controller.CheckHittingEntities_4FB2(frameInfo, ref enemy.characterModel, true);
            ExplosionController_18E96.Update(frameInfo, ref enemy);
        }
    }

    public class ExplosionController_18E96 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy);
        }

        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy)
        {
            // Chain links are reached one after another through referencedObjectId, and each move
            // helper returns the next link's id. Frames 1-2 move links 1-2. Frame 3 moves them
            // hidden and plays sound "25". Frames 4-6 move links 1-4. Frame 7 shows links 1-2 and
            // hides 3-4. From frame 8, links 1-4 move every frame until link 4's animation ends.
            var _gameController = frameInfo.Controller;
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel item_subItem = ref item.subItemModel;

            int entityId = item_subItem.objectIndex;

            // With hasImprovements on, the explosion is set to ignore walls on every frame.
            if (GameSessionConfiguration.data.hasImprovements)
                FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);

            // Bit 0 of movingDinrection gives the direction every chain link moves in.
            var isFacingRight = (enemy.movingDinrection & 1) == 1; // d3

            /* Auto disable this sprite on animation over */
            if (item_subItem.IsAnimationOver())
                item_subItem.ignoreRendering = true; // Not required if the item has not multiples disableRendering attributes

            // Incremented before the checks, so the first frame sees 1. The 0x1B (27) test comes
            // first, so it wins over the frame-8-onward branch.
            enemy.modeTimer++;

            /* Clear explosition */
            if (enemy.modeTimer == 0x1B)
            {
                ClearExplosion_18F8A(ref game, ref item, _gameController);
            }
            /* Spawn - 2 frames */
            else if (enemy.modeTimer <= 2)
            {
                sub_18EDE(ref game, ref item_subItem, isFacingRight);
            }
            /* Spawn end/return value 4 frames then first animation */
            else if (enemy.modeTimer == 3)
            {
                var nextId = item_subItem.referencedObjectId;
                nextId = UpdateExplosionBit_Up_18FC6(ref game, nextId, isFacingRight, true);
                UpdateExplosionBitMoving_Down_18FF4(ref game, nextId, isFacingRight, true);
                frameInfo.Schedule(() => new AudioEffect(entityId, ContentPacks.OriginalPackHash, "25", AudioEffect.Channel.voice, false), 0);
            }
            /* 3 Frames previous animation */
            else if (enemy.modeTimer <= 6)
            {
                var nextId = sub_18EDE(ref game, ref item_subItem, isFacingRight);
                nextId = UpdateExplosionBitMoving_DownSlow_19022(ref game, nextId, isFacingRight);
                UpdateExplosionBitMoving_UpSlow_19050(ref game, nextId, isFacingRight);
            }
            /* 4 Frames "second animation" */
            else if (enemy.modeTimer == 7)
            {
                var nextId = sub_18EDE(ref game, ref item_subItem, isFacingRight);
                nextId = UpdateExplosionBitMoving_DownSlow_19022(ref game, nextId, isFacingRight, true);
                UpdateExplosionBitMoving_UpSlow_19050(ref game, nextId, isFacingRight, true);
            }
            /* 19 Frames of the second animation */
            else
            {
                var nextId = item_subItem.referencedObjectId;
                HideIfAnimationOver(ref game, nextId);
                nextId = UpdateExplosionBit_Up_18FC6(ref game, nextId, isFacingRight);
                HideIfAnimationOver(ref game, nextId);
                nextId = UpdateExplosionBitMoving_Down_18FF4(ref game, nextId, isFacingRight, true);
                HideIfAnimationOver(ref game, nextId);
                nextId = UpdateExplosionBitMoving_DownSlow_19022(ref game, nextId, isFacingRight);
                HideIfAnimationOver(ref game, nextId);
                UpdateExplosionBitMoving_UpSlow_19050(ref game, nextId, isFacingRight);

                // nextId still holds link 4 here, because the id returned by the last move is not
                // stored; that link's finished animation ends the explosion.
                var lastItemAnimationOver = false;
                game.ActOnSubItem(nextId, (ref GameModel game, ref SubItemModel subItem) =>
                {
                    lastItemAnimationOver = subItem.IsAnimationOver();
                });

                /* Clear only when the last item is over (e3 == 0) */
                if (lastItemAnimationOver)
                {
                    ClearExplosion_18F8A(ref game, ref item, _gameController);
                }
            }
        }

        private static void ClearExplosion_18F8A(ref GameModel game, ref ItemModel item, GameController gameController)
        {
            // Releases the chain through ClearReferencedItems_570A, then zeroes objectMode and
            // status1 on the explosion's own item.
            ref SubItemModel subItem = ref item.subItemModel; // a1
            gameController.ClearReferencedItems_570A(ref game, ref subItem);
            subItem.objectMode = 0;
            item.status1 = default;
        }

        private static void HideIfAnimationOver(ref GameModel game, int itemId)
        {
            game.ActOnSubItem(itemId, (ref GameModel game, ref SubItemModel subItem) =>
            {
                // Sets or clears the hide flag to match whether the link's animation is over.
                subItem.ignoreRendering = subItem.IsAnimationOver();
            });
        }

        /* function slot - x18EDE */
        private static int sub_18EDE(ref GameModel game, ref SubItemModel subItem, bool isFacingRight)
        {
            // Moves links 1 and 2 visibly and returns link 3's id.
            var nextId = subItem.referencedObjectId;
            nextId = UpdateExplosionBit_Up_18FC6(ref game, nextId, isFacingRight);
            nextId = UpdateExplosionBitMoving_Down_18FF4(ref game, nextId, isFacingRight);
            return nextId;
        }

        private static int UpdateExplosionBit_Up_18FC6(ref GameModel game, int subItemId, bool facingRight, bool hide = false)
        {
            // Stays -1 if the callback does not run.
            var nextReference = -1;
            game.ActOnSubItem(subItemId, (ref GameModel game, ref SubItemModel subItem) =>
            {
                // 12 << 16 >> 2 is 196608, three whole units shifted left 16; the link moves up by
                // that much and forward in the facing direction.
                subItem.screenPosition.y -= 12 << 16 >> 2;
                subItem.screenPosition.x += (12 << 16 >> 2) * (facingRight ? 1 : -1);
                subItem.ignoreRendering = hide;
                nextReference = subItem.referencedObjectId;
            });
            return nextReference;
        }

        private static int UpdateExplosionBitMoving_Down_18FF4(ref GameModel game, int subItemId, bool facingRight, bool hide = false)
        {
            var nextReference = -1;
            game.ActOnSubItem(subItemId, (ref GameModel game, ref SubItemModel subItem) =>
            {
                // Moves down by 131072 (8 << 16 >> 2) and back against the facing direction by
                // 196608.
                subItem.screenPosition.y += 8 << 16 >> 2;
                subItem.screenPosition.x += (12 << 16 >> 2) * (facingRight ? -1 : 1);
                subItem.ignoreRendering = hide;
                nextReference = subItem.referencedObjectId;
            });
            return nextReference;
        }

        private static int UpdateExplosionBitMoving_DownSlow_19022(ref GameModel game, int subItemId, bool facingRight, bool hide = false)
        {
            var nextReference = -1;
            game.ActOnSubItem(subItemId, (ref GameModel game, ref SubItemModel subItem) =>
            {
                // Moves down by 98304 (1.5 units) and forward by 163840 (2.5 units).
                subItem.screenPosition.y += 6 << 16 >> 2;
                subItem.screenPosition.x += (10 << 16 >> 2) * (facingRight ? 1 : -1);
                subItem.ignoreRendering = hide;
                nextReference = subItem.referencedObjectId;
            });
            return nextReference;
        }

        private static int UpdateExplosionBitMoving_UpSlow_19050(ref GameModel game, int subItemId, bool facingRight, bool hide = false)
        {
            var nextReference = -1;
            game.ActOnSubItem(subItemId, (ref GameModel game, ref SubItemModel subItem) =>
            {
                // Moves up by 163840 and back against the facing direction by 98304.
                subItem.screenPosition.y -= 10 << 16 >> 2;
                subItem.screenPosition.x += (6 << 16 >> 2) * (facingRight ? -1 : 1);
                subItem.ignoreRendering = hide;
                nextReference = subItem.referencedObjectId;
            });
            return nextReference;
        }
    }
}
