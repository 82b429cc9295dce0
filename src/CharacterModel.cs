using System;

/// <summary>
/// A machine's parameters, read from Json/CharacterData{id:0000}.json (or a debug JSON string).
/// </summary>
[Serializable]
public class CharacterModel
{
    /// <summary>
    /// How the machine drives: speed, acceleration, turning and grip.
    /// </summary>
    [Serializable]
    public class ActorModel
    {
        public float pureMeterPerSecond;
        public float acceleration;
        public float turningDegreePerSecond;
        public float gripMinDegree;
        public float gripMaxDegree;
        public float driveYMax;
    }

    /// <summary>
    /// Speed multiplier on one terrain; terrainSpeedModels is indexed by eTerrain.
    /// </summary>
    [Serializable]
    public class TerrainSpeedModel
    {
        public float speedMultiplier;
    }

    public string description;
    public eGearType gearTypeEnum;
    public eEngineType engineTypeEnum;
    public float defence;
    public float stamina;
    public float attack;
    public float maxHP;
    public string fbxPrefabName;
    public ActorModel actorModel;
    public TerrainSpeedModel[] terrainSpeedModels;

    public void adjustStamina(float scale)
    {
        stamina *= scale;
    }
}
