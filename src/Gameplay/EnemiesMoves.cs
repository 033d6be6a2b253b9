/*
 * Maps each enemy kind to the controller objects that run its moves. movesControllers is a jagged
 * table in which each outer position holds null or an array of IEnemyMoveController, and every
 * inner array leaves slot 0 null. In each inner array except the explosion one, slot 1 is a
 * standing controller and slot 10 an initialisation controller. Most inner arrays also put the
 * shared hit, death, clear, knockout, grabbed and thrown controllers in slots 2 to 9, then add
 * kind-specific moves. Two inner arrays are declared separately and reused at several outer
 * positions. The two private controllers at the end act only when hasImprovements is set.
 */
using Sor2NewEra.RomExtract;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Everything here is static and built once, when the class is first used. Each controller
    /// object in the tables is therefore shared by every enemy that reaches it. The two controllers
    /// defined in this class keep no fields and act only on the EnemyModel and game state passed
    /// in. Any per-enemy state a new controller needs has to live in that model, not in the
    /// controller.
    /// </summary>
    public static class EnemiesMoves
    {
        /// <summary>
        /// Inner array used at outer positions 0 and 1 of movesControllers, so both share the same
        /// controller objects. Several slots hold separate instances of one type: slots 8 and 9 are
        /// both EnemyBeingThrownController, and slots 12, 13 and 15 are all EnemyAttackController.
        /// Whatever makes those slots behave differently must come from the enemy's own data, since
        /// the instances are built without arguments.
        /// </summary>
        private static readonly IEnemyMoveController[] galsiaAndDonovanMoves =
        {
            null,
            new GalsiaStandingController(),
            new EnemyBeingHitController(),
            new EnemyDeathController(),
            new EnemyClearController(),
            new EnemyKnockOutController(),
            new EnemyBeingFrontGrabbedController(),
            new EnemyBeingBackGrabbedController(),
            new EnemyBeingThrownController(),
            new EnemyBeingThrownController(),
            new GalsiaInitializationController(),
            new EnemyDistanceActivationController(),
            new EnemyAttackController(),
            new EnemyAttackController(),
            new DonovanManholeController(),
            new EnemyAttackController(),
            new GalsiaFallFromSkyController(),
            new KnifeGalsiaController(),
            new StandLyingDownController(),
            new GalsiaStandUpController_14336(),
            new GalsiaFallFromSkyDistanceActivationController(),
            new GalsiaController_143B4(),
            new StandLookingRightController(),
            new GalsiaPickUpWeaponController()
        };
        /// <summary>
        /// Inner array used at outer positions 7, 22 and 23, so an edit here changes all three
        /// kinds at once. It has 39 slots. Slots 13 and 14 both hold
        /// NinjaInitThrowController_1BA28, and EnemyAttackController fills slots 11, 12, 25, 28,
        /// 32, 33 and 34.
        /// </summary>
        private static readonly IEnemyMoveController[] ninjaMoves =
        {
            null,
            new NinjaStandingController_1AD20(),
            new EnemyBeingHitController(),
            new EnemyDeathController(),
            new EnemyClearController(),
            new EnemyKnockOutController(),
            new EnemyBeingFrontGrabbedController(),
            new EnemyBeingBackGrabbedController(),
            new EnemyBeingThrownController(),
            new EnemyBeingThrownController(),
            new NinjaInitializationController_1AA0E(),
            new EnemyAttackController(),
            new EnemyAttackController(),
            new NinjaInitThrowController_1BA28(),
            new NinjaInitThrowController_1BA28(),
            new NinjaThrowController_1BA82(),
            new NinjaSingleShurikenController_1BAD4(),
            new NinjaShurikenMovementController_1BBD0(),
            new NinjaController_1BC46(),
            new NinjaController_1BC86(),
            new NinjaShurikenDisappearController_1BCB6(),
            new NinjaInitJumpController_1BCE6(),
            new NinjaJumpController_1BD34(),
            new NinjaController_1BDA6(),
            new NinjaJumpAttackController_1BDBE(),
            new EnemyAttackController(),
            new NinjaTrippleShurikenController_1BE08(),
            new NinjaEvadeController_1BF84(),
            new EnemyAttackController(),
            new NinjaController_1BFD6(),
            new NinjaController_1C004(),
            new NinjaController_1C07A(),
            new EnemyAttackController(),
            new EnemyAttackController(),
            new EnemyAttackController(),
            new EnemyActivationByPlayerDistance(),
            new NinjaWaitingHookedController_1C092(),
            new NinjaController_1C0E6(),
            new NinjaBeforeInitJumpController_1C0B8()
        };

        /// <summary>
        /// Outer table of 26 positions. Positions 10, 16, 17 and 19 are null, and every other
        /// position holds an inner array, so a lookup at a null position or at any slot 0 yields
        /// null. galsiaAndDonovanMoves and ninjaMoves are used by name here. This works because
        /// static field initializers run in textual order: both are declared above, so they are
        /// built before this array is. Declared below it, they would be captured as null. Example:
        /// movesControllers[7][15] and movesControllers[22][15] are the same
        /// NinjaThrowController_1BA82 object.
        /// </summary>
        public static readonly IEnemyMoveController[][] movesControllers =
        {
            galsiaAndDonovanMoves,
            galsiaAndDonovanMoves,
            //Jack
            new IEnemyMoveController[]
            {
                null,
                new JackStandingController(),
                new EnemyBeingHitController(),
                new EnemyDeathController(),
                new EnemyClearController(),
                new EnemyKnockOutController(),
                new EnemyBeingFrontGrabbedController(),
                new EnemyBeingBackGrabbedController(),
                new EnemyBeingThrownController(),
                new EnemyBeingThrownController(),
                new JackInitializationController(),
                new EnemyAttackController(),
                new EnemyAttackController(),
                new JackPullKnifeController(),
                new JackStabController(),
                new JackThrowKnifeController(),
                new JackEnterFadeIn(),
                new JackController_14AD6()
            },
            //Barbon
            new IEnemyMoveController[]
            {
                null,
                new BarbonStandingController(),
                new BarbonBeingHitController_1572E(),
                new EnemyDeathController(),
                new EnemyClearController(),
                new EnemyKnockOutController(),
                new EnemyBeingFrontGrabbedController(),
                new EnemyBeingBackGrabbedController(),
                new EnemyBeingThrownController(),
                new EnemyBeingThrownController(),
                new BarbonInitializationController(),
                new EnemyAttackController(),
                new EnemyAttackController(),
                new BarbonThrowController_15682(),
                new BarbonThrowController_15682(),
                new BarbonRoundKickController_1562A(),
                new BarbonController_156DC(),
                new BarbonWaitingBehindTheBarController(),
                new BarbonBarMoveRightController_1543C(),
                new BarbonTornJacket_154A8(),
                new BarbonBlockRecoilController_157CA(),
                new BarbonBlockController_15826(),
                new BarbonBackAlleyWaitingController_15458(),
                new EnemyActivationByPlayerDistance(),
                new BarbonStartFallingFromSkyController_15882(),
                new BarbonFallFromSkyController_158AA()
            },
            //Electra
            new IEnemyMoveController[]
            {
                null,
                new ElectraStandingController(),
                new EnemyBeingHitController(),
                new EnemyDeathController(),
                new EnemyClearController(),
                new EnemyKnockOutController(),
                new EnemyBeingFrontGrabbedController(),
                new EnemyBeingBackGrabbedController(),
                new EnemyBeingThrownController(),
                new EnemyBeingThrownController(),
                new ElectraInitializationController(),
                new ElectraBarWaitingController(),
                new ElectraBarActivationController(),
                new EnemyAttackController(),
                new ElectraElectricWhipAttackController(),
                new ElectraFlyKickController(),
                new ElectraShawlBitController(),
                new ElectraHandBitController(),
                new Electra_UNUSED_Controller_1622A(),
                new Electra_UNUSED_Controller_1624A(),
                new Electra_UNUSED_Controller_1623E(),
                new ElectraWaitToFallController_162E0(),
                new ElectraInitiateFallController_16306()
            },
            //Signal
            new IEnemyMoveController[]
            {
                null,
                new SignalStandingController(),
                new EnemyBeingHitController(),
                new EnemyDeathController(),
                new EnemyClearController(),
                new EnemyKnockOutController(),
                new EnemyBeingFrontGrabbedController(),
                new EnemyBeingBackGrabbedController(),
                new EnemyBeingThrownController(),
                new EnemyBeingThrownController(),
                new SignalInitializationController(),
                new SignalJumpInActivationController(),
                new EnemyAttackController(),
                new SignalThrowController(),
                new SignalThrowController(),
                new SignalSlideController(),
                new SignalFaceBackAndReturnToStandingController(),
                new SignalJumpingInController(),
                new EnemyActivationByPlayerDistance(),
                new SignalDistanceActivationController()
            },
            //Biker
            new IEnemyMoveController[]
            {
                null,
                new BikerStandingController_1C5CA(),
                new BikerBeingHitController_1CFEC(),
                new BikerDeathController_1CFF8(),
                new EnemyClearController(),
                new BikerKnockOutController_1D004(),
                new EnemyBeingFrontGrabbedController(),
                new EnemyBeingBackGrabbedController(),
                new EnemyBeingThrownController(),
                new EnemyBeingThrownController(),
                new BikerInitializationController_1C2EA(),
                new EnemyAttackController(),
                new BikerController_1CB80(),
                new BikerGrabController_1D436(),
                new BikerGrabController_1D436(),
                new BikerBikeCrashController_1D0E8(),
                new EnemyDistanceActivationController(),
                new BikerSitWaitingController_1D4C2(),
                new BikerWaitForFirstEnemyToDieController_1D49A(),
                new BikerWaitForFirstEnemyToDieController_1D49A(),
                new BikerWaitForFirstEnemyToDieController_1D49A(),
                new BikerController_1CBDA(),
                new BikerController_1CC2C(),
                new BikerController_1D276(),
                new EnemyAttackController(),
                new EnemyAttackController(),
                new BikerBackgroundJumpController_1D206(),
                new BikerController_1CCEE(),
                new BikerGrenadeThrowController_1CD88(),
                new BikerController_1CE98(),
                new BikerBikeRidingAirController_1CEE0(),
                new BikerController_1CF2E(),
                new BikerBackgroundThrowGrenadeController_1D30E(),
                new BikerBikeRidingInitializationController_1CA04(),
                new BikerController_1CB72(),
                new BikerController_1D52A(),
                new BikerController_1D2EE()
            },
            //Ninja
            ninjaMoves,
            //Bongo
            new IEnemyMoveController[]
            {
                null,
                new BongoStandingController_16DD6(),
                new EnemyBeingHitController(),
                new EnemyDeathController(),
                new EnemyClearController(),
                new EnemyKnockOutController(),
                new EnemyBeingFrontGrabbedController(),
                new EnemyBeingBackGrabbedController(),
                new EnemyBeingThrownController(),
                new EnemyBeingThrownController(),
                new BongoInitializationController_16BBE(),
                new EnemyAttackController(),
                new BongoJumpKickController_172EA(),
                new BongoSquashController_173DC(),
                new EnemyAttackController(),
                new BongoBreathInBeforeFireThrowController_170F4(),
                new BongoFireThrowMovementController_17132(),
                new BongoFireParticleController_1722A(),
                new EnemyActivationByPlayerDistance(),
                new BongoWaitToFallController_1744A(),
                new BongoInitiateFallController_17470(),
                new BongoFallController_174BA()
            },
            //Hakuyo
            new IEnemyMoveController[]
            {
                null,
                new HakuyoStandingController_18752(),
                new EnemyBeingHitController(),
                new EnemyDeathController(),
                new EnemyClearController(),
                new EnemyKnockOutController(),
                new EnemyBeingFrontGrabbedController(),
                new EnemyBeingBackGrabbedController(),
                new EnemyBeingThrownController(),
                new EnemyBeingThrownController(),
                new HakuyoInitializationController_1851E(),
                new EnemyAttackController(),
                new EnemyAttackController(),
                new HakuyoFireFistController_18B7C(),
                new EnemyAttackController(),
                new HakuyoJumpController_18A54(),
                new HakuyoJumpKickController_18B44(),
                new EnemyActivationByPlayerDistance(),
                new HakuyoController_18BCE(),
                new HakuyoInitJumpController_18BF4()
            },
            null,
            //Kickboxer
            new IEnemyMoveController[]
            {
                null,
                new KickboxerStandingController_1930A(),
                new EnemyBeingHitController(),
                new EnemyDeathController(),
                new EnemyClearController(),
                new EnemyKnockOutController(),
                new EnemyBeingFrontGrabbedController(),
                new EnemyBeingBackGrabbedController(),
                new EnemyBeingThrownController(),
                new EnemyBeingThrownController(),
                new KickboxerInitializationController_190D6(),
                new KickboxerGrabKnockoutKickController_19866(),
                new EnemyAttackController(),
                new KickboxerGrabKneeController_197F6(),
                new KickboxerGrabKneeController_197F6(),
                new EnemyAttackController(),
                new EnemyAttackController(),
                new KickboxerJumpKneeController_1968E(),
                new KickboxerBlockController_198BE(),
                new EnemyActivationByPlayerDistance(),
                new KickboxerCheckDistanceToFallFromSkyController_19924(),
                new KickboxerInitFallFromSkyController_1994A(),
                new KickboxerFallFromSkyController_19972()
            },
            //Jet
            new IEnemyMoveController[]
            {
                null,
                new JetStandingController_19CE8(),
                new EnemyBeingHitController(),
                new EnemyDeathController(),
                new EnemyClearController(),
                new JetKnockOutController_1A0C6(),
                new EnemyBeingFrontGrabbedController(),
                new JetBeingBackGrabbedController_1A798(),
                new EnemyBeingThrownController(),
                new EnemyBeingThrownController(),
                new JetInitializationController_19A2C(),
                new JetRocketPunchController_1A4A8(),
                new JetController_1A26E(),
                new JetRocketSlamController_1A5CE(),
                new JetRocketSlamController_1A5CE(),
                new JetPrepareRocketKickController_1A314(),
                new JetRocketKickController_1A376(),
                new JetController_1A3FE(),
                new JetDropChargeController_1A420(),
                new JetDropRocketPunchController_1A45C(),
                new JetDropThrowController_1A4FA(),
                new JetDropRocketSlamController_1A624(),
                new JetOnDropSlamController_1A65E(),
                new JetAfterDropSlamController_1A722(),
                new JetGrabEscapeController_1A86E(),
                new JetController_1A77E(),
                new JetController_1A8CC(),
                new JetController_1A904()
            },
            //Zamza
            new IEnemyMoveController[]
            {
                null,
                new ZamzaStandingController_1783C(),
                new ZamzaBeingHitController_17E7C(),
                new EnemyDeathController(),
                new EnemyClearController(),
                new ZamzaKnockOutController_17C4A(),
                new EnemyBeingFrontGrabbedController(),
                new EnemyBeingBackGrabbedController(),
                new EnemyBeingThrownController(),
                new EnemyBeingThrownController(),
                new ZamzaInitializationController_1759C(),
                new ZamzaController_17BAC(),
                new EnemyAttackController(),
                new ZamzaThrowController_17BF2(),
                new ZamzaThrowController_17BF2(),
                new ZamzaStartJumpController_17FC4(),
                new ZamzaJumpRollController_18040(),
                new ZamzaController_18116(),
                new ZamzaBlockController_17F10(),
                new ZamzaThrowEndController_17E30(),
                new ZamzaSlideController_1812E(),
                new ZamzaPrepareRollAttackController_181A2(),
                new ZamzaRollController_181D4(),
                new ZamzaJumpKickController_1804A(),
                new ZamzaUppercutController_1823E(),
                new ZamzaShadowInitializationController_1830E(),
                new ZamzaShadowDropController_18364(),
                new ZamzaShadowStay1Controller_183A4(),
                new ZamzaShadowStay2Controller_183C6(),
                new ZamzaShadowFadeInController_183D8(),
                new ZamzaController_1845A(),
                new ZamzaController_1847A(),
                new ZamzaController_184C6()
            },
            //Bear
            new IEnemyMoveController[]
            {
                null,
                new BearStandingController_1201A(),
                new EnemyBeingHitController(),
                new EnemyDeathController(),
                new EnemyClearController(),
                new EnemyKnockOutController(),
                new EnemyBeingFrontGrabbedController(),
                new BearBeingBackGrabbedController_12560(),
                new EnemyBeingThrownController(),
                new EnemyBeingThrownController(),
                new BearInitializationController_11E0C(),
                new BearPunchController_124A2(),
                new EnemyAttackController(),
                new BearGrabAttackController_1236A(),
                new BearGrabAttackController_1236A(),
                new EnemyAttackController(),
                new BearDashController_125AA(),
                new BearCrushController_1265A(),
                new BearUppercutController_127EC(),
                new BearDistanceActivationController_1288A(),
                new BearInitializeFallController_128BE(),
                new BearFallController_128E6(),
                new BearController_12462(),
                new BearHeadbuttController_123EE()
            },
            //Abadede
            new IEnemyMoveController[]
            {
                null,
                new AbadedeStandingController_12C00(),
                new AbadedeBeingHitController_13180(),
                new EnemyDeathController(),
                new EnemyClearController(),
                new EnemyKnockOutController(),
                new AbadedeBeingFrontGrabbedController_137A4(),
                new AbadedeBeingBackGrabbedController_13826(),
                new EnemyBeingThrownController(),
                new EnemyBeingThrownController(),
                new AbadedeInitializationController_129DA(),
                new AbadedeController_1342A(),
                new AbadedeController_13400(),
                new AbadedeInitBackSlamController_138F6(),
                new AbadedeInitBackSlamController_138F6(),
                new EnemyAttackController(),
                new AbadedeJumpAttackController_135F6(),
                new AbadedeDefSpecialController_129B0(),
                new AbadedeThrowController_1323A(),
                new AbadedeInitHeadBashController_13306(),
                new AbadedeHeadBashContinuationController_1339C(),
                new AbadedeDistanceActivationController_138C0(),
                new AbadedeRunController_134CC(),
                new AbadedeBlitzController_135BA(),
                new AbadedeController_13954(),
                new AbadedeController_139AA(),
                new AbadedeFallFromSkyController_139D2()
            },
            //Hand empty
            null,
            //Narrator empty
            null,
            //Particle
            new IEnemyMoveController[]
            {
                null,
                new ParticleStandingController_1D812(),
                new EnemyBeingHitController(),
                new EnemyDeathController(),
                new ParticleClearController_1DD7E(),
                new ParticleKnockOutController_1DDBC(),
                new ParticleBeingFrontGrabbedController_1E3F8(),
                new ParticleBeingBackGrabbedController_1E476(),
                new EnemyBeingThrownController(),
                new EnemyBeingThrownController(),
                new ParticleInitializationController_1D5DE(),
                new EnemyActivationByPlayerDistance(),
                new ParticleForwardSpikeController_1E08A(),
                new ParticleUpSpikeController_1E100(),
                new ParticleRoundSpikeController_1E230(),
                new ParticleShootLaserController_1DF60(),
                new ParticleLaserController_1E050(),
                new ParticleController_1E540(),
                new ParticleController_1E576(),
                new ParticleController_1E59C(),
                new ParticleFallFromSkyController_1E5C4()
            },
            //Electra death explosions (Hand...) empty
            null,
            //MrX
            new IEnemyMoveController[]
            {
                null,
                new MrXStandingController_1E8BC(),
                new EnemyBeingHitController(),
                new MrXDeathController_1F37C(),
                new MrXClearController_1F49C(),
                new MrXKnockedOutController_1F4FC(),
                new EnemyBeingFrontGrabbedController(),
                new EnemyBeingBackGrabbedController(),
                new EnemyBeingThrownController(),
                new EnemyBeingThrownController(),
                new MrXInitializationController_1E6CC(),
                new EnemyAttackController(),
                new MrXWaitToSendShivaController_1EBC0(),
                new MrXSendShivaController_1EC54(),
                new MrXWaitForShivaDeathController_1EC96(),
                new MrXStandUpController_1ED60(),
                new MrXBulletRicochetFallDownController_1EE8C(),
                new MrXBossPhaseActivationController_1EEF6(),
                new MrXHorizontalFireController_1EF74(),
                new MrXDiagonalFireController_1EFCA(),
                new MrXVerticalFireController_1F03C(),
                new MrXBulletsRicochetPhysicsController_1F0BE(),
                new MrXBulletFlyController_1F340()
            },
            //Shiva
            new IEnemyMoveController[]
            {
                null,
                new ShivaStandingController_1F800(),
                new ShivaBeingHitController_2076A(),
                new EnemyDeathController(),
                new EnemyClearController(),
                new ShivaKnockedOutController_1FF3C(),
                new ShivaBeingFrontGrabbedController_201DA(),
                new ShivaBeingBackGrabbedController_20258(),
                new EnemyBeingThrownController(),
                new EnemyBeingThrownController(),
                new ShivaInitializationController_1F69A(),
                new EnemyAttackController(),
                new EnemyAttackController(),
                new ShivaFrontGrabController_1FCBC(),
                new ShivaBackGrabController_1FCFC(),
                new EnemyAttackController(),
                new ShivaWaitToEnterController_1FDFC(),
                new ShivaBackSlamController_1FD6E(),
                new ShivaStandUpController_1FF0C(),
                new ShivaBlockController_20174(),
                new ShivaInvincibleAttackController_207E6(),
                new ShivaGrabAttackController_202D8(),
                new ShivaVaultController_2034E(),
                new ShivaJumpController_2051E(),
                new ShivaPrepareToDashController_203F4(),
                new ShivaDashController_20442(),
                new ShivaStopDashController_204D0(),
                new ShivaJumpAttackController_2063A(),
                new ShivaFinalCrashController_20672(),
                new ShivaJumpEntranceController_1FE38()
            },
            //Dan
            ninjaMoves,
            //Donovan
            ninjaMoves,
            //Explosion
            new IEnemyMoveController[]
            {
                null,
                new ExplosionController_18E96(),
                new ExplosionController_18E90(),
                new ExplosionController_18DF8(),
                new ExplosionController_18E74(),
                new ExplosionController_18DC2()
            },
            //Vehelits
            new IEnemyMoveController[]
            {
                null,
                new VehelitsStandingController_2099C(),
                new VehelitsBeingHitController_20A7A(),
                new VehelitsDeathController_20B94(),
                new VehelitsDeathController_20B94(),
                new VehelitsBeingHitController_20A7A(),
                new VehelitsStandingController_2099C(),
                new VehelitsStandingController_2099C(),
                new VehelitsStandingController_2099C(),
                new VehelitsStandingController_2099C(),
                new VehelitsInitializationController_20822(),
                new VehelitsHitReactionController_20B16(),
                new VehelitsSpawnController_20934()
            }
        };

        /// <summary>
        /// Sets b4_IgnoreWalls on each update while hasImprovements is on, and never clears it;
        /// with hasImprovements off the update changes nothing.
        /// </summary>
        private class IgnoreWallsController : IEnemyMoveController
        {
            public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
            {
                // The setting is read on every call, so its current value decides each frame's
                // behaviour.
                if (GameSessionConfiguration.data.hasImprovements)
                    enemy.enemyStatus.SetFlag(EnemyStatus.b4_IgnoreWalls, true);
            }
        }

        /// <summary>
        /// Held at slot 17 of the inner array at outer position 3. It does nothing unless
        /// hasImprovements is set. In that case it keeps the enemy ignoring walls and waits until
        /// the time limit is below 0x2660 with at most one enemy alive, then moves the enemy on.
        /// </summary>
        private class BarbonWaitingBehindTheBarController : IEnemyMoveController
        {
            public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
            {
                if (GameSessionConfiguration.data.hasImprovements)
                {
                    // Set before the wait conditions are checked, so the flag is on even on frames
                    // where the enemy keeps waiting.
                    enemy.enemyStatus.SetFlag(EnemyStatus.b4_IgnoreWalls, true);
                    // Both conditions must hold on the same frame. Because && short-circuits,
                    // GetNumberOfAliveEnemies runs only once timeLimit is already below 0x2660.
                    if (frameInfo.EditableGameState.timeLimit < 0x2660 &&
                        frameInfo.Controller.GetNumberOfAliveEnemies(ref frameInfo.EditableGameState) <= 1)
                    {
                        ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
                        // objectMode and nextAnimationId are each moved on by 2 from their current
                        // values rather than set outright, so the result depends on the mode and
                        // animation the enemy had on entering this state.
                        subItemModel.objectMode += 2;
                        subItemModel.nextAnimationId += 2;
                        // Faces right for the next move whatever the players' positions.
                        subItemModel.IsFacingRight = true;
                        enemy.mode = 0;
                    }
                }
            }
        }
    }
}
