/*
 * Declares the named value sets shared by tile, wall, pickup, spike, tutorial and other game code.
 * The types carry no behavior, so each name's meaning comes from the code that switches on it.
 * Most sets end with a None member, but FloorType and Layermasks do not.
 */
namespace General.Extensions
{
    #region TILEENUMS

    public enum BoxType
    { Normal, Explosive, None };

    public enum RewardType
    { Coins, Batteries, BonusSkin, LegendarySkin, RareSkin, CommonSkin, None };

    public enum Designer
    { Mathijs, Willem, Bob, Raymond, Other, None };

    public enum FloorElementType
    { Key, Portal, Direction, Number, Rotator, Spike, Enemy, MoveBox, PressurePlateBox, StopTile, PacmanDoor, PacmanKey, Tutorial, End, Spawn, None };

    /// <summary>
    /// Drain comes after None, so the values are Normal 0, Ice 1, Breakable 2, None 3 and Drain 4.
    /// Appending a member at the end keeps the existing values unchanged.
    /// </summary>
    public enum FloorType
    { Normal, Ice, Breakable, None, Drain };

    public enum JointAlignment
    { Horizontal, Vertical, None };

    public enum KeyColor
    { A, B, C, D, None };
    /// <summary>
    /// Members match KeyColor's order, so a cast between the two keeps the letter: B is 1 in both.
    /// </summary>
    public enum DoorColor
    { A, B, C, D, None };

    /// <summary>
    /// This set has no None member, and Default is last at value 7.
    /// </summary>
    public enum Layermasks
    { Blockable, Floor, BlockBox, DrainJoint, Player, MovingMoveBox, UI, Default };

    public enum PickUpType
    { Walkway, Currency, Battery, None };

    /// <summary>
    /// KeyA to KeyD take values 0 to 3, the same as A to D in KeyColor.
    /// </summary>
    public enum PickUpTweenType
    { KeyA, KeyB, KeyC, KeyD, Walkway, None };

    public enum PickUpAmount
    { Low, Mid, High, None };

    public enum SpikeController
    { Time, Interactable, None };

    public enum SpikeState
    { In, Out, None };

    public enum Tags
    { NormalWall, Player, Enemy, Door, WallSwitch, TurretWall, ButtonWall, SpikeFloor, Key, RotatorFloor, PortalFloor, NormalFloor, IceFloor, NumberFloor, DirectionFloor, Finish, TurretProjectile, Mine, Joint, RotatorWall, PickUp, MoveBox, PressurePlateBox, BreakableFloor, BreakableJoint, StopTile, DrainFloor, DrainJoint, Battery, PacmanDoor, PacmanKey, Deadly, Tutorial, TriggerColliderDoor, WalkOver, None };

    public enum JointType
    { Bridge, River, Ice, Break, Drain, None };

    /// <summary>
    /// Members run clockwise from Up at 0 to Left at 3.
    /// </summary>
    public enum DirectionOrientation
    { Up, Right, Down, Left, None };

    public enum WallElementSide
    { Right, Left, None };

    public enum WallElementType
    { Switch, Button, Turret, None };

    public enum WallType
    { Door, RotatorWall, None };

    #endregion

    public enum TutorialType
    { Move, DoorKey, UseKey, Door, Goal, TurretCombo, AllObstacles, DoorKeyPickedUp, DoorSwitch, DoorButton, Enemy, DoorEnemy, HighLight, Turret, TurretEnemy, MoveBox, MoveBoxUndo, ExplosionBox, RotationFloor, DirectionFloor, IceFloor, MovingPlatform, BridgePickUp, SprintBooster, BatteryBooster, ShieldBooster, DrainEnergy, Battery, BatteryTalk, Zoom, UnlockBonus, Input, Choice, MoveTill, Switch, UseSwitch, Button, UseButton, Placement, Energy, Stars, Portal, Stuck, None };
}
