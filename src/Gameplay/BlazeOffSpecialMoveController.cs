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
    public class BlazeOffSpecialMoveController : IPlayerMoveController
    {
        /// <summary>
        /// Unlike the defensive special, this always takes 8 health when the move ends, hit or
        /// miss.
        /// </summary>
        private void ReturnToStanding(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem, CharacterController controller)
        {
            ref CharacterModel modelReference = ref player.characterModel;
            item.velocity3.y = 0;
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 2;
            modelReference.comboResetTimer = 0;
            modelReference.health -= 8;
            CharacterController.UpdateVisualHealth(frameInfo, in modelReference, -1, true, true);
        }
    }
}
