
/*
 * Per-frame updates for two player moves built around a held weapon: an attack and a throw. Each
 * UpdateMove takes the player's item and sub item by reference. It acts while the sub item's
 * animation is running, and once the animation is over it returns the sub item to the standing
 * animation in control mode. The throw releases the held item on one frame chosen by the player's
 * code, taking the item's animation and velocity from a table keyed by the held item's code. The
 * attack can cancel into a blitz, and it schedules an achievement when its hit check succeeds
 * while the held item has entity type 33.
 */
namespace Sor2NewEra.Gameplay
{
    public class WeaponAttackMoveController : IPlayerMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref player.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;

            // This cancel into a blitz applies only with smooth controls on, outside hit pause,
            // for codes above 35, with a double forward tap recorded and B held. It returns at
            // once, so no hit check runs on that frame.
            if (
                GameSessionConfiguration.UseSmoothControls &&
                item.hitPauseTimer == 0 &&
                subItem.CodeId > 35 &&
               item.status5.HasFlag(ObjectStatus5.b4_DoubleForwardTap) &&
                player.inputState.HasFlag(InputButtons.B)
            )
            {
                StandingMoveController.InitializeBlitz(frameInfo, ref player, ref item, ref subItem);
                return;
            }

            if (!subItem.IsAnimationOver())
            {
                // The achievement is scheduled only when the player is not being hit, the hit
                // check returns true and the weapon flag is still set.
                if (!controller.CheckBeingHit(frameInfo, ref character)
                    && controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, true, true)
                    && item.status4.HasFlag(ObjectStatus4.b0_HasWeapon)
                )
                {
                    bool isSword = false;
                    // Inside this lambda, subItem is the held item's sub item, not the player's.
                    game.ActOnSubItem(item.heldItemId, (ref GameModel game, ref SubItemModel subItem) => {
                        isSword = subItem.entityType == 33;
                    });

                    if (isSword)
                    {
                        frameInfo.ScheduleTrigger(() => new AchievementTrigger(AchievementsService.Achievement.HaraKiri));
                    }
                }
                return;
            }

            // Clearing vertical velocity, vulnerability, grabbing and the grab combo before
            // returning to standing means the player leaves the attack with none of its state
            // carried over.
            item.velocity3.y = 0;

            item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, true);
            item.status1.SetFlag(ObjectStatus1.b5_IsGrabbing, false);
            item.grabComboCount = 0;

            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = OBJECT_MODE.MODE_CONTROL;

            StandingMoveController.TryClearPauseTimerFix(ref item);
        }
    }

    public class WeaponThrowMoveController : IPlayerMoveController
    {
        /// <summary>
        /// The table is indexed by the held item's CodeId minus 30, so codes 30 to 35 map to
        /// entries 0 to 5; entry 2 is all zeros. As a static readonly field, it is built once when
        /// the type is first initialized.
        /// </summary>
        static readonly ThrowData[] throwData =
        [
            new(animationId: 12, x: -524288, y: 50),
            new(animationId: 20, x: -327680, y: 80),
            new(animationId: 0, x: 0, y: 0),
            new(animationId: 20, x: -262144, y: 100),
            new(animationId: 12, x: -393216, y: 67),
            new(animationId: 20, x: -196608, y: 133)
        ];

        private struct ThrowData
        {
            public int animationId;
            public IntVector2Model velocity;

            public ThrowData(int animationId, int x, int y)
            {
                // Because the table is built once, hasImprovements is read only at that moment.
                // Every entry then gets y = 250 for the rest of the process, even if the setting
                // changes later.
                if (GameSessionConfiguration.data.hasImprovements)
                {
                    y = 250;
                }
                this.animationId = animationId;
                this.velocity = new IntVector2Model(x, y);
            }
        }

        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref player.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;

            // Code 1 releases on frame 7, 2 on frame 12, 3 on frame 5, and every other code on
            // frame 9.
            int hitFrame = subItem.CodeId switch {
                1 => 7,
                2 => 12,
                3 => 5,
                _ => 9
            };

            if (subItem.currentAnimationFrameProgress == hitFrame)
            {
                // The flag is read before it is cleared, so the release below still runs on this
                // frame.
                bool hasWeapon = item.status4.HasFlag(ObjectStatus4.b0_HasWeapon);

                item.status4.SetFlag(ObjectStatus4.b0_HasWeapon, false);
                
                if (hasWeapon)
                {
                    // Lambdas cannot capture ref locals, so the position and facing are copied
                    // into plain locals here, and the same applies to characterIndex below.
                    var position = item.position;
                    bool isFacingRight = subItem.IsFacingRight;
                    game.ActOnItem(item.heldItemId, (ref GameModel game, ref ItemModel item) => {
                        ref var subItem = ref item.subItemModel;

                        item.status4.SetFlag(ObjectStatus4.b0_HasWeapon, false);
                        
                        item.position = position;

                        subItem.objectMode = OBJECT_MODE.MODE_BULIDING_SLIDE;
                        subItem.ignoreRendering = false;
                        // With code 30 facing right, x = -524288 becomes 524288 and offsetX
                        // becomes +3932160, so both the start position and the velocity are
                        // mirrored to the right.
                        var data = throwData[subItem.CodeId - 30];
                        subItem.nextAnimationId = data.animationId;
                        subItem.IsFacingRight = isFacingRight;
                        item.velocity = data.velocity;
                        int offsetX = -3932160;
                        item.velocity3.y = -3407872;
                        item.velocity3.x = 0;

                        if (isFacingRight)
                        {
                            offsetX = -offsetX;
                            item.velocity.x = -item.velocity.x;
                        }

                        item.position.x += offsetX;
                        subItem.screenPosition = item.position;
                    });


                    int characterIndex = subItem.objectIndex;

                    frameInfo.Schedule(() => new AudioEffect(characterIndex, ContentPacks.OriginalPackHash, "SE4", AudioEffect.Channel.sfx), 0);
                }
                else
                {
                    // On the release frame with no weapon held, only the being-hit check runs.
                    controller.CheckBeingHit(frameInfo, ref character);
                }
            }
            else
            {
                // Reaching the end of the animation returns the player to standing with control;
                // until then, each frame checks for being hit.
                if (subItem.IsAnimationOver())
                {
                    subItem.SetAnimation(AnimationId.i0_Standing);
                    subItem.objectMode = OBJECT_MODE.MODE_CONTROL;
                }
                else
                {
                    controller.CheckBeingHit(frameInfo, ref character);
                }   
            }
        }
    }
}
