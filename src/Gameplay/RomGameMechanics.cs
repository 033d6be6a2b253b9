/*
 * Declares the enums shared by gameplay code: game modes, eight-way directions, bit flag sets for
 * enemy, object and input state, and kinds of scene, layer update and parallax. The Flags enums
 * are combined and tested bitwise, for example with the FlagUtilities extensions.
 */
using System;

namespace Sor2NewEra.Gameplay
{
    [Serializable]
    public enum GameMode
    {
        Classic = 0,
        Anniversary = 1,
        NinpoKageBunshin = 2,
        Custom = 3
    }

    [Serializable]
    public enum Direction
    {
        /// <summary>
        /// Invalid sits below the eight directions, which run clockwise from Up_0 to UpLeft_7, and
        /// each suffix repeats the member's value.
        /// </summary>
        Invalid = -1,
        Up_0,
        UpRight_1,
        Right_2,
        DownRight_3,
        Down_4,
        DownLeft_5,
        Left_6,
        UpLeft_7
    }


    [Flags]
    public enum EnemyStatus
    {
        /// <summary>
        /// Each name carries its bit number, so b5 is 0x20 and b0 is 0x1.
        /// </summary>
        b5_DeathLockControls = 0x20,
        b4_IgnoreWalls = 0x10,
        b3_ActivateInvincibilityTimer = 0x8,
        b2_IsBossMode = 0x4,
        b1_IgnoreDeaths = 0x2,
        b0_IsExecutingAnEnemyMove = 0x1
    }

    [Flags]
    public enum InputButtons
    {
        /// <summary>
        /// The low byte holds the eight buttons and the high byte their Hold forms, each Hold bit
        /// being its button shifted left by eight, so Up 0x1 pairs with HoldUp 0x100.
        /// </summary>
        None = 0x0,
        Up = 0x1,
        Down = 0x2,
        Left = 0x4,
        Right = 0x8,
        B = 0x10,
        C = 0x20,
        A = 0x40,
        Start = 0x80,
        HoldUp = 0x100,
        HoldDown = 0x200,
        HoldLeft = 0x400,
        HoldRight = 0x800,
        HoldB = 0x1000,
        HoldC = 0x2000,
        HoldA = 0x4000,
        HoldStart = 0x8000,
    }

    [Flags]
    public enum HoldInputButtons
    {
        /// <summary>
        /// Keeps InputButtons' Hold bits in the same order but in the low byte, so shifting
        /// InputButtons.HoldUp 0x100 right by eight gives HoldUp 0x1 here.
        /// </summary>
        None = 0x0,
        HoldUp = 0x1,
        HoldDown = 0x2,
        HoldLeft = 0x4,
        HoldRight = 0x8,
        HoldB = 0x10,
        HoldC = 0x20,
        HoldA = 0x40,
        HoldStart = 0x80,
    }

    [Flags]
    public enum ObjectStatus1
    {
        b7_Vulnerable = 0x80,
        b6_IsKnockedDown = 0x40,
        b5_IsGrabbing = 0x20,
        b4_IsBeingGrabbed = 0x10,
        b3_IsAttacking = 0x8,
        b2_IsBeingHit = 0x4,
        b1_IsHittingSomeone = 0x2,
        b0_WasHitFromRight = 0x1,
        /// <summary>
        /// None has no bits set, so FlagUtilities.HasFlag with None is true for any status.
        /// </summary>
        None = 0x0
    }

    [Flags]
    public enum ObjectStatus4
    {
        b7_IsActive = 0x80,
        b6_IsObstacle = 0x40,
        b1_EffectPlayersOnly = 0x4,
        b0_HasWeapon = 0x1
    }

    [Flags]
    public enum ObjectStatus5
    {
        b7_InitiateThrow = 0x80,
        b6_CanLandSafely = 0x40,
        b5_IsJumpDownAttack = 0x20,
        b4_DoubleForwardTap = 0x10,
        b3_IsLyingOnTheFloor = 0x8,
        b2_MoveEnded = 0x4,
        b1_IsJumpAttacking = 0x2,
        b0_IsBlocking = 0x1
    }

    [Serializable]
    [Flags]
    public enum InputEventState
    {
        /// <summary>
        /// Pressed and Released are separate bits, so a value can hold both as 0x3.
        /// </summary>
        Unchanged = 0x0,
        Pressed = 0x1,
        Released = 0x2
    }

    public enum PriorityFlagType
    {
        Ignore = 0,
        OnlyNonPrioritary = 1,
        OnlyPrioritary = 2,
        IgnoreDefaultPalette = 3
    }

    public enum StaticParallaxType
    {
        Normal,
        Skyline,
        Stage7Elevator
    }

    public enum LayerUpdateType
    {
        Normal,
        BackyardRain,
        TruckBrokenDoor,
        Stage4Elevator,
        ArenaSpectators,
        Stage7Elevator,
        Stage7ElevatorExtra,
        Stage8Elevator,
        AntiCameraY,
        WaveEffect,
        SmallWaveEffect,
        SwingingBoat
    }

    [Serializable]
    public enum SceneState
    {
        Uninitialized,
        EnterSceneTransition,
        ExitSceneTransition,
        InGame
    }
}
