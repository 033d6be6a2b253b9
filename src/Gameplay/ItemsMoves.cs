/*
 * Per-frame movement handlers for items, each receiving the item by ref and picked from the
 * ItemsMoves.movesControllers table, which holds one row of handlers per item kind. The handlers
 * share one motion model. velocity2 is the displacement for the current frame, and velocity3.y is
 * a height offset that goes negative in the air. velocity.y gains a 16384 gravity step every frame
 * until the item lands at height 0. Handlers move an item between states by writing
 * subItemModel.objectMode, and end it by setting mode 0 and clearing status1. Counters such as
 * killCount and grabComboCount are pre-decremented, so they act on the frame they drop below zero.
 */
namespace Sor2NewEra.Gameplay;

public class GrenadeController_11C7A : IItemMoveController
{
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref ItemModel item)
	{
		Update(frameInfo, ref item);
	}

	/// <summary>
	/// Fuse step, which UpdateMove forwards to. It pre-decrements killCount; while the count is
	/// still 0 or more the item only moves. Once it goes negative the weapon flag is dropped and
	/// the item explodes through loc_11D5C. With killCount 3 the item moves on three calls (leaving
	/// 2, 1, 0) and explodes on the fourth.
	/// </summary>
	public static void Update(IUpdateFrameControllableInfo frameInfo, ref ItemModel item)
	{
		_ = frameInfo.Controller;
		ref GameModel editableGameState = ref frameInfo.EditableGameState;
		ref SubItemModel reference = ref item.subItemModel;
		// This flag is cleared before anything reads it, so an explosion reached through this
		// method always passes 10 to SpawnExplosion. Only the other grenade handlers, which call
		// loc_11D5C directly, can pass 8.
		FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b1_EffectPlayersOnly, status: false);
		int num = --item.killCount;
		if (num >= 0)
		{
			// velocity2 is applied once and then zeroed, so it acts as a one-frame push. The drawn
			// position adds the velocity3 offset on top of the logical position.
			item.position += item.velocity2;
			reference.screenPosition = item.position + item.velocity3;
			item.velocity2 = default(IntVector2Model);
			return;
		}
		// The flag is read before it is cleared, so the held item is touched only when this item
		// had it set. The lambda's item parameter shadows the outer one, so the clear lands on the
		// item found by heldItemId.
		bool num2 = item.status4.HasFlag(ObjectStatus4.b0_HasWeapon);
		FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b0_HasWeapon, status: false);
		if (num2)
		{
			editableGameState.ActOnItem(item.heldItemId, (ref GameModel game, ref ItemModel item) => FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b0_HasWeapon, status: false));
		}
		loc_11D5C(frameInfo, ref item);
	}

	/// <summary>
	/// Detonation shared by all three grenade handlers. It spawns the explosion with a zero offset,
	/// then sets mode 0 and clears status1 on this item.
	/// </summary>
	public static void loc_11D5C(IUpdateFrameControllableInfo frameInfo, ref ItemModel item)
	{
		int num = (item.status4.HasFlag(ObjectStatus4.b1_EffectPlayersOnly) ? 8 : 10);
		CharacterController.SpawnExplosion(frameInfo, ref item, IntVector2Model.zero, num, 3);
		item.subItemModel.objectMode = 0;
		item.status1 = ObjectStatus1.None;
	}
}
public class GrenadeController_11CA6 : IItemMoveController
{
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref ItemModel item)
	{
		_ = frameInfo.Controller;
		ref GameModel editableGameState = ref frameInfo.EditableGameState;
		// The fuse runs before any motion, so a grenade whose killCount is already 0 explodes on
		// this call without moving.
		if (--item.killCount < 0)
		{
			GrenadeController_11C7A.loc_11D5C(frameInfo, ref item);
			return;
		}
		// Horizontal speed feeds this frame's displacement and vertical speed feeds the height;
		// gravity is then added for the next frame.
		item.velocity2.x += item.velocity.x;
		item.velocity3.y += item.velocity.y;
		item.velocity.y += 16384;
		// Bounce, judged on height alone. Both speed components are halved and the vertical one is
		// negated, so a fall at 32768 per frame rebounds at -16384. The height snaps back to 0 and
		// the active and vulnerable flags are set.
		if (item.velocity3.y >= 0)
		{
			FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b7_IsActive, status: true);
			FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, status: true);
			item.velocity >>= 1;
			item.velocity.y = 0 - item.velocity.y;
			item.velocity3.y = 0;
		}
		EnemyController.UpdateItemPositionAndCheckWorldCollisions(ref editableGameState, ref item, out var _, out var _);
	}
}
public class GrenadeController_11CF8 : IItemMoveController
{
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref ItemModel item)
	{
		_ = frameInfo.Controller;
		ref GameModel editableGameState = ref frameInfo.EditableGameState;
		if (--item.killCount < 0)
		{
			GrenadeController_11C7A.loc_11D5C(frameInfo, ref item);
			return;
		}
		item.velocity2.x += item.velocity.x;
		// Same bounce as GrenadeController_11CA6, plus a depth drift from grenadeVelocity_78. The
		// drift is halved on each bounce but never negated, so it keeps its direction and slows
		// down.
		item.velocity2.y += item.grenadeVelocity_78;
		item.velocity3.y += item.velocity.y;
		item.velocity.y += 16384;
		if (item.velocity3.y >= 0)
		{
			FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b7_IsActive, status: true);
			FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, status: true);
			item.velocity >>= 1;
			item.grenadeVelocity_78 >>= 1;
			item.velocity.y = 0 - item.velocity.y;
			item.velocity3.y = 0;
		}
		EnemyController.UpdateItemPositionAndCheckWorldCollisions(ref editableGameState, ref item, out var _, out var _);
	}
}
public class ItemDisappearToTheLeftController : IItemMoveController
{
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref ItemModel item)
	{
		ref GameModel editableGameState = ref frameInfo.EditableGameState;
		// The screen x is the camera x plus the integer part of the 16.16 position. The item is
		// removed only once that value lies more than 16 units past the left margin; the right
		// side is not checked.
		if (editableGameState.cameraPosition.x + (item.position.x >> 16) < -16 - GameModel.HalfScreenExtraWidth)
		{
			ref SubItemModel subItemModel = ref item.subItemModel;
			subItemModel.objectMode = 0;
			item.status1 = ObjectStatus1.None;
			subItemModel.ignoreRendering = false;
		}
	}
}
public class ItemOnTheGroundController_10DB8 : IItemMoveController
{
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref ItemModel item)
	{
		ref GameModel editableGameState = ref frameInfo.EditableGameState;
		ref SubItemModel subItemModel = ref item.subItemModel;
		// Any horizontal offset left from the previous state is folded into the position. The
		// whole velocity3 offset is then cleared, so the item sits at height 0.
		item.position.x += item.velocity3.x;
		item.velocity3 = default(IntVector2Model);
		subItemModel.SetAnimation(22);
		int num = editableGameState.cameraPosition.x + (item.position.x >> 16);
		// Off-screen margin on each side: 128 with the improvements option, otherwise 32. With
		// improvements an item can therefore lie farther out before it starts to vanish.
		int num2 = (GameSessionConfiguration.data.hasImprovements ? 128 : 32);
		if (num < -GameModel.HalfScreenExtraWidth - num2 || num > GameModel.ScreenWidth - GameModel.HalfScreenExtraWidth + num2)
		{
			// Mode 10 with grabComboCount 60 is the same state and timer that ItemController_10E2E
			// sets when an item must vanish.
			subItemModel.objectMode = 10;
			FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, status: false);
			item.grabComboCount = 60;
		}
	}
}
public class ManholeOffController : IItemMoveController
{
	/// <summary>
	/// The lid knocked off by Donovan (mode 6, launch set in DonovanManholeController): it flies
	/// on its velocity under the same gravity as the other items and lies on the ground (mode 8)
	/// once it lands.
	/// </summary>
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref ItemModel item)
	{
		ref GameModel editableGameState = ref frameInfo.EditableGameState;
		item.velocity2.x += item.velocity.x;
		item.velocity3.y += item.velocity.y;
		item.velocity.y += 16384;
		// The lid lands only when it is no longer rising and its height is at or below 0.
		// velocity2 is cleared so no push is left over, and the return skips the world collision
		// call on the landing frame.
		if (item.velocity.y >= 0 && item.velocity3.y >= 0)
		{
			item.velocity2 = default(IntVector2Model);
			item.velocity3.y = 0;
			item.subItemModel.objectMode = 8;
			item.subItemModel.SetAnimation(0);
			return;
		}
		EnemyController.UpdateItemPositionAndCheckWorldCollisions(ref editableGameState, ref item, out var _, out var _);
	}
}
public class ItemController_10E2E : IItemMoveController
{
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref ItemModel item)
	{
		ref GameModel editableGameState = ref frameInfo.EditableGameState;
		item.velocity2.x += item.velocity.x;
		item.velocity3.y += item.velocity.y;
		item.velocity.y += 16384;
		if (item.velocity.y >= 0 && item.velocity3.y >= 0)
		{
			item.velocity2 = default(IntVector2Model);
			item.velocity3.y = 0;
			ref SubItemModel subItemModel = ref item.subItemModel;
			// grabComboCount is spent one per landing. At 1, the first landing leaves 0 and the
			// item lies in mode 8; a later landing drops it to -1 and sends it to the vanishing
			// state. With improvements, a crowded item list sends it there at once.
			if (--item.grabComboCount >= 0 && !ShouldDisappearDueToTooManyItems(ref editableGameState))
			{
				subItemModel.objectMode = 8;
				subItemModel.SetAnimation(22);
				return;
			}
			subItemModel.objectMode = 10;
			FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, status: false);
			item.grabComboCount = 60;
		}
		else
		{
			EnemyController.UpdateItemPositionAndCheckWorldCollisions(ref editableGameState, ref item, out var _, out var _);
		}
	}

	/// <summary>
	/// Only with the improvements option. Counts entries of game.items whose IsActive is false and
	/// reports true when fewer than 5 are left. For example, 4 inactive entries make a landing item
	/// vanish instead of lying down.
	/// </summary>
	private bool ShouldDisappearDueToTooManyItems(ref GameModel game)
	{
		if (!GameSessionConfiguration.data.hasImprovements)
		{
			return false;
		}
		int numAvailableItems = 0;
		game.items.Iterate(ref game, (ref GameModel _, ref ItemModel item) =>
		{
			if (!item.IsActive)
			{
				numAvailableItems++;
			}
			return true;
		});
		return numAvailableItems < 5;
	}
}
public class WeaponDisappearController : IItemMoveController
{
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref ItemModel item)
	{
		ref GameModel editableGameState = ref frameInfo.EditableGameState;
		ref SubItemModel subItemModel = ref item.subItemModel;
		subItemModel.SetAnimation(22);
		// grabComboCount is the remaining lifetime. Starting from 60, the item blinks for 60 calls
		// and is removed on the 61st, when the counter reaches -1.
		int num = --item.grabComboCount;
		if (num < 0)
		{
			subItemModel.objectMode = 0;
			item.status1 = ObjectStatus1.None;
			subItemModel.ignoreRendering = false;
		}
		else if ((editableGameState.globalTimer & 1) == 0)
		{
			subItemModel.ignoreRendering = !subItemModel.ignoreRendering;
		}
	}
}
public static class ItemsMoves
{
	/// <summary>
	/// Indexed first by item kind, then by a slot within that kind's row; a null slot has no
	/// handler. Rows of the same kind share one array instance, which works because the shown
	/// controller classes keep no fields.
	/// </summary>
	public static readonly IItemMoveController[][] movesControllers;

	private static readonly IItemMoveController[] WeaponsController;

	private static readonly IItemMoveController[] ContainersController;

	private static readonly IItemMoveController[] GroundItemsController;

	static ItemsMoves()
	{
		if (movesControllers == null)
		{
			WeaponsController = new IItemMoveController[8]
			{
				null,
				new ItemController_10E2E(),
				new FlyingWeaponController(),
				new ItemOnTheGroundController_10DB8(),
				new WeaponDisappearController(),
				null,
				null,
				null
			};
			ContainersController = new IItemMoveController[6]
			{
				new ContainerBreakController_10C28(),
				new BreakingContainerController_10D0C(),
				new FlyingWeaponController(),
				new ItemOnTheGroundController_10DB8(),
				new WeaponDisappearController(),
				null
			};
			// Every slot holds the same left-edge check, so items using this row behave alike
			// whatever slot is chosen.
			GroundItemsController = new IItemMoveController[8]
			{
				new ItemDisappearToTheLeftController(),
				new ItemDisappearToTheLeftController(),
				new ItemDisappearToTheLeftController(),
				new ItemDisappearToTheLeftController(),
				new ItemDisappearToTheLeftController(),
				new ItemDisappearToTheLeftController(),
				new ItemDisappearToTheLeftController(),
				new ItemDisappearToTheLeftController()
			};
			// The grenade row has no handler at slot 6 and uses GrenadeController_11C7A in three
			// slots. The manhole row matches ContainersController except at slot 2, where
			// ManholeOffController replaces FlyingWeaponController.
			movesControllers = new IItemMoveController[][]
			{
				WeaponsController,
				WeaponsController,
				WeaponsController,
				WeaponsController,
				WeaponsController,
				new IItemMoveController[8]
				{
					new GrenadeController_11C7A(),
					new GrenadeController_11CA6(),
					new GrenadeController_11CF8(),
					new GrenadeController_11C7A(),
					new GrenadeController_11C7A(),
					new GrenadeController_11CF8(),
					null,
					new GrenadeController_11C62()
				},
				WeaponsController,
				new IItemMoveController[1] { new BarbonJacketStripsController() },
				ContainersController,
				new IItemMoveController[6]
				{
					new ContainerBreakController_10C28(),
					new BreakingContainerController_10D0C(),
					new ManholeOffController(),
					new ItemOnTheGroundController_10DB8(),
					new WeaponDisappearController(),
					null
				},
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				ContainersController,
				GroundItemsController,
				GroundItemsController,
				GroundItemsController,
				GroundItemsController,
				GroundItemsController
			};
		}
	}
}
