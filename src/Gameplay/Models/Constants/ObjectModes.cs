namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Values for SubItemModel.objectMode. A move table runs the entry at objectMode / 2, and 0
    /// means the object is not active. A prefix repeats the hex value (i0C_GrabbedForward is 0x0C),
    /// except the Jet names, whose prefix is the decimal mode of the Jet table entry they lead to
    /// (i44_DropRocketSlam is 44, the drop slam landing).
    /// </summary>
    public static class ObjectMode
    {
        public const int Unused = 0x00;
        public const int i00_Standby = 0x00;
        public const int NotStarted2 = 0x00;
        // Not the grab jump mode, so the grabbed character is always dragged along.
        public const int DUCK = 0x00;
        public const int STAND = 0x02;
        // SceneEnterController sets mode 2 with the comment "Falling".
        public const int Falling = 0x02;
        public const int i02_Walking = 0x02;
        public const int i02_AttackAndMovementEnabled = 0x02;
        public const int i2_GoingTowardsTarget = 2;
        public const int i6_Dying = 6;
        public const int Death1 = 0x06;
        public const int EnemyThrown = 0x0A;
        public const int Death2 = 0x08;
        public const int Blinking = 0x08;
        public const int i10_BeingThrown = 10;
        public const int i0C_GrabbedForward = 0x0C;
        public const int i12_BeingFrontGrabbed = 12;
        public const int x0E_BeingGrabbed = 0x0E;
        public const int i18_WaitingForThrowing = 18;
        public const int i24_KnockedOut = 24;
        public const int i28_BackGrabbing = 28;
        public const int i1E_AttackingJumping = 0x1E;
        public const int i20_Throwing = 0x20;
        public const int i26_KnockedDown = 0x26;
        public const int i38_DropRocketPunch = 38;
        public const int i42_RocketSlam = 42;
        public const int i44_DropRocketSlam = 44;
        public const int i46_OnDropRocketSlam = 46;
        public const int i48_DazedInTheAir = 48;
        public const int Spawning = 0x32;
        public const int ShowingIntroduction = 0x32;
        public const int i52_InitializationMode0 = 52;
        public const int SELECTCHARACTERTOCONTINUE = 0x34;
        public const int i54_InitializationMode1 = 54;
        public const int EMPTY = 0x36;
        public const int Finish = 0x36;
        public const int SELECTCONTINUEOROVER = 0x38;
    }

    /// <summary>
    /// Player modes, the row order of PlayersMoves.movesControllers times two.
    /// </summary>
    public static class ObjectModes
    {
        public const int Standing = 0x02;
        public const int BeingGrabbed = 0x0C;
        public const int BeingGrabbedB = 0x0E;
        public const int Attack = 0x14;
        public const int Jump = 0x18;
        public const int Grabbing = 0x1A;
        public const int Special1 = 0x26;
        public const int AtomicDrop = 0x2A;
        public const int Pick = 0x2C;
        public const int ObjectThrow = 0x2E;
        public const int WeaponAttack = 0x30;
    }

    /// <summary>
    /// Fighter modes set from CharacterController; the prefix repeats the hex value.
    /// </summary>
    public static class SuleObjectMode
    {
        public const int b02_Standing = 0x02;
        public const int b04_BeingHitDown = 0x04;
        public const int b06_BeingDeadMode = 0x06;
        public const int b0A_Flying = 0x0A;
        public const int b0C_IsBeingFrontGrabbed = 0x0C;
        public const int b0E_IsBeingBackGrabbed = 0x0E;
        public const int b1A_StaticGrabPerformFront = 0x1A;
        public const int b1C_StaticGrabPerformBack = 0x1C;
    }

    /// <summary>
    /// Item modes; ItemsMoves runs the entry at objectMode / 2 - 1.
    /// </summary>
    public static class ItemMode
    {
        public const int Collected = 0x00;
        public const int HeldByPlayer = 0x02;
        public const int PeakVelocity0 = 0x08;
        public const int PeakVelocityY = 0x0A;
    }

    public static class OBJECT_MODE
    {
        public const int MODE_CONTROL = 0x02;
        public const int MODE_BULIDING_SLIDE = 0x06;
    }

    public static class ObjectUpdatingMode
    {
        public const int FreeMovement = 0x02;
    }
}
