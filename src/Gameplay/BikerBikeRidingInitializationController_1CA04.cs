
/*
 * Spawns a separate bike object that rides alongside a biker enemy and starts the biker's riding
 * pattern. It takes a free enemy slot and copies the rider into it as a hidden, invulnerable bike.
 * The two slots are linked both ways through enemySpecific_C0. It then uses bikerSpecialCounter_CB
 * to choose the entry mode, and runs that mode's controller in the same frame. Horizontal speeds
 * are 16.16 fixed point, where value >> 16 gives whole pixels. They come from a table indexed by
 * difficulty / 2.
 */
namespace Sor2NewEra.Gameplay
{


    public class BikerBikeRidingInitializationController_1CA04 : IEnemyMoveController {
    	/// <summary>
    	/// Speeds are in 16.16 fixed point: 262144 is 4 px/frame and 622592 is 9.5 px/frame. Every
    	/// entry from index 5 up holds the same top speed. With 11 entries, game.difficulty must
    	/// stay below 22.
    	/// </summary>
    	private static int[] bikerVelocityX_FF = new int[] {
    	262144, 327680, 458752, 524288, 589824, 622592, 622592, 622592, 622592, 622592, 622592}
    	;
    	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, 
    		EnemyController controller) {
    		Update(frameInfo, ref enemy, controller);
    	}
    	
    	
    	public static void Update  (IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
    		ref GameModel game = ref frameInfo.EditableGameState;
    		ref ItemModel item = ref enemy.characterModel.itemModel;
    		ref SubItemModel subItem = ref item.subItemModel;
    		
    		// A result of -1 means no slot is free. In that case the biker cannot get its paired
    		// object. sub_1D1D0 then drops any held weapon and zeroes the rider's objectMode and
    		// status1.
    		int enemyId = frameInfo.Controller.GetFreeEnemySlot(ref game, false);
    		if (enemyId == -1) {
    			BikerController_1CC2C.sub_1D1D0(ref game, ref item);
    			return;
    		}
    		
    		// Setup bike
    		BikerController_1CCEE.CopyBikerEnemy_1CB44(ref game, enemy, enemyId);
    		// The index is read into a plain local because a lambda cannot capture the ref local
    		// subItem.
    		int bikerEnemyId = subItem.objectIndex;
    		enemy.enemySpecific_C0 = enemyId;
    		// Cross-links the pair. The new object gets the rider's objectIndex, and the rider
    		// gets enemyId. loc_1D1F8 and SpawnBike_1D050 later follow this link to reach the
    		// partner.
    		game.ActOnEnemy(enemyId, delegate(ref GameModel game, ref EnemyModel enemy) {
    		    ref ItemModel item = ref enemy.characterModel.itemModel;
    		    FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
    			item.subItemModel.ignoreRendering = true;
    			
    			enemy.enemySpecific_C0 = bikerEnemyId;
    		});
    		// Get orientation
    		EnemyController.CheckDistanceData checkDistanceData;
    		checkDistanceData = default(EnemyController.CheckDistanceData);
    		// The false argument and the filled checkDistanceData are used only for the side of
    		// the target, so the biker starts out facing the player.
    		controller.CheckDistanceToPlayers(ref game, ref enemy, ref checkDistanceData, false);
    
    		subItem.IsFacingRight = checkDistanceData.isTargetToTheRight_d1_0;
    		enemy.bikerNextAnimationId = subItem.nextAnimationId;
    		// Restore item visibility
    		item.subItemModel.ignoreRendering = false;
    		
    		int velocityX = GetBikerVelocityX_FF(ref game);
    		item.velocity.x = velocityX;
    		// Value 2 enters mode 54 and value 3 enters the grenade-throw mode, each running its
    		// controller at once. Values 4 and 5 drop the biker in from off screen. Any other
    		// value uses the default ride in mode 24.
    		if (enemy.bikerSpecialCounter_CB == 2) {
    			subItem.objectMode = 54;
    			subItem.SetAnimation(48);
    			BikerController_1CCEE.Update(frameInfo, ref enemy, controller);
    			return;
    		} else if (enemy.bikerSpecialCounter_CB == 3) {
    			subItem.objectMode = 56;
    			subItem.SetAnimation(54);
    			BikerGrenadeThrowController_1CD88.Update(frameInfo, ref enemy, controller);
    			return;
    		} else if (enemy.bikerSpecialCounter_CB == 4) {
    			// Screen x is cameraPosition.x + (position.x >> 16), so this places the biker at
    			// screen x = -80. For example, with camera x = -1000 the position becomes 920 <<
    			// 16, and -1000 + 920 = -80.
    			int xOnScreen = -game.cameraPosition.x;
    			xOnScreen <<= 16;
    			xOnScreen -= 80 << 16;
    			item.position.x = xOnScreen;
    			item.velocity.x = velocityX;
    			subItem.IsFacingRight = true;
    
    			loc_1CB10(frameInfo, ref enemy, controller);
    			return;
    		} else if (enemy.bikerSpecialCounter_CB == 5) {
    			// Mirrors the previous case at screen x = 400, just past the 320-pixel view. The
    			// velocity is negated so the biker moves left.
    			int xOnScreen = -game.cameraPosition.x;
    			xOnScreen <<= 16;
    			xOnScreen += 400 << 16;
    			item.position.x = xOnScreen;
    			item.velocity.x = -velocityX;
    
    			subItem.IsFacingRight = false;
    			loc_1CB10(frameInfo, ref enemy, controller);
    			return;
    		}
    
    		// Default entry: mode 24 with animation 48, handled by BikerController_1CB80 in this
    		// same frame.
    		subItem.objectMode = 24;
    		subItem.SetAnimation(48);
    		BikerController_1CB80.Update(frameInfo, ref enemy, controller);
    	}
    	/// <summary>
    	/// Shared by the two off-screen entries. It sets an upward velocity3.y and velocity.y,
    	/// enters mode 60, plays the voice effect, and hands over to the airborne controller in the
    	/// same frame.
    	/// </summary>
    	static void loc_1CB10(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
    		ref ItemModel item = ref enemy.characterModel.itemModel;
    		ref SubItemModel subItem = ref item.subItemModel;
    		//Biker arrives vertically flying:
    		item.velocity3.y = -96 << 16;
    		item.velocity.y = -4 << 16;
    		subItem.objectMode = 60;
    		subItem.SetAnimation(50);
    		// Copied to a local so the scheduled lambda can use it, since ref locals cannot be
    		// captured.
    		var objectIndex = subItem.objectIndex;
    		frameInfo.Schedule( () => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "20", AudioEffect.Channel.voice, false), 0);
    		BikerBikeRidingAirController_1CEE0.Update(frameInfo, ref enemy, controller);
    	}
    	public static int GetBikerVelocityX_FF(ref GameModel game) {
    		// Integer division pairs up difficulty levels. For example, difficulty 3 gives index
    		// 1, which is 327680 (5 px/frame).
    		return bikerVelocityX_FF[game.difficulty / 2];
    	}
    }
}
