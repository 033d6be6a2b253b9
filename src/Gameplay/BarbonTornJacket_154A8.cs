/*
 * Spawns torn-jacket debris once, when the enemy's animation reaches frame progress 24. It creates
 * a hidden carrier item plus up to seven visible strip sub-items, and each strip takes its start
 * offset and velocity from the two parallel tables by index. If too few slots are free, the frame
 * progress is stepped back so the spawn can be tried again. Every path then ends in Loc_154BA,
 * which releases the boss through BarbonThrowController_15682.ReturnToStanding_15712 once the
 * animation is over.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public partial class BarbonTornJacket_154A8 : IEnemyMoveController
    {
	/// <summary>
	/// Offsets are 16.16 fixed point relative to the carrier position, so entry 0 starts at 8
	/// pixels in x and -70 in y. Entry i pairs with stripsInitialVelocity[i] and animation i*2.
	/// </summary>
	static readonly IntVector2Model[] stripsInitialPosition = new[]
	{
		new IntVector2Model(8 << 16, -70 << 16),
		new IntVector2Model(10 << 16, -64 << 16),
		new IntVector2Model(8 << 16, -58 << 16),
		new IntVector2Model(-9 << 16, -59 << 16),
		new IntVector2Model(-9 << 16, -65 << 16),
		new IntVector2Model(-9 << 16, -71 << 16),
		new IntVector2Model(6 << 16, -81 << 16)
	};
	/// <summary>
	/// Velocities use the same 16.16 format, so 0x12000 is 1.125 pixels per frame and 0x10000 is
	/// exactly one.
	/// </summary>
	static readonly IntVector2Model[] stripsInitialVelocity = new []
	{
		new IntVector2Model(0xD000, -0x6000),
		new IntVector2Model(0x12000, 0x1000),
		new IntVector2Model(0xB000, 0x4000),
		new IntVector2Model(-0x6000, 0x4000),
		new IntVector2Model(-0xD000, 0x2000),
		new IntVector2Model(-0x5000, -0x7000),
		new IntVector2Model(-0x6000, -0x10000),
	};


	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
	{
		ref GameModel game = ref frameInfo.EditableGameState;
		ref ItemModel enemyItem = ref enemy.characterModel.itemModel;
		ref SubItemModel enemySubItem = ref enemyItem.subItemModel;

		int paletteLine = enemySubItem.paletteLine;

		if (enemySubItem.currentAnimationFrameProgress != 24)
		{
			Loc_154BA(frameInfo, ref enemy, controller);
			return;
		}

		// Only create the strips if there are at least 7 subitem slots free
		GameController gameController = frameInfo.Controller;
		int freeSlots = gameController.GetNumberOfFreeSubItemSlots(ref game);
		// The seven sub-item slots are counted before any slot is taken, so a shortage here
		// creates nothing.
		if (freeSlots < stripsInitialPosition.Length)
		{
			WaitOneFrameAndCall_Loc_154BA(frameInfo, ref enemy, controller);
			return;
		}

		// Actually initialize the item
		int itemIndex = gameController.GetFreeItemSlot_10F6C(ref game);
		// -1 means no item slot is free; the sub-item count has already passed at this point.
		if (itemIndex == -1)
		{
			WaitOneFrameAndCall_Loc_154BA(frameInfo, ref enemy, controller);
			return;
		}

		IntVector2Model spawnLocation = enemyItem.position;

		int previousItemIndex = -1;

		// Init main item
		game.ActOnItem(itemIndex, (ref GameModel _ga, ref ItemModel item) =>
		{
			ref SubItemModel subItem = ref item.subItemModel;

			subItem.objectMode = 2;
			subItem.pack = ContentPacks.OriginalPackHash;
			subItem.entityType = 37;
			subItem.ignoreRendering = true;
			subItem.currentAnimationId = -1;
			subItem.referencedObjectId = -1;

			item.status1 = 0;
			item.status5 = 0;
			item.modeSpecificTimer = 40;
			item.position = spawnLocation;
			// The carrier sits 0x10000 (one pixel) lower in y than the enemy, and the strips are
			// placed and z-ordered from this shifted position.
			item.position.y += 0x10000;
			subItem.screenPosition = item.position;
			item.velocity3 = IntVector2Model.zero;
			IntVector2Model itemLocation = item.position;

			// Each strip links through referencedObjectId to the strip made before it, with the
			// first strip linking to -1. After the loop the carrier points at the last strip, so
			// the chain runs from the carrier back to the first strip. If a slot runs out
			// mid-loop, the chain just ends shorter.
			for (int i = 0; i < 7; i++)
			{
				int subitemIndex = gameController.GetFreeSubItemSlot(ref _ga);
				if(subitemIndex == -1)
					break;

				_ga.ActOnSubItem(subitemIndex, (ref GameModel _ga, ref SubItemModel subItem) =>
				{
					subItem.pack = ContentPacks.OriginalPackHash;
					subItem.entityType = 37;
					subItem.currentAnimationId = -1;
					subItem.ignoreRendering = false;
					subItem.objectMode = 2;
					subItem.screenPosition = itemLocation + stripsInitialPosition[i];
					subItem.SetAnimation(i * 2);
					subItem.referencedObjectId = previousItemIndex;	// SUB: 0x154C8
					subItem.paletteLine = paletteLine;
					subItem.customZOrder = itemLocation.y;
					subItem.customVelocity_DecBuffer_0_4 = stripsInitialVelocity[i];
				});
				previousItemIndex = subitemIndex;
			}

			subItem.referencedObjectId = previousItemIndex;
		});

		Loc_154BA(frameInfo, ref enemy, controller);
	}

	private void WaitOneFrameAndCall_Loc_154BA(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
	{
		// Moving the progress back by one keeps the test against 24 reachable on a later frame
		// instead of letting the animation pass it.
		enemy.characterModel.itemModel.subItemModel.currentAnimationFrameProgress--;
		Loc_154BA(frameInfo, ref enemy, controller);
		return;
	}

	/// <summary>
	/// The rest of the jacket-tearing intro: when the animation ends Barbon is released as a
	/// hittable, standing boss.
	/// </summary>
	private void Loc_154BA(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
	{
		ref ItemModel enemyItem = ref enemy.characterModel.itemModel;
		if (!enemyItem.subItemModel.IsAnimationOver())
			return;

		// The executing-move flag is cleared and vulnerability is restored before the shared
		// standing reset.
		FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
		FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b7_Vulnerable, true);
		BarbonThrowController_15682.ReturnToStanding_15712(frameInfo, ref enemy, controller);
	}
    }
}
