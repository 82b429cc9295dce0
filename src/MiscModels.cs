using System;

/// <summary>
/// The root of Json/Misc: settings that fit no other table.
/// </summary>
[Serializable]
public struct MiscModels
{
    public PitBoundModel pitBoundModel;
}

/// <summary>
/// The emergency pit: the force it bounces a machine out with, the seconds it stays, and the x
/// distances where it appears.
/// </summary>
[Serializable]
public struct PitBoundModel
{
    public float force;
    public float timeOut;
    public float[] appearingDistances;
}
