using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Controllers;
using Fusion;
using Sor2NewEra.Assets;
using Sor2NewEra.Autoload;
using Sor2NewEra.Autoload.Session;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Blaze's blitz move. Only the return-to-standing step is shown; it clears the move state so
    /// the next move starts from a clean standing pose.
    /// </summary>
    public class BlazeBlitzMoveController : IPlayerMoveController
    {
        private void ReturnToStanding(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem, CharacterController controller)
        {
            ref CharacterModel modelReference = ref player.characterModel;
            // The move-ended flag is reused by other move controllers, so it must be cleared
            // before control leaves this move.
            FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b2_MoveEnded, false);
            item.velocity3.y = 0;
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 2;
            modelReference.comboResetTimer = 0;
        }
    }
}
