using UnityEngine;

/// <summary>
/// A computer racer, driven by the host (or offline). NPCRegulator gives it a random temper
/// (SetParameter) and, every survey, what lies around it (SetSurvey), where the host's camera is
/// (SetHostCamera) and its rank (SetRanking). Each update it steers up, down or straight: it holds
/// its cruising depth, and passes above or below the hazards and rivals reported ahead.
/// </summary>
public class NPCharacter : EntityCharacter
{
    // Survey bits (0x01 << (sector - 1)): sector 3 is straight ahead, 2 ahead above, 4 ahead below.
    const int AheadBit = 0x0004;
    const int AheadAboveBit = 0x0002;
    const int AheadBelowBit = 0x0008;
    const float DepthBand = 0.5f;
    const float CatchUpDistance = 30f;
    const float CatchUpMultiplier = 1.2f;
    const float EaseOffMultiplier = 0.9f;

    float cruiseDepth = 4f;
    float reactionDistance = 15f;
    float passingDistance = 5f;

    int surveyHazards;
    bool hasObstacleAhead;
    Vector2 obstacleAhead;
    int rank;

    /// <summary>
    /// depth0to255 sets how deep it cruises (2 to 12 below the ground line), caution0to1 how early
    /// it reacts to what is ahead (5 to 25 before it), passing3to7 how far above or below it passes.
    /// </summary>
    public void SetParameter(int depth0to255, float caution0to1, float passing3to7)
    {
        cruiseDepth = 2f + depth0to255 / 255f * 10f;
        reactionDistance = 5f + caution0to1 * 20f;
        passingDistance = passing3to7;
    }

    /// <summary>
    /// The coordinates count only with their sector-3 bit; a hazard ahead goes before a racer,
    /// a racer before a player.
    /// </summary>
    public void SetSurvey(int memPly, float plyX, float plyY, int memNpc, float npcX, float npcY, int memObj, float objX, float objY)
    {
        surveyHazards = memObj;
        hasObstacleAhead = true;
        if ((memObj & AheadBit) != 0) { obstacleAhead = new Vector2(objX, objY); }
        else if ((memNpc & AheadBit) != 0) { obstacleAhead = new Vector2(npcX, npcY); }
        else if ((memPly & AheadBit) != 0) { obstacleAhead = new Vector2(plyX, plyY); }
        else { hasObstacleAhead = false; }
    }

    /// <summary>
    /// Far behind the host's camera (it lies ahead, sectors 2 to 4) the racer speeds up to stay in
    /// the race, unless it leads; far ahead of it (sectors 6 to 8) it eases off.
    /// </summary>
    public void SetHostCamera(int sector, float bearing, float distance)
    {
        var multiplier = 1f;
        if (distance > CatchUpDistance && sector >= 2 && sector <= 4 && rank != 1) { multiplier = CatchUpMultiplier; }
        else if (distance > CatchUpDistance && sector >= 6 && sector <= 8) { multiplier = EaseOffMultiplier; }
        SetMaxSpeedMultiplier(multiplier);
    }

    public void SetRanking(int playerCount, int totalCount, int rank)
    {
        this.rank = rank;
    }

    Actor.MovingMotion Steer()
    {
        var position = transform.position;
        var targetY = MySetting.TerrainTopBorder - cruiseDepth;
        var ahead = obstacleAhead.x - position.x;
        if (hasObstacleAhead && ahead > 0f && ahead < reactionDistance)
        {
            // Over it when it is below and there is room under the ground line, otherwise under it.
            var over = obstacleAhead.y + passingDistance;
            targetY = (position.y >= obstacleAhead.y && over < MySetting.TerrainTopBorder - 1f) ? over : obstacleAhead.y - passingDistance;
        }
        else if ((surveyHazards & AheadAboveBit) != 0 && (surveyHazards & AheadBelowBit) == 0)
        {
            return Actor.MovingMotion.Downward;
        }
        else if ((surveyHazards & AheadBelowBit) != 0 && (surveyHazards & AheadAboveBit) == 0)
        {
            return Actor.MovingMotion.Upward;
        }

        if (position.y < targetY - DepthBand) { return Actor.MovingMotion.Upward; }
        if (position.y > targetY + DepthBand) { return Actor.MovingMotion.Downward; }
        return Actor.MovingMotion.Straight;
    }

    /// <summary>
    /// With gears, it shifts up once it has nearly reached the current gear's speed.
    /// </summary>
    void ShiftGear()
    {
        if (gearTypeProperty.Value != eGearType.auto && nowGearProperty.Value < (int)gearTypeProperty.Value
            && actor.currentSpeed >= actor.pureMeterPerSecondXchisouMultiplier * 0.9f)
        {
            nowGearProperty.Value++;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        var npcsRootGobj = GameObject.FindWithTag("NPCharacterRoot");
        if (null != npcsRootGobj) { transform.parent = npcsRootGobj.transform; }
    }

    public override bool ManagedUpdate()
    {
        if (NetworkService.isConnect && !MonobitEngineBase.MonobitNetwork.isHost) { return false; }
        if (!base.ManagedUpdate()) { return false; }
        ShiftGear();
        actor.Move(Steer());
        return true;
    }

    /// <summary>
    /// The drains of the player's machine, without its sounds and effects.
    /// </summary>
    public override void HPDecreaseOnUpdate(eTerrain terrainEnum)
    {
        if (actor.isMoreThanEqualGround && !isStayProperty.Value) { currentHp -= MySetting.GroundDamage; }
        if (terrainEnum == eTerrain.magma) { currentHp -= MySetting.MagmaDamage; }
        if (staminaDistance - prevStaminaDistance > stamina)
        {
            currentHp -= MySetting.StaminaHpDescrease;
            prevStaminaDistance = staminaDistance;
        }
    }

    /// <summary>
    /// The NPCs carry the NPC item list: 80% of the roll is shared by its items, the rest drops
    /// nothing. The list is the NPCs' common stock, so it keeps the item.
    /// </summary>
    public override void DropItem(EntityCharacter srcEntityCharacter)
    {
        var items = gameData.npcItemList;
        if (null == srcEntityCharacter || items.Count == 0) { return; }
        var roll = Random.value / MySetting.ItemDropRatio;
        if (roll >= 1f) { return; }
        var item = items[(int)(roll * items.Count)];
        if (!NetworkService.isConnect) { RPCDropItem(srcEntityCharacter.monobitView.viewID, item); }
        else { monobitView.RPC("RPCDropItem", MonobitEngine.MonobitTargets.All, srcEntityCharacter.monobitView.viewID, item); }
    }
}
