namespace SolneZa
{
    /// <summary>
    /// Where a stick's centre is: fixed in its screen region, or where the touch starts; None is no
    /// stick.
    /// </summary>
    public enum EAxisPositionType
    {
        None = -1,
        FixedRegion,
        Float,
    }

    /// <summary>
    /// How the aiming stick follows a touch that leaves its region: it does not move, it is held at
    /// the region's edge, or it follows the touch.
    /// </summary>
    public enum EAxisMoveType
    {
        NoMove,
        InverseRestricted,
        InverseFollow,
    }

    /// <summary>
    /// The input axes a stick reports on.
    /// </summary>
    public enum Axis
    {
        Axis_X_Left,
        Axis_Y_Left,
        Axis_X_Right,
        Axis_Y_Right,
        Axis_X_Center,
        Axis_Y_Center,
    }

    /// <summary>
    /// Index of the moving stick among a UserControlHandler's sticks.
    /// </summary>
    public enum ControlAxis
    {
        Axis_Move = 0,
    }

    /// <summary>
    /// Index of the right (aiming) stick among a UserControlHandler's sticks.
    /// </summary>
    public enum ECustomAxisType
    {
        BtnRight = 1,
    }

    /// <summary>
    /// Shape of an on-screen button's touch area.
    /// </summary>
    public enum EInputButtonType
    {
        Box,
        Radius,
    }
}
