/*
 * Builds an entity's animations and sprites from art read from a stream, marking it non-playable
 * with code id -1 and leaving walk speed, grab offsets and quake values at zero.
 */
using System.IO;
using Sor2NewEra.RomExtract;
using UnityEngine;
namespace Sor2NewEra.Gameplay
{
    public class SimplerEntityData : AEntityData
    {
        public override bool UsePalette => true;

        public SimplerEntityData(string entityName, SimplerCharacter character, Stream artStream) : base(ContentPacks.OriginalPackHash, entityName)
        {
            this.logicData = new LogicData();
            character.ToData(artStream, out this.animationsSetData, out this.logicData.animationsLogic, out this.spriteFrames);            
            this.animationsSetData.PrecomputeInitialFramesOnAllAnimations();

            this.logicData.codeId = -1;
            this.logicData.isPlayable = false;
        }

        /// <summary>
        /// Does not call the base implementation, so the converted data is not cleared on unload.
        /// </summary>
        protected override void UnloadProtectedFields()
        {

        }
    }
}
