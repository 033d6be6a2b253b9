namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Values go up in steps of 2. The prefix in each name repeats its hex value, for example
    /// i1A_Electrocuted is 0x1A. Entries 0x5E and 0x60 are not defined.
    /// </summary>
    public enum AnimationId
    {
        i0_Standing = 0x0,
        i2_Walk = 0x2,
        i4_Jump = 0x4,
        i6_GrabJump = 0x6,
        i8_GrabFront = 0x8,
        iA_GrabBack = 0xA,
        iC_BeingFrontGrabbed = 0xC,
        iE_BeingBackGrabbed = 0xE,
        i10_BeingGrabHit = 0x10,
        i12_BeingHit = 0x12,
        i14_KnockedDown = 0x14,
        i16_LyingDown = 0x16,
        i18_StandUp = 0x18,
        i1A_Electrocuted = 0x1A,
        i1C_Pick = 0x1C,
        i1E_LandFromJump = 0x1E,
        i20_LandFromJumpKick = 0x20,
        i22_Fall = 0x22,
        i24_FrontSlammedByMax = 0x24,
        i26_BackSlammedByAxel = 0x26,
        i28_BackSlammedByMax = 0x28,
        i2A_FrontSlammedByBlaze = 0x2A,
        i2C_ThrownByMax = 0x2C,
        i2E_BeingAtomicDropped = 0x2E,
        i30_FrontGrabThrow = 0x30,
        i32_BackGrabThrow = 0x32,
        i34_StaticJumpAttack = 0x34,
        i36_JumpForwardAttack = 0x36,
        i38_JumpDownAttack = 0x38,
        i3A_NormalPunch = 0x3A,
        i3C_ThirdPunch = 0x3C,
        i3E_ComboEndA = 0x3E,
        i40_ComboEndB = 0x40,
        i42_GrabAttack = 0x42,
        i44_GrabComboEnd = 0x44,
        i46_DefSpecial = 0x46,
        i48_Blitz = 0x48,
        i4A_OffSpecial = 0x4A,
        i4C_BackAttack = 0x4C,
        i4E_StaticGrabAttack = 0x4E,
        i50_Throw = 0x50,
        i52_AtomicDrop = 0x52,
        i54_UseKnife = 0x54,
        i56_UsePipe = 0x56,
        i58_WeaponThrow = 0x58,
        i5A_UseSword = 0x5A,
        i5C_UseKunai = 0x5C,
        i62_HoldBAttack = 0x62
    }
}
