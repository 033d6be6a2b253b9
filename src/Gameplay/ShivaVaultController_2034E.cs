/*
 * Runs Shiva's vault over a grabbed target. While the animation plays, both characters lose their
 * vulnerable flag on every frame. When it ends, both become vulnerable again and Shiva is placed
 * on the far side of the target. He then continues in a front or back grab, chosen by comparing
 * their facing directions.
 */
namespace Sor2NewEra.Gameplay
{

  /// <summary>
  /// Shiva's UpdateMove_0199 for ModeId_12 (Vault).
  /// Both Shiva and the grabbed target are invulnerable while the vault animation plays.
  /// When the animation ends, Shiva lands on the other side of the target and resumes the grab from the front or the back.
  /// </summary>
  public class ShivaVaultController_2034E : IEnemyMoveController
  {
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
      ref GameModel game = ref frameInfo.EditableGameState;

      ref CharacterModel character = ref enemy.characterModel;
      ref ItemModel item = ref character.itemModel;
      ref SubItemModel subItem = ref item.subItemModel;

      // Cleared on every frame rather than once, so nothing that sets the flag during the vault
      // can leave either character hittable.
      item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);

      game.ActOnItem(character.attackedCharacterId, (ref GameModel game, ref ItemModel targettedItem) =>
      {
        targettedItem.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
      });

      if (!subItem.IsAnimationOver())
      {
        return;
      }

      item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, true);
      item.velocity3 = IntVector2Model.zero;
      subItem.hasJustTeleported = true;
      subItem.SetAnimation(AnimationId.i8_GrabFront, !subItem.IsFacingRight);
      subItem.objectMode = 26;

      bool isOpponentFacingRight = false;
      int newPositionX = 0;

      game.ActOnItem(character.attackedCharacterId, (ref GameModel game, ref ItemModel item) =>
      {
        ref SubItemModel subItem = ref item.subItemModel;
        item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, true);
        isOpponentFacingRight = subItem.IsFacingRight;
        // Toggles which side the target counts as hit from, because Shiva is now on its other
        // side.
        item.status1.SetFlag(ObjectStatus1.b0_WasHitFromRight, !item.status1.HasFlag(ObjectStatus1.b0_WasHitFromRight));
        newPositionX = item.position.x;
      });

      int offset = 0;
      LogicData logicData = ContentPacksUtils.GetLogicData(subItem);
      if (logicData != null)
      {
        // Same facing means Shiva ends behind the target. Both the animation id and the object
        // mode step forward by 2 to the back-grab variant, for example object mode 26 becomes 28.
        // Without logic data, the offset stays 0 and the front grab is kept.
        if (subItem.IsFacingRight == isOpponentFacingRight)
        {
          offset = logicData.backGrabOffset;
          subItem.nextAnimationId += 2;
          subItem.objectMode += 2;
        }
        else
        {
          offset = logicData.frontGrabOffset;
        }
      }

      // The offset is in pixels, shifted into 16.16 fixed point and applied on the side Shiva
      // faces away from. Facing right with an offset of 20 puts him at the target's x minus 20 <<
      // 16.
      newPositionX += ((subItem.IsFacingRight ? -1 : 1) * offset) << 16;
      item.position.x = newPositionX;
      item.grabComboCount = 0;
      item.modeSpecificTimer = 20;
      enemy.modeTimer = enemy.MinTimerMode_7_FE;
    }
  }
}
