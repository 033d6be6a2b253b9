
/*
 * Holds two static lookup tables for player moves that gameplay code reads by numeric index: an
 * array of 26 bounding boxes, each a rectangle plus a depth, and a jagged array of four rows with
 * 29 move controllers each. Both tables give meaning by position, so a slot that has no data is
 * filled with an empty box or a null controller rather than left out. Removing an entry would
 * shift every later index and point lookups at the wrong data. The controller rows agree on most
 * slots and differ only from index 16 to 21. The using static directive brings BoundingBox's
 * static members into scope unqualified.
 */
using static Sor2NewEra.Gameplay.BoundingBox;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// The class holds only field initializers and no methods. Both arrays and every controller
    /// instance in them are built once, when the type is first initialized. After that the same
    /// objects are shared by every caller for the rest of the process. A controller placed in a row
    /// therefore serves every player that uses that row, which is why the controllers shown here
    /// take the PlayerModel by ref and keep no per-player fields of their own. Adding state to a
    /// controller class would share that state between players.
    /// </summary>
    public static class PlayersMoves
    {
        /// <summary>
        /// There are 26 boxes, indices 0 to 25. Indices 14, 20, 21 and 23 are written as new
        /// BoundingBox{} with no values, so their rect and depth keep their default values, with
        /// depth 0. These empty entries exist only to hold their positions, which is why they carry
        /// index comments: without them, every later box would move down one slot. Filled boxes
        /// have heights from 64 to 88 and depths from 4 to 8. For example, entry 0 is the tallest
        /// at 88 with the smallest depth, 4, and entry 12 has the largest depth, 8, with height 70.
        /// </summary>
        public static readonly BoundingBox[] boundingBoxes = [
            new BoundingBox {
                // Every rect starts at y = 0 and sets x to a negative offset, so the box reaches
                // from x to x + width around an origin at 0. In most entries x is minus half the
                // width, which centres the box. Entry 0, for example, has x = -8 and width 16, so
                // it spans -8 to 8. Entries 16 and 25 have x = -6 and width 13, so they span -6 to
                // 7 and reach one unit further on the positive side. Keep that in mind when
                // comparing boxes by their width alone.
                rect = new IntRect2Model {
                    x =      -8,
    		        y =       0,
    		        width  = 16,
    		        height = 88
                },
                depth = 4
            },
            new BoundingBox{
                rect = new IntRect2Model{
                    x =      -7,
    		        y =       0,
    		        width  = 14,
    		        height = 80
                },
                depth = 4
            },
            new BoundingBox{
                rect = new IntRect2Model{
                    x =      -7,
    		        y =       0,
    		        width  = 14,
    		        height = 72
                },
                depth = 4
            },
            new BoundingBox{
                rect = new IntRect2Model{
                    x =      -5,
    		        y =       0,
    		        width  = 10,
    		        height = 64
                },
                depth = 4
            },
            new BoundingBox{
                rect = new IntRect2Model{
                    x =      -7,
    		        y =       0,
    		        width  = 14,
    		        height = 72
                },
                depth = 6
            },
            new BoundingBox{
                rect = new IntRect2Model{
                    x =      -7,
    		        y =       0,
    		        width  = 14,
    		        height = 72
                },
                depth = 6
            },
            new BoundingBox{
                rect = new IntRect2Model{
                    x =      -7,
    		        y =       0,
    		        width  = 14,
    		        height = 64
                },
                depth = 7
            },
            new BoundingBox{
                rect = new IntRect2Model{
                    x =      -7,
    		        y =       0,
    		        width  = 14,
    		        height = 72
                },
                depth = 7
            },
            new BoundingBox{
                rect = new IntRect2Model{
                    x =      -7,
    		        y =       0,
    		        width  = 14,
    		        height = 72
                },
                depth = 6
            },
            new BoundingBox{
                rect = new IntRect2Model{
                    x =      -7,
    		        y =       0,
    		        width  = 14,
    		        height = 68
                },
                depth = 6
            },
            new BoundingBox{
                rect = new IntRect2Model{
                    x =      -7,
    		        y =       0,
    		        width  = 14,
    		        height = 68
                },
                depth = 6
            },
            new BoundingBox{
                rect = new IntRect2Model{
                    x =      -6,
    		        y =       0,
    		        width  = 12,
    		        height = 64
                },
                depth = 6
            },
            new BoundingBox{
                rect = new IntRect2Model{
                    x =      -7,
    		        y =       0,
    		        width  = 14,
    		        height = 70
                },
                depth = 8
            },
            new BoundingBox{
                rect = new IntRect2Model{
                    x =      -7,
    		        y =       0,
    		        width  = 14,
    		        height = 68
                },
                depth = 6
            },
            // Index 14
            new BoundingBox{},
            // Index 15
            new BoundingBox{
                rect = new IntRect2Model{
                    x =      -7,
    		        y =       0,
    		        width  = 14,
    		        height = 68
                },
                depth = 6
            },
            new BoundingBox{
                rect = new IntRect2Model{
                    x =      -6,
    		        y =       0,
    		        width  = 13,
    		        height = 76
                },
                depth = 7
            },
            new BoundingBox{
                rect = new IntRect2Model{
                    x =      -7,
    		        y =       0,
    		        width  = 14,
    		        height = 64
                },
                depth = 7
            },
            new BoundingBox{
                rect = new IntRect2Model{
                    x =      -7,
    		        y =       0,
    		        width  = 14,
    		        height = 64
                },
                depth = 7
            },
            new BoundingBox{
                rect = new IntRect2Model{
                    x =      -7,
    		        y =       0,
    		        width  = 14,
    		        height = 72
                },
                depth = 7
            },
            // Index 20
            new BoundingBox{}, 
            // Index 21
            new BoundingBox{}, 
            // Index 22
            new BoundingBox{
                rect = new IntRect2Model{
                    x =      -6,
    		        y =       0,
    		        width  = 12,
    		        height = 64
                },
                depth = 6
            },
            // Index 23
            new BoundingBox{}, 
            // Index 24
            new BoundingBox{
                rect = new IntRect2Model{
                    x =      -6,
    		        y =       0,
    		        width  = 12,
    		        height = 64
                },
                depth = 6
            },
            new BoundingBox{
                rect = new IntRect2Model{
                    x =      -6,
    		        y =       0,
    		        width  = 13,
    		        height = 70
                },
                depth = 6
            }
        ];

        /// <summary>
        /// Four rows of 29 controllers, indexed first by row and then by move number; the trailing
        /// comments mark indices 5, 10, 15, 20 and 25. Slot 0 is null in every row, so a lookup
        /// with move 0 yields null and the caller has to handle that. Slots 8 and 9 both hold
        /// BeingThrownMoveController. Row 0 uses the Max controllers at 17 to 20, while rows 1 to 3
        /// put VaultMoveController at 17 and their own specials at 18 to 20. Row 3 also swaps slot
        /// 16 to AlternativeGrabAttackMoveController and slot 21 to SkateThrowMoveController. Each
        /// row must keep exactly 29 entries so that every move number resolves in all rows.
        /// </summary>
        public static readonly IPlayerMoveController[][] movesControllers = [
            [
                null,
                new StandingMoveController(),
                new BeingHitMoveController(),
                new DeathMoveController(),
                new RespawnMoveController(),
                new KnockOutMoveController(),                    // 5 
                new BeingFrontGrabbedMoveController(),
                new BeingBackGrabbedMoveController(),
                new BeingThrownMoveController(),
                new BeingThrownMoveController(),
                new AttackComboMoveController(),                    // 10
                new GrabAttackComboMoveController(),
                new JumpMoveController(),
                new GrabbingForwardMoveController(),
                new GrabbingBackwardMoveController(),
                new FrontGrabThrowMoveController(),                 // 15
                new BackGrabThrowMoveController(),
                new MaxGrabJumpMoveController(),
                new MaxDefSpecialMoveController(),
                new MaxBlitzMoveController(),
                new MaxOffSpecialMoveController(),                  // 20
                new AlternativeGrabAttackMoveController(),
                new PickItemMoveController(),
                new WeaponThrowMoveController(),
                new WeaponAttackMoveController(),
                new EnterScreenMoveController(),                 // 25
                new SelectCharacterToContinueController(),
                new PressStartToJoinController(),
                new SelectContinueOrGameOverController()
            ],
            [
                null,
                new StandingMoveController(),
                new BeingHitMoveController(),
                new DeathMoveController(),
                new RespawnMoveController(),
                new KnockOutMoveController(),                       // 5 
                new BeingFrontGrabbedMoveController(),
                new BeingBackGrabbedMoveController(),
                new BeingThrownMoveController(),
                new BeingThrownMoveController(),
                new AttackComboMoveController(),                    // 10
                new GrabAttackComboMoveController(),
                new JumpMoveController(),
                new GrabbingForwardMoveController(),
                new GrabbingBackwardMoveController(),
                new FrontGrabThrowMoveController(),                 // 15
                new BackGrabThrowMoveController(),
                new VaultMoveController(),
                new AxelDefSpecialMoveController(),
                new AxelBlitzMoveController(),
                new AxelOffSpecialMoveController(),                 // 20
                new AlternativeGrabAttackMoveController(),
                new PickItemMoveController(),
                new WeaponThrowMoveController(),
                new WeaponAttackMoveController(),
                new EnterScreenMoveController(),                  // 25
                new SelectCharacterToContinueController(),
                new PressStartToJoinController(),
                new SelectContinueOrGameOverController()
            ],
            [
                null,
                new StandingMoveController(),
                new BeingHitMoveController(),
                new DeathMoveController(),
                new RespawnMoveController(),
                new KnockOutMoveController(),                       // 5 
                new BeingFrontGrabbedMoveController(),
                new BeingBackGrabbedMoveController(),
                new BeingThrownMoveController(),
                new BeingThrownMoveController(),
                new AttackComboMoveController(),                    // 10
                new GrabAttackComboMoveController(),
                new JumpMoveController(),
                new GrabbingForwardMoveController(),
                new GrabbingBackwardMoveController(),
                new FrontGrabThrowMoveController(),                 // 15
                new BackGrabThrowMoveController(),
                new VaultMoveController(),
                new BlazeDefSpecialMoveController(),
                new BlazeBlitzMoveController(),
                new BlazeOffSpecialMoveController(),                // 20
                new AlternativeGrabAttackMoveController(),
                new PickItemMoveController(),
                new WeaponThrowMoveController(),
                new WeaponAttackMoveController(),
                new EnterScreenMoveController(),                 // 25
                new SelectCharacterToContinueController(),
                new PressStartToJoinController(),
                new SelectContinueOrGameOverController()
            ],
            [
                null,
                new StandingMoveController(),
                new BeingHitMoveController(),
                new DeathMoveController(),
                new RespawnMoveController(),
                new KnockOutMoveController(),                       // 5 
                new BeingFrontGrabbedMoveController(),
                new BeingBackGrabbedMoveController(),
                new BeingThrownMoveController(),
                new BeingThrownMoveController(),
                new AttackComboMoveController(),                    // 10
                new GrabAttackComboMoveController(),
                new JumpMoveController(),
                new GrabbingForwardMoveController(),
                new GrabbingBackwardMoveController(),
                new FrontGrabThrowMoveController(),                 // 15
                new AlternativeGrabAttackMoveController(),
                new VaultMoveController(),
                new SkateDefSpecialMoveController(),
                new SkateBlitzMoveController(),
                new SkateOffSpecialMoveController(),                // 20
                new SkateThrowMoveController(),
                new PickItemMoveController(),
                new WeaponThrowMoveController(),
                new WeaponAttackMoveController(),
                new EnterScreenMoveController(),                 // 25
                new SelectCharacterToContinueController(),
                new PressStartToJoinController(),
                new SelectContinueOrGameOverController()
            ]
        ];
    }
}
