// TEMPORARY (integ helper) - will be removed
using System;
using Sor2NewEra.Gameplay;
using UnityEngine;
using Xunit;
namespace Sor2NewEra.Tests
{
    public class ZzIntegScratch
    {
        [Fact]
        public void Probe()
        {
            ContentPack pack = TestPack.Register();
            TestPack.StartGame(0);
            for (int f = 0; f < 400; f++)
            {
                Engine.Frame();
                var s = GameSessionBehavior.Instance;
                ref readonly GameModel game = ref s.GameStateReadonly;
                SubItemModel player = game.enemies.enemy1.characterModel.itemModel.subItemModel;
                var v = s.GetView(player.objectIndex);
                string en = "";
                game.enemies.Observe(in game, (in GameModel g, in ItemModel e) => { en += $" [{e.subItemModel.objectIndex} act={e.IsActive} ent={e.subItemModel.entityType}]"; });
                if (f % 40 == 0) Console.Error.WriteLine(en);
                if (f % 20 == 0 || f < 10)
                    Console.Error.WriteLine($"f{f} run={s.IsGameRunning} frame={s.CurrentFrame} state={game.sceneState} idx={player.objectIndex} act={player.IsActive} pack={player.pack} ent={player.entityType} vo={(v?.ViewObject != null)} cam={GameView.CameraPossitioner != null}");
            }
        }
    }
}
