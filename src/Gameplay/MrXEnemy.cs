/*
 * Move controllers for the Mr X boss: starting the fight after an intro animation, dying while
 * spawning ricocheting casings, two fire variants that pass an offset to a shared fire routine,
 * the casings' bounce physics, bullet flight, a post-burst wait and final removal. Casings live in
 * sub-items linked by referencedObjectId. The death spawn takes the first link whose objectMode is
 * -1, and the physics step sets objectMode to -1 when a casing's lifetime runs out, so both rely
 * on the same free-slot rule.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay;

/// <summary>
/// Once the current animation ends, this turns the boss on, advances the scene, queues track M17
/// and enters mode 2. Mode 2 gets a random speed from the mode-2 fields, the mode-2 timer and 30
/// frames of invincibility.
/// </summary>
public class MrXBossPhaseActivationController_1EEF6:IEnemyMoveController
{
    //1EEF6
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo,ref EnemyModel enemy, EnemyController controller)
    {
        GameController game = frameInfo.Controller;
        ref var editableGame = ref frameInfo.EditableGameState;
        ref var character = ref enemy.characterModel;
        ref var item = ref character.itemModel;
        ref var subItem = ref item.subItemModel;
        // Returns early on every frame while the animation is still playing.
        if (!subItem.IsAnimationOver()) return;
        enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, false);
        item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, true);
        game.AdvanceScene(ref editableGame);
        frameInfo.Schedule(() => new MusicEffect(ContentPacks.OriginalPackHash,"M17",
            true), 0);
        enemy.mode = 2;
        enemy.movementSpeed = EnemyController.GetRandomValue_1(ref editableGame, 
            enemy.MinSpeedMode_2_ED, enemy.RandomSpeedMode_2_EE);
        enemy.modeTimer = enemy.TimerMode_2_EC;
        character.itemModel.invincibilityTimer = 30;
        subItem.SetAnimation(AnimationId.i0_Standing);
        subItem.objectMode = 2;
    }
}

public partial class MrXDeathController_1F37C : IEnemyMoveController
{
    //1F37C
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo,ref EnemyModel enemy, EnemyController controller)
    {
        Update(frameInfo, ref enemy, controller);
    }

    /// <summary>
    /// Mr X goes down like any enemy, but casings keep spilling from his gun every 8th frame
    /// while he falls.
    /// </summary>
    private void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
        // globalTimer & 7 is 0 on frames 0, 8, 16 and so on, so the spawn attempt runs before the
        // normal death step on those frames only.
        if ((frameInfo.EditableGameState.globalTimer & 7) == 0)
            TrySpawnBulletRicochet_1F550(frameInfo, ref enemy, controller);
        EnemyDeathController.Update(frameInfo, ref enemy, controller);
    }

    private static void TrySpawnBulletRicochet_1F550(IUpdateFrameControllableInfo frameInfo,
        ref EnemyModel enemy, EnemyController controller)
    {
        GameController game = frameInfo.Controller;
        ref var editableGame = ref frameInfo.EditableGameState;
        ref var character = ref enemy.characterModel;
        
        
        // A last attacked item is required, because its sub-item link is where the search for a
        // free slot starts.
        if (character.lastAttackedCharacterId < 0) return;
        ref var item = ref character.itemModel;
        ref var subItem = ref item.subItemModel;
        
        // Values are copied into locals because the local functions below cannot capture ref
        // locals.
        IntVector2Model position = item.position;
        int referencedSubItem = 0;
        int velY = item.velocity.y;
        int vel3Y = item.velocity3.y;
        bool isFacingRight = subItem.IsFacingRight;
        void moveAttackedItem(ref GameModel game, ref ItemModel item)
        {
            // Sets that item's y to Mr X's y plus 65536, which is 1 << 16, and reads its first
            // linked sub-item.
            item.position.y = position.y + 65536;
            referencedSubItem = item.subItemModel.referencedObjectId;
        }

        bool isSubItemBusy;

        void checkSubItemBusy(ref GameModel game, ref SubItemModel subItem)
        {
            // An objectMode of -1 marks a free slot; a busy slot passes the search on to its own
            // referencedObjectId.
            isSubItemBusy = subItem.objectMode != -1;
            if(isSubItemBusy)
                referencedSubItem = subItem.referencedObjectId;
        }

        void launchBulletRicochet(ref GameModel game, ref SubItemModel subItem)
        {
            // This starts the casing in objectMode 2, which the ricochet physics steps with the
            // lighter gravity 0x2000, and gives it 120 frames of life.
            subItem.ignoreRendering = false;
            subItem.SetAnimation(AnimationId.i74_BulletStartRicochetAnimation
                                 + (game.ScrambleNumber() & 7));
            subItem.objectMode = 2;
            subItem.customBulletLifetimeDecBuffer_18 = 120;
            // Horizontal speed is a random signed 16-bit value shifted left 2, mirrored when
            // facing right. Vertical speed starts at velY - 81920. The per-frame y drift is a
            // random signed value doubled, plus 65536.
            subItem.customVelocity2_DecBuffer_8_C = new IntVector2Model(
                (short)(game.ScrambleNumber()) << 2, velY - 81920);
            subItem.customDecBuffer_10 = ((short)game.ScrambleNumber() << 1) + 65536;
            subItem.customVelocity_DecBuffer_0_4 = position;
            // customDecBuffer_14 is the height added to the ground position. The screen position
            // is set right away so the first frame draws in place.
            subItem.customDecBuffer_14 = vel3Y - 4587520;
            if (isFacingRight)
                subItem.customVelocity2_DecBuffer_8_C.x = -subItem.customVelocity2_DecBuffer_8_C.x;
            subItem.screenPosition = subItem.customVelocity_DecBuffer_0_4;
            subItem.screenPosition.y += subItem.customDecBuffer_14;
        }

        //1F48E
        editableGame.ActOnItem(character.lastAttackedCharacterId, moveAttackedItem);

        //1F4A2
        isSubItemBusy = true;
        // Walks the chain until a free slot is found or a link is negative. For example, links 5
        // (busy) then 9 (free) stop on 9, while 5 (busy) then -1 returns with nothing spawned.
        while (referencedSubItem >= 0 & isSubItemBusy) //1F51C
            editableGame.ActOnSubItem(referencedSubItem, checkSubItemBusy);
        //1F524
        if (referencedSubItem < 0) return;
        editableGame.ActOnSubItem(referencedSubItem, launchBulletRicochet);
    }
   
}

public partial class MrXHorizontalFireController_1EF74:IEnemyMoveController
{
    // Burst along the floor, muzzle at hip height.
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
        // The offset pair is built with << 16. The diagonal burst passes -20 and -48 instead, and
        // both use Fire_1F05A.
        MrXVerticalFireController_1F03C.Fire_1F05A(frameInfo, ref enemy, controller, new IntVector2Model(-24 << 16, -40 << 16));
    }
}

public partial class MrXDiagonalFireController_1EFCA:IEnemyMoveController
{
    // Burst aimed up into the screen, muzzle raised.
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
        MrXVerticalFireController_1F03C.Fire_1F05A(frameInfo, ref enemy, controller, new IntVector2Model(-20 << 16, -48 << 16));
    }
}

/// <summary>
/// Steps at most 12 sub-items per frame along the chain that starts at Mr X's referencedObjectId,
/// rebased by GameModel.SubItemsIndex.
/// </summary>
public class MrXBulletsRicochetPhysicsController_1F0BE : IEnemyMoveController
{
    //1F054 - 1F0BC
    
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
        ref var editableGame = ref frameInfo.EditableGameState;
        ref var subItem = ref enemy.characterModel.itemModel.subItemModel;

        int lastIndex = subItem.referencedObjectId - GameModel.SubItemsIndex;
        //1F0BA
        for (int i = 0; i < 12; i++)
        {
            // A negative rebased index ends the walk early. The link is read before the type
            // check, so skipped entries still pass the walk on.
            if(lastIndex<0) return;
            editableGame.subItems.ActOn(lastIndex, ref editableGame, 
                (ref GameModel game, ref SubItemModel subItem) =>
                {
                    lastIndex = subItem.referencedObjectId - GameModel.SubItemsIndex;
                    // Only entity type 24 in objectMode 1 or 2 moves. Mode 1 falls with 0x5000
                    // added per frame, and mode 2 with 0x2000.
                    if(subItem.entityType!=24 || subItem.objectMode<0) return;
                    // bullets can have objectMode == 0, while it seems there are needed only those with objectMode=1 or 2
                    // 1F16A:
                    if(subItem.objectMode == 1)//1F172
                        loc_1F2CA(frameInfo, ref subItem, 0x5000);
                    else if(subItem.objectMode == 2)//1F1F0
                        loc_1F2CA(frameInfo, ref subItem, 0x2000);
                });
            
        }
    }

    //1F2CA
    void loc_1F2CA(IUpdateFrameControllableInfo frameInfo, ref SubItemModel subItem, int d4)
    {
        ref var game = ref frameInfo.EditableGameState;
        // Lifetime reaching exactly 0 frees the slot with objectMode -1, the value the death spawn
        // looks for. During the last 20 frames, visibility toggles on even global frames.
        if (--subItem.customBulletLifetimeDecBuffer_18 == 0)
        {
            subItem.objectMode = -1;
            subItem.ignoreRendering = true;
        }
        else //1F2FA
        {
            //1F2F8:
            if(subItem.customBulletLifetimeDecBuffer_18<=20 &&
               (game.globalTimer%2==0))
                subItem.ignoreRendering = !subItem.ignoreRendering;
            //loc_1F310
            subItem.customVelocity_DecBuffer_0_4.x += subItem.customVelocity2_DecBuffer_8_C.x;
            // y gets the constant drift from customDecBuffer_10. customDecBuffer_14 acts as
            // height: it grows by the vertical speed, and gravity d4 then raises that speed.
            subItem.customVelocity_DecBuffer_0_4.y += subItem.customDecBuffer_10;
            subItem.customDecBuffer_14 += subItem.customVelocity2_DecBuffer_8_C.y;
            subItem.customVelocity2_DecBuffer_8_C.y += d4;
            
            //1F3F0
            if (subItem.customDecBuffer_14 >= 0)
            {
                // On landing, the height clamps to 0, the vertical speed reverses at a quarter
                // (0x8000 becomes -0x2000) and the horizontal speed halves.
                subItem.customDecBuffer_14 = 0;
                subItem.customVelocity2_DecBuffer_8_C.y = -(subItem.customVelocity2_DecBuffer_8_C.y >> 2);
                subItem.customVelocity2_DecBuffer_8_C.x >>= 1;
            }
            //1F412:
            subItem.screenPosition = subItem.customVelocity_DecBuffer_0_4;
            // The screen position is the ground position plus height, so a negative height draws
            // above the ground.
            subItem.screenPosition.y += subItem.customDecBuffer_14;
        }
    }
}


public partial class MrXBulletFlyController_1F340:IEnemyMoveController
{
    // 1F1EC, 1F244
    /// <summary>
    /// A bullet item: it flies at its set velocity and is freed when it hits a player, runs out
    /// of its 40-frame life (custom_52), leaves the screen or meets a wall.
    /// </summary>
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
        ref var game = ref frameInfo.EditableGameState;
        ref var item = ref enemy.characterModel.itemModel;

        // Zeroed before the hit check, so a nonzero value afterwards means CheckProjectileHit_4B92
        // registered a hit.
        item.hitPauseTimer = 0;
        frameInfo.Controller.CheckProjectileHit_4B92(frameInfo, ref item);
        item.velocity2 = item.velocity;
        // The conditions are checked in order, so custom_52 only counts down on frames without a
        // hit.
        if (item.hitPauseTimer != 0 || --item.custom_52 <= 0 || !EnemyController.IsItemInScreenBounds_1A94C(ref game, ref item))
        {
            Free_1F2B6(ref item);
            return;
        }

        // Moves with world collision; a wall hit frees the bullet after this frame's move.
        EnemyController.UpdateItemPositionAndCheckWorldCollisions(ref game, ref item, out _, out bool hitWall, -1);
        if (hitWall)
            Free_1F2B6(ref item);
    }

    private static void Free_1F2B6(ref ItemModel item)
    {
        // The free state is objectMode 0 with status1 cleared and rendering switched back on.
        item.subItemModel.objectMode = 0;
        item.status1 = 0;
        item.subItemModel.ignoreRendering = false;
    }
}

public partial class MrXBulletRicochetFallDownController_1EE8C:IEnemyMoveController
{
    //1EE2C, 1EEDE
    /// <summary>
    /// After a burst Mr X holds the lowered gun while the last casings fall, for the 24 frames
    /// set by the fire step, then stands.
    /// </summary>
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
        // Hits and grabs take priority over the wait. A timer of N returns for N frames, and he
        // stands on the next one, when it drops to -1.
        if (controller.CheckHitsAndGrabs(frameInfo, ref enemy.characterModel))
            return;
        if (--enemy.modeTimer >= 0)
            return;
        EnemyController.ReturnToStanding(ref enemy);
    }
}

public class MrXClearController_1F49C : IEnemyMoveController
{
    //1F49C
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
        ref var game = ref frameInfo.EditableGameState;
        ref var character = ref enemy.characterModel;
        // Runs every frame until the animation ends. While boss mode is set, a stop-music effect
        // is queued on each of those frames, and health is forced to 0 every time.
        ref var subItem = ref character.itemModel.subItemModel;
        //1F4DC
        if (enemy.enemyStatus.HasFlag(EnemyStatus.b2_IsBossMode))
            frameInfo.Schedule(() => new StopMusicEffect(2.0f), 0);
        
        //1F4E2
        character.health = 0;
        // At the end the referenced items are cleared, and the last attacked item is freed with
        // objectMode 0 and status1 0. Then Mr X's own objectMode 0 frees him last.
        if (subItem.IsAnimationOver())
        {
            //1F5E8
            frameInfo.Controller.ClearReferencedItems_570A(ref game, ref subItem);
            if (character.lastAttackedCharacterId >= 0)
            {
                //1F604
                game.ActOnItem(character.lastAttackedCharacterId,
                    static (ref GameModel game, ref ItemModel item) =>
                    {
                        // The lambda is static, so it captures nothing and changes only the item
                        // it is given.
                        item.subItemModel.objectMode = 0;
                        item.status1 = 0;
                    });
            //1F626
            }
            //1F628
            subItem.objectMode = 0;
        }
        else
        {
            // The ground bounce fires only on the frame whose progress equals 110 exactly;
            // entityId is copied out for the call.
            if (subItem.currentAnimationFrameProgress == 110)
            {
                //1F530
                int entityId = subItem.objectIndex;
                CharacterController.ApplyGroundBounceEffect(frameInfo, entityId, 0.4920635f);
            }
        }
    }
}
