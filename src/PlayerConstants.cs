/// <summary>
/// Holds animation parameter name strings, plus small enums for a player state and a touch phase.
/// </summary>
public static class MyAnimationParam {
    public const string Damage = "damage";
    public const string Press = "press";
    public const string Item = "item";
    public const string IsDash = "isDash";
    public const string Empty = "empty";
    public const string Energy01 = "energy01";
    public const string Idle = "idle";
}

public enum PlayerStatus {
    og = 0,
    ig = 1,
}

/// <summary>
/// Began to Canceled use Unity's TouchPhase numbering 0 to 4, so a cast keeps the phase; None sits
/// outside that range at 99.
/// </summary>
public enum TouchInfo {
    None = 99,
    Began = 0,
    Moved = 1,
    Stationary = 2,
    Ended = 3,
    Canceled = 4,
}
