/*
 * Drives a networked racing character. Start loads its stat model (from a debug JSON string or a
 * numbered JSON file) and its visual prefab, then enables the Actor and sets isStartDone.
 * ManagedUpdate stays idle until isStartDone is set. After that, each update turns actor speed, HP
 * and net-capture time into animator values and a status broadcast. Shooting, net use, map
 * changes, item drops and reaching the goal go through MunRPC methods: these are called directly
 * when NetworkService.isConnect is false and sent to all clients otherwise.
 * CalculateMeterPerSecondOnUpdate combines the gear and terrain tables chosen by SetGear and
 * SetModel into a max-speed ratio and an acceleration multiplier for the Actor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;

[RequireComponent(typeof(Actor))]
public abstract class EntityCharacter : ManagedUpdateMonobitBehaviour
{
    /// <summary>
    /// Static events shared by every character: onAdded is raised at the end of Start, onRemoved in
    /// OnDestroy, and onAppear/onDisappear by AppearOrDisapper.
    /// </summary>
    public static Action<EntityCharacter> onAdded;
    public static Action<EntityCharacter> onRemoved;
    public static Action<EntityCharacter> onAppear;
    public static Action<EntityCharacter> onDisappear;

    /// <summary>
    /// Per-instance events. The ones for shooting, net use and item drops are raised from RPC
    /// handlers, so each client raises them when the RPC arrives.
    /// </summary>
    public Action<EntityCharacter> onShoot;
    public Action<Vector3> onUseNet;
    public Action onUnCapturedByNet;
    public Action<Collider2D> onCollided;
    public Action<EntityMissile> onShootForWipeWindow;
    public Action<Net> onUseNetForWipeWindow;
    public Action<EntityCharacter, int> onDropItem;

    /// <summary>
    /// Read from instantiationData[0] in Start; it selects the character JSON file and is copied
    /// into ranking entries.
    /// </summary>
    public int machineId;

    /// <summary>
    /// Set by RPCMapChanged; RPCUpdateStatus keeps the received mgm only while this is 0.
    /// </summary>
    public int mapId = 0;

    /// <summary>
    /// While true, writes through currentHp are ignored and ManagedUpdate holds the actor in Stay.
    /// </summary>
    public bool isLock = false;
    public readonly ReactiveProperty<float> currentDashDurrationProperty = new ReactiveProperty<float>();
    public readonly ReactiveProperty<float> currentSpeedProperty = new ReactiveProperty<float>();

    /// <summary>
    /// Starts as the integer x position at the end of Start; afterwards RPCUpdateStatus stores the
    /// sender's integer x, or -1 when mapId is not 0.
    /// </summary>
    public readonly ReactiveProperty<int> mgmProperty = new ReactiveProperty<int>();

    /// <summary>
    /// Set by a subscription made in Start: true once HP is 0 or below, which makes ManagedUpdate
    /// stop movement.
    /// </summary>
    public readonly ReactiveProperty<bool> isStayProperty = new ReactiveProperty<bool>();

    public readonly ReactiveProperty<float> maxSpeedProperty = new ReactiveProperty<float>();

    public readonly ReactiveProperty<float> maxHPProperty = new ReactiveProperty<float>();

    public readonly CompositeDisposable commonDisposables = new CompositeDisposable();

    /// <summary>
    /// Chosen by SetGear from GameSceneData; the max-speed rows are indexed by gearModelNo, the
    /// penalty rows by nowGearProperty itself.
    /// </summary>
    protected GearMaxSpeedRatioModel[] gearMaxSpeedModels;
    protected GearSpeedPenaltyModel[] gearSpeedPenaltyModels;
    protected GearChisouPenltyModel[] gearChisouPenaltyModels;

    protected Actor actor;
    public Transform modelCenterTransform { get { return actor.collidersTransform; } }

    public Transform holeHitPointTransform { get; private set; }
    public Transform holeDrawPointTransform { get; private set; }
    public Transform missilePointTransform { get { return holeDrawPointTransform; } }
    public Rigidbody2D rigidbody2d { get { return actor.rigidbody2d; } }
    public int stamina { get; private set; }
    public float attack { get; private set; }
    public float defence { get; private set; }
    public float radius { get; private set; }
    public bool isBig { get; private set; }
    /// <summary>
    /// True while the actor's remaining dash duration is positive; ManagedUpdate uses it to clear
    /// the animator's isDash flag.
    /// </summary>
    public bool isDash { get { return actor.dashDuration > 0.0f; } }
    public bool isStartDone { get; private set; }
    /// <summary>
    /// Returns kirakiraFxSpeed, which is computed at the end of Start.
    /// </summary>
    public float sunaMaxSpeed { get { return kirakiraFxSpeed; } }
    public bool isBack { get { return actor.isBack; } }
    public bool isGoal { get; private set; }

    /// <summary>
    /// When false, CalculateMeterPerSecondOnUpdate skips the per-character terrain multiplier.
    /// </summary>
    protected bool bUseTerrainSpeedModel = true;
    
    /// <summary>
    /// Indexed by the integer value of the terrain enum.
    /// </summary>
    protected CharacterModel.TerrainSpeedModel[] terrainSpeedModels;

    /// <summary>
    /// When true, CalculateMeterPerSecondOnUpdate ignores the gear and terrain results and passes
    /// ratio 0 with multiplier 3.0 to the actor.
    /// </summary>
    protected ReactiveProperty<bool> isBrakeProperty = new ReactiveProperty<bool>(false);

    public Actor actorComponent { get { return actor; } }

    public bool bUsePositionSpeedAdjust = false;
    protected SoundManager soundManager;
    /// <summary>
    /// SetGear sets this to 0 for auto and 1 for any other gear type; it is also used directly as
    /// the row index of both penalty tables.
    /// </summary>
    public readonly ReactiveProperty<int> nowGearProperty = new ReactiveProperty<int>(0);
    public readonly ReactiveProperty<eTerrain> nowTerrainProperty = new ReactiveProperty<eTerrain>( eTerrain.none );

    protected eEngineType engineType;
    public readonly ReactiveProperty<eGearType> gearTypeProperty = new ReactiveProperty<eGearType>(eGearType.auto);


    protected int layerno;

    /// <summary>
    /// ManagedUpdate adds currentSpeed times deltaTime each frame; Reset zeroes both distances.
    /// </summary>
    protected float staminaDistance = 0;
    protected float prevStaminaDistance = 0;
    protected float kirakiraFxSpeed;

    /// <summary>
    /// Reads and writes go through currentHPProperty, but writes are dropped while isLock is true,
    /// so Damaged, Pressed, HPRecover and RPCUpdateStatus have no effect on a locked character.
    /// </summary>
    protected float currentHp
    {
        get
        {
            return currentHPProperty.Value;
        }
        set
        {
            if (!isLock)
            {
                currentHPProperty.Value = value;
            }
        }
    }
    public readonly ReactiveProperty<float> currentHPProperty = new ReactiveProperty<float>();

    public abstract void HPDecreaseOnUpdate(eTerrain terrainEnum);
    public abstract void DropItem(EntityCharacter srcEntityCharacter);

    protected GameSceneData gameData;
    protected float capturedDuration;
    float lastClashTime;
    Animator animator;

    /// <summary>
    /// Filled by SetModel so damage becomes a multiply: with defence 50 the cache is 2, so an
    /// attack of 10 removes 20 HP.
    /// </summary>
    protected float cacheHundredDivDefence;
    /// <summary>
    /// 1 / maxHP, used to normalise HP for the animator's energy01 value.
    /// </summary>
    protected float cahceOneDivMaxHP;
    /// <summary>
    /// These three are rewritten by each CalculateMeterPerSecondOnUpdate call and shown by
    /// ToString.
    /// </summary>
    protected float cacheMaxSpeedRatio;
    protected float cacheSpeed2AccelerationMultiplier;
    protected float cacheTerrain2AccelerationMultiplier;
    
    /// <summary>
    /// Set from RPCUpdateStatus; a subscription in Start places the net effect when it turns true
    /// and removes it when it turns false.
    /// </summary>
    private ReactiveProperty<bool> isCapturedByNet = new ReactiveProperty<bool>();
    
    /// <summary>
    /// Stays 0 unless the prefab name matches a prefix in SetModel; ManagedUpdate multiplies
    /// normalised speed by it to place the hole draw point.
    /// </summary>
    private float holeDrawPointSpeedScale = 0;
    protected const string HoleDrawPointPath = "HoleDrawPoint";

    /// <summary>
    /// Resets the actor, stamina distance and position first, then sends the map index so each
    /// client updates mapId for this view id.
    /// </summary>
    public virtual void MapChanged(Vector3 newposition, int mapIndex)
    {
        Reset(newposition);
        if (!NetworkService.isConnect)
        {
            RPCMapChanged(this.monobitView.viewID, mapIndex);
        }
        else
        {
            monobitView.RPC("RPCMapChanged", MonobitEngine.MonobitTargets.All, this.monobitView.viewID, mapIndex);
        }
    }

    /// <summary>
    /// Refused while the actor is in the sky or on ground, or when no nearest target is found.
    /// Otherwise the sound and animation play locally, and RPCFire carries the target's view id so
    /// onShoot receives the target on each client.
    /// </summary>
    public virtual bool Shoot()
    {
        if (this.actor.isSky || this.actor.isOnGorund)
        {
            return false;
        }
        var target = gameData.allCharacters.FindNearestTarget(this, true);
        if (target == null)
        {
            Debug.LogWarning("nowhere to shoot");
            return false;
        }
        soundManager.PlaySE(eSoundEffect.ID012_MissileLaunch, false);
        animator.SetTrigger("item");
        if (!NetworkService.isConnect)
        {
            RPCFire(target.monobitView.viewID);
        }
        else
        {
            monobitView.RPC("RPCFire", MonobitEngine.MonobitTargets.All, target.monobitView.viewID);
        }
        return true;
    }

    /// <summary>
    /// Grows to 3x over 1 s, holds for MySetting.BigTime, then shrinks back over 1 s. isBig is
    /// cleared on completion or kill, so the DOKill in OnDestroy also clears it. A call while
    /// already big returns false.
    /// </summary>
    public virtual bool Giant()
    {
        if (isBig)
        {
            Debug.Log("Giant sequence is alredy playing");
            return false;
        }
        soundManager.PlaySE(eSoundEffect.ID017_Big, false);
        isBig = true;
        DOTween
            .Sequence()
            .Append(transform.DOScale(3f, 1f))
            .AppendInterval(MySetting.BigTime)
            .Append(transform.DOScale(1f, 1f))
            .OnKill(() => { isBig = false; })
            .OnComplete(() => { isBig = false; })
            .SetTarget(transform)
            .Play();
        return true;
    }

    /// <summary>
    /// HP loss is attack * 100 / defence; for example, defence 200 and attack 30 remove 15 HP. The
    /// damage trigger fires even when isLock drops the HP write.
    /// </summary>
    public virtual void Damaged(float attack)
    {
        animator.SetTrigger("damage");
        this.currentHp -= cacheHundredDivDefence * attack;
        debugLastDamage = cacheHundredDivDefence * attack;
    }

    /// <summary>
    /// Runs at most once every 6 seconds of Time.time and halves the actor's current speed; calls
    /// inside that window do nothing.
    /// </summary>
    public virtual void Clash()
    {
        if (Time.time > lastClashTime + 6f)
        {
            actor.ChangeSpeedSuddenly(actor.currentSpeed * 0.5f);
            lastClashTime = Time.time;
            FxHandler.CreateIfNotCreated(eFx.fx_hit_2, modelCenterTransform, 1f);
        }
    }

    /// <summary>
    /// Setting HP to 0 makes the Start subscription set isStayProperty, which stops movement in
    /// ManagedUpdate.
    /// </summary>
    public virtual void Pressed()
    {
        this.currentHp = 0;
        animator.SetTrigger("press");
        FxHandler.Create(eFx.fx_hit_2, modelCenterTransform, 1f);
    }

    /// <summary>
    /// The animator's isDash bool is cleared by ManagedUpdate once the actor's dash duration runs
    /// out.
    /// </summary>
    public virtual bool Dash(float duration)
    {
        animator.SetBool("isDash", true);
        this.actor.Dash(duration);
        FxHandler.Create(eFx.fx_smoke_1, modelCenterTransform, 1f);
        return true;
    }

    /// <summary>
    /// Sets HP to a fraction of max rather than adding to it: ratio 0.5 with max 80 gives 40, even
    /// if current HP was higher.
    /// </summary>
    public virtual void HPRecover(float ratio2max)
    {
        this.currentHp = this.maxHPProperty.Value * ratio2max;
    }

    public virtual void SetMaxSpeedMultiplier(float multiplier)
    {
        this.actor.SetMaxSpeedMultiplier(multiplier);
    }

    /// <summary>
    /// Uses the same sky/ground guard as Shoot and sends the launch position to all clients through
    /// RPCUseNet.
    /// </summary>
    public virtual bool UseNet()
    {
        if (this.actor.isSky || this.actor.isOnGorund)
        {
            return false;
        }
        soundManager.PlaySE(eSoundEffect.ID014_NetLaunch, false);
        if (!NetworkService.isConnect)
        {
            RPCUseNet(this.transform.position);
        }
        else
        {
            monobitView.RPC("RPCUseNet", MonobitEngine.MonobitTargets.All, this.transform.position);
        }
        return true;
    }

    /// <summary>
    /// ManagedUpdate counts the duration down, then restores multiplier 1 and raises
    /// onUnCapturedByNet; while the duration is positive, the status RPC reports the character as
    /// captured.
    /// </summary>
    public virtual void CapturedByNet(float multiplier, float capturedDuration)
    {
        this.capturedDuration = capturedDuration;
        this.actor.SetCurrentSpeedMultiplier(multiplier);
    }

    /// <summary>
    /// Sends the current game time; RPCUpdateRanking records it once per instance.
    /// </summary>
    public virtual void DoGoal()
    {
        if (!NetworkService.isConnect)
        {
            RPCUpdateRanking(this.monobitView.viewID, gameData.gameTimeProperty.Value);
        }
        else
        {
            monobitView.RPC("RPCUpdateRanking", MonobitEngine.MonobitTargets.All, this.monobitView.viewID, gameData.gameTimeProperty.Value);
        }
    }

    /// <summary>
    /// Called from Start before the actor is enabled. It copies stats, refills HP to max and
    /// precomputes the reciprocal caches that Damaged and ManagedUpdate use.
    /// </summary>
    protected void SetModel(CharacterModel model)
    {
        this.maxHPProperty.Value = model.maxHP;
        this.defence = model.defence;
        this.stamina = (int)model.stamina;
        this.attack = model.attack;
        this.currentHPProperty.Value = model.maxHP;
        this.maxSpeedProperty.Value = model.actorModel.pureMeterPerSecond;
        this.cacheHundredDivDefence = 100f / defence;
        this.cahceOneDivMaxHP = 1f / this.maxHPProperty.Value;
        this.radius = this.actor.radius;

        this.debugLastDamage = 0f;
        this.debugDefence = model.defence;
        this.debugStamina = model.stamina;
        this.debugAttack = model.attack;

        // Only prefab names with these two prefixes get a non-zero scale; for all others the hole
        // draw point z stays 0.
        if (model.fbxPrefabName.StartsWith("MOG")) { holeDrawPointSpeedScale = 1.75f; }
        else if (model.fbxPrefabName.StartsWith("TDS")) { holeDrawPointSpeedScale = 2.5f; }
        Debug.Log("[" + model.fbxPrefabName + "] holeDrawPointSpeedScale: " + holeDrawPointSpeedScale);
        this.terrainSpeedModels = model.terrainSpeedModels;
        this.engineType = model.engineTypeEnum;
    }


    /// <summary>
    /// gear_3 and gear_5 select their own max-speed tables; auto and any other type use automodels.
    /// The penalty tables are the same for every gear type.
    /// </summary>
    protected void SetGear(eGearType gearType)
    {
        // ギアのモデルを設定
        nowGearProperty.Value = (gearType == eGearType.auto) ? 0 : 1;
        gearTypeProperty.Value = gearType;
        if(gearType == eGearType.gear_3)
        {
            gearMaxSpeedModels = gameData.gear3models;
        }
        else if(gearType == eGearType.gear_5)
        {
            gearMaxSpeedModels = gameData.gear5models;
        }
        else
        {
            gearMaxSpeedModels = gameData.automodels;
        }
        gearSpeedPenaltyModels = gameData.gearSpeedPenaltyModels;
        gearChisouPenaltyModels = gameData.gearChisouPenaltyModels;
    }
    
    /// <summary>
    /// Records the terrain (as none while on ground), then builds a max-speed ratio from gear and
    /// terrain tables, picks a speed penalty by ratio bucket and a terrain penalty, and passes them
    /// to the actor. The ratio lookups use the terrainEnum argument even when the recorded terrain
    /// is none.
    /// </summary>
    public void CalculateMeterPerSecondOnUpdate(eTerrain terrainEnum)
    {
        nowTerrainProperty.Value = terrainEnum;
        if( actor.isOnGorund ) {
            nowTerrainProperty.Value = eTerrain.none;
        }
    
        // Any exception in these table lookups is logged and the ratio falls back to 1.
        try
        {
            // Auto uses row 0; a manual gear uses its number minus 1, so gear 1 also reads row 0.
            int gearModelNo = ( gearTypeProperty.Value == eGearType.auto ) ? 0 : nowGearProperty.Value-1;
            this.cacheMaxSpeedRatio = 1.0f;
        
            if( terrainEnum == eTerrain.nendo ) {
                this.cacheMaxSpeedRatio *= gearMaxSpeedModels[gearModelNo].nendo;
            }
            else if( terrainEnum == eTerrain.tsuchi ) {
                this.cacheMaxSpeedRatio *= gearMaxSpeedModels[gearModelNo].tsuchi;
            }
            else if( terrainEnum == eTerrain.suna ) {
                this.cacheMaxSpeedRatio *= gearMaxSpeedModels[gearModelNo].suna;
            }
            else if( terrainEnum == eTerrain.magma ) {
                this.cacheMaxSpeedRatio *= gearMaxSpeedModels[gearModelNo].magma;
            }
            else {
                this.cacheMaxSpeedRatio *= gearMaxSpeedModels[gearModelNo].none;
            }
            // The per-character multiplier is layered on the gear ratio: gear suna 0.7 times
            // terrain 0.5 gives 0.35.
            if (bUseTerrainSpeedModel) {
                this.cacheMaxSpeedRatio *= this.terrainSpeedModels[(int)terrainEnum].speedMultiplier;
            }
        }
        catch
        {
            Debug.LogError("Invalid TerrainSpeedModel: " + terrainEnum);
            this.cacheMaxSpeedRatio = 1f;
        }

        // ギアに対するペナルティ計算
        if( cacheMaxSpeedRatio <= 0.1f) {
            // Tenth-wide buckets: a ratio of 0.35 fails the 0.1 to 0.3 tests and takes penalty40;
            // anything above 0.9, including ratios above 1, takes penalty100.
            cacheSpeed2AccelerationMultiplier = gearSpeedPenaltyModels[ nowGearProperty.Value ].penalty10;
        }
        else if( cacheMaxSpeedRatio <= 0.2f) {
            cacheSpeed2AccelerationMultiplier = gearSpeedPenaltyModels[ nowGearProperty.Value ].penalty20;
        }
        else if( cacheMaxSpeedRatio <= 0.3f) {
            cacheSpeed2AccelerationMultiplier = gearSpeedPenaltyModels[ nowGearProperty.Value ].penalty30;
        }
        else if( cacheMaxSpeedRatio <= 0.4f) {
            cacheSpeed2AccelerationMultiplier = gearSpeedPenaltyModels[ nowGearProperty.Value ].penalty40;
        }
        else if( cacheMaxSpeedRatio <= 0.5f) {
            cacheSpeed2AccelerationMultiplier = gearSpeedPenaltyModels[ nowGearProperty.Value ].penalty50;
        }
        else if( cacheMaxSpeedRatio <= 0.6f) {
            cacheSpeed2AccelerationMultiplier = gearSpeedPenaltyModels[ nowGearProperty.Value ].penalty60;
        }
        else if( cacheMaxSpeedRatio <= 0.7f) {
            cacheSpeed2AccelerationMultiplier = gearSpeedPenaltyModels[ nowGearProperty.Value ].penalty70;
        }
        else if( cacheMaxSpeedRatio <= 0.8f) {
            cacheSpeed2AccelerationMultiplier = gearSpeedPenaltyModels[ nowGearProperty.Value ].penalty80;
        }
        else if( cacheMaxSpeedRatio <= 0.9f) {
            cacheSpeed2AccelerationMultiplier = gearSpeedPenaltyModels[ nowGearProperty.Value ].penalty90;
        }
        else {
            cacheSpeed2AccelerationMultiplier = gearSpeedPenaltyModels[ nowGearProperty.Value ].penalty100;
        }

        // 地形に対するペナルティ計算
        if( terrainEnum == eTerrain.nendo ) {
            // Magma and the four named terrains have their own columns; every other terrain uses
            // the none column.
            cacheTerrain2AccelerationMultiplier = gearChisouPenaltyModels[ nowGearProperty.Value ].nendo;
        }
        else if( terrainEnum == eTerrain.tsuchi ) {
            cacheTerrain2AccelerationMultiplier = gearChisouPenaltyModels[ nowGearProperty.Value ].tsuchi;
        }
        else if( terrainEnum == eTerrain.suna ) {
            cacheTerrain2AccelerationMultiplier = gearChisouPenaltyModels[ nowGearProperty.Value ].suna;
        }
        else if( terrainEnum == eTerrain.magma) {
            cacheTerrain2AccelerationMultiplier = gearChisouPenaltyModels[ nowGearProperty.Value ].magma;
        }
        else {
            cacheTerrain2AccelerationMultiplier = gearChisouPenaltyModels[ nowGearProperty.Value ].none;
        }

        // Braking overrides both computed values.
        if (isBrakeProperty.Value)
        {
            // ブレーキなら
            actor.UpdateAccerelationAndSpeedOnUpdate(0, 3.0f);
        }
        else {
            // The two penalties multiply: 0.9 and 0.5 give an acceleration multiplier of 0.45.
            actor.UpdateAccerelationAndSpeedOnUpdate(
                cacheMaxSpeedRatio, // 地形の割合での最高速度
                cacheSpeed2AccelerationMultiplier * cacheTerrain2AccelerationMultiplier // 最高速度のペナルティと地形の加速ペナルティ
                );
        }
    }

    /// <summary>
    /// Toggles each direct child GameObject, not this object, so this component and its updates
    /// keep running while hidden.
    /// </summary>
    public void AppearOrDisapper(bool isAppear)
    {
        foreach (Transform t in transform)
        {
            t.gameObject.SetActive(isAppear);
        }
        if (isAppear)
        {
            onAppear.Call(this);
        }
        else
        {
            onDisappear.Call(this);
        }
    }

    /// <summary>
    /// Resets the actor state and stamina distances before moving the transform.
    /// </summary>
    protected void Reset(Vector3 newposition)
    {
        this.actor.Reset();
        this.staminaDistance = this.prevStaminaDistance = 0f;
        this.transform.position = newposition;
    }

    public virtual void GetItem(int itemid)
    {
        gameData.AddItem(itemid);
    }

    /// <summary>
    /// Resolves the character by view id on the receiving client and passes it with the item id to
    /// onDropItem.
    /// </summary>
    [MunRPC]
    protected void RPCDropItem(int monobitviewId, int itemId)
    {
        var character = gameData.allCharacters.FindCharacterById(monobitviewId);
        onDropItem.Call(character, itemId);
    }
    /// <summary>
    /// The isGoal guard makes each instance record at most one entry. After adding the entry, the
    /// list is rebuilt in ascending goal time: entries with times 120 and 95 end up ordered 95,
    /// 120.
    /// </summary>
    [MunRPC]
    protected void RPCUpdateRanking(int monobitViewId, int time)
    {
        // 追い抜いていた時用ケア
        if( isGoal ) { return; }
        isGoal = true;
            
        var character = gameData.allCharacters.FindCharacterById(monobitViewId);
        if (character != null)
        {
            gameData.rankingModels.Add(new RankingModel{
                name = character.name,
                goalTime = time,
                isOwnPlayer = ( character.tag == "Player" ),
                machineId = character.machineId
            });
        }
        var list = gameData.rankingModels.OrderBy(c => c.goalTime).ToList();
        gameData.rankingModels.SafeClear();
        gameData.rankingModels.AddRange(list);
    }

    [MunRPC]
    protected void RPCFire(int monobitViewId)
    {
        var character = gameData.allCharacters.FindCharacterById(monobitViewId);
        onShoot.Call(character);
    }

    [MunRPC]
    protected void RPCUseNet(Vector3 position)
    {
        onUseNet.Call(position);
    }

    /// <summary>
    /// Updates this instance when the ids match, and also whatever character allCharacters returns
    /// for that id.
    /// </summary>
    [MunRPC]
    protected void RPCMapChanged(int monobitViewId, int mapId)
    {
        if (this.monobitView.viewID == monobitViewId)
        {
            this.mapId = mapId;
        }
        var character = gameData.allCharacters.FindCharacterById(monobitViewId);
        character.mapId = mapId;
    }

    /// <summary>
    /// HP goes through the currentHp setter, so isLock blocks it; mgm is kept only on map 0.
    /// </summary>
    [MunRPC]
    protected void RPCUpdateStatus(float hp, int mgm, bool isCapturedByNet)
    {
        currentHp = hp;
        mgmProperty.Value = (mapId == 0) ? mgm : -1;
        this.isCapturedByNet.Value = isCapturedByNet;
    }

    /// <summary>
    /// Debug text with the gear, ratio, both penalties, three speed figures, two accelerations and
    /// the terrain.
    /// </summary>
    public override string ToString()
    {
        return string.Format("g:{0}, r:{1:f2}, sap:{2:f2}, tap:{3:f2}, s:{4:f2}/{5:f2}/{6:f2}, a:{7:f2}/{8:f2}\nt:{9}",
            nowGearProperty.Value, cacheMaxSpeedRatio, cacheSpeed2AccelerationMultiplier, cacheTerrain2AccelerationMultiplier,
            actor.currentSpeed, actor.pureMeterPerSecondXchisouMultiplier, actor.pureMeterPerSecondProperty.Value * actor.maxSpeedMultiplier,
            actor.accelerationAfterPenalty, actor.acceleration,
            nowTerrainProperty.Value.ToString()
        );
    }

    /// <summary>
    /// Given to the actor as funcJump; returns the current gear row's none-terrain ratio.
    /// </summary>
    private float FuncMeterPerSecondRatio()
    {
        int gearModelNo = ( gearTypeProperty.Value == eGearType.auto ) ? 0 : nowGearProperty.Value-1;
        return this.gearMaxSpeedModels[gearModelNo].none;
    }

    private float FuncDashSpeed()
    {
        return this.kirakiraFxSpeed * MySetting.DashSpeedMultiplier;
    }

    /// <summary>
    /// Given to the actor as funcDashEndSpeed. Mud, soil and sand use their gear ratios; every
    /// other terrain uses 1.0. For example, sand 0.6 with pure speed 20 gives 12.
    /// </summary>
    private float FuncDashEndSpeed()
    {
        int gearModelNo = ( gearTypeProperty.Value == eGearType.auto ) ? 0 : nowGearProperty.Value-1;
        float terrainSpeed = 0f;
        if( this.nowTerrainProperty.Value == eTerrain.nendo ) {
            terrainSpeed = this.gearMaxSpeedModels[gearModelNo].nendo;
        }
        else if( this.nowTerrainProperty.Value == eTerrain.tsuchi ) {
            terrainSpeed = this.gearMaxSpeedModels[ gearModelNo ].tsuchi;
        }
        else if( this.nowTerrainProperty.Value == eTerrain.suna ) {
            terrainSpeed = this.gearMaxSpeedModels[ gearModelNo ].suna;
        }
        else {
            terrainSpeed = 1.0f;
        }

        return terrainSpeed * this.actor.pureMeterPerSecondProperty.Value;
    }
    
    /// <summary>
    /// Inspector-visible mirrors of stats, last damage, HP and gear.
    /// </summary>
    public float debugLastDamage;
    public float debugHp;
    public float debugDefence;
    public float debugStamina;
    public float debugAttack;
    public float debugGearNo;

    /// <summary>
    /// Wires the actor's callbacks, then keeps the actor disabled until Start has loaded the model.
    /// Requires a child named HoleDrawPoint that has at least one child of its own.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        this.actor = GetComponent<Actor>();
        this.actor.onCollided = (coll) => onCollided.Call(coll);
        this.actor.funcJump = this.FuncMeterPerSecondRatio;
        this.actor.funcDashSpeed = this.FuncDashSpeed;
        this.actor.funcDashEndSpeed = this.FuncDashEndSpeed;
        this.actor.enabled = false;
        this.animator = transform.GetComponent<Animator>();
        this.holeDrawPointTransform = this.transform.Find(HoleDrawPointPath);
        this.holeHitPointTransform = this.holeDrawPointTransform.GetChild(0);

        currentHPProperty.Subscribe(hp => {
                            debugHp = hp;
                            }).AddTo(commonDisposables);
        gameData = GameSceneData.Instance;
    }

    /// <summary>
    /// Applies the global stamina scale to the model before SetModel copies it.
    /// </summary>
    private void AdjustCharacterModelParameters( CharacterModel inCharaModel)
    {
        inCharaModel.adjustStamina( GlobalData.Instance.AdjustStaminaScale );
    }

    protected virtual IEnumerator Start()
    {
        soundManager = SoundManager.Instance;
        
        // Index 0 is the machine id and index 1 the object name; shorter arrays leave the
        // defaults.
        if (this.monobitView.instantiationData != null && this.monobitView.instantiationData.Length > 0)
        {
            if (this.monobitView.instantiationData.Length > 0)
            {
                this.machineId = (int)this.monobitView.instantiationData[0];
            }
            if (this.monobitView.instantiationData.Length > 1)
            {
                this.name = (string)this.monobitView.instantiationData[1];
            }
        }

        CharacterModel characterModel = null;
        GameObject fbxObj = null;

        var globalData = GlobalData.Instance;
        
        // A non-empty debug JSON string for this machine id is used in place of the file.
        if (globalData.DebugJsonURLMachineParams.ContainsKey(this.machineId)
            && !string.IsNullOrEmpty(globalData.DebugJsonURLMachineParams[this.machineId]))
        {
            characterModel = JsonUtility.FromJson< CharacterModel >(
            globalData.DebugJsonURLMachineParams[this.machineId] );
        }
        else
        {
            // The machine id is zero-padded to four digits, so id 7 loads
            // Json/CharacterData0007.json.
            yield return StartCoroutine(JsonUtilityWrapper.LoadFromJsonAsync<CharacterModel>(string.Format("Json/CharacterData{0:0000}.json", this.machineId),
                model => characterModel = model));
        }
        AdjustCharacterModelParameters( characterModel ); // ステータスの調整
        this.SetModel(characterModel);
        SetGear(characterModel.gearTypeEnum);
        yield return StartCoroutine(ResourcesWrapper.LoadAsync<GameObject>("Prefabs/Machines/FBXPrefab/" + characterModel.fbxPrefabName, o => fbxObj = o));
        fbxObj = Instantiate(fbxObj);
        Transform child = null;
        //子供を抜き出し
        for (int i = fbxObj.transform.childCount - 1; i >= 0; --i)
        {
            child = fbxObj.transform.GetChild(i);
            child.SetParent(transform, false);
            // Aligns each moved child's depth with the collider transform.
            child.SetLocalZPos(this.modelCenterTransform.localPosition.z);
        }
        
        //ここで計測が止まったらオフラインモードでmonobitViewとかの初期化でNull指して動作してない可能性がある
        //エディターでちゃんとオフラインに切り替えできているか確認する
        if( !NetworkService.isConnect ) {
            // Offline, view ids come from a shared counter that advances once per character.
            this.monobitView.viewID = gameData.offlineMonobitViewID++;
        }
        this.mgmProperty.Value = (int)this.gameObject.transform.position.x;
        this.currentHPProperty.DistinctUntilChanged().Subscribe(hp =>
        {
            this.isStayProperty.Value = (hp <= 0f);
        }).AddTo(commonDisposables);

        // Captured by the subscription below so the net placed on capture can be removed on
        // release.
        Net net = null;
        isCapturedByNet.DistinctUntilChanged().Subscribe(isCaptured =>
        {
            if (isCaptured)
            {
                net = NetHandler.PlaceNetAsFx(this.modelCenterTransform);
            }
            else
            {
                NetHandler.UnPlaceNetAsFx(net);
            }
        }).AddTo(commonDisposables);
        
        // Copies the prefab's animator controller, then clears it on the source before the source
        // object is destroyed.
        this.animator.runtimeAnimatorController = fbxObj.GetComponent<Animator>().runtimeAnimatorController;
        //整理用の余分なアニメーターコンポーネントを消す
        fbxObj.GetComponent<Animator>().runtimeAnimatorController = null;
        Destroy(fbxObj);
        this.actor.SetModel(characterModel.actorModel);

        this.actor.SetRootBoneTransform(this.transform.Find("root"));
        this.actor.modelEventPhysics.gameObject.layer = UnityConstants.Layers.Character;
        // The actor is enabled only after its model and root bone are set; isStartDone below then
        // opens ManagedUpdate.
        this.actor.enabled = true;
        onAdded.Call(this);
        
        this.isStartDone = true;

        // Pure speed times the last gear row's sand ratio: 20 and 0.5 give 10. Without gear rows,
        // the pure speed is used as is.
        kirakiraFxSpeed = actor.pureMeterPerSecondProperty.Value;
        if (this.gearMaxSpeedModels != null && this.gearMaxSpeedModels.Count() > 0) {
            kirakiraFxSpeed *= this.gearMaxSpeedModels.Last().suna;
        }
    }

    /// <summary>
    /// DOKill(true) completes the Giant tween, so its callbacks clear isBig. Clearing the actor's
    /// delegates means the actor no longer calls back into this object.
    /// </summary>
    protected override void OnDestroy()
    {
        Debug.Log(this.GetType().Name + ".OnDestroy()");
        
        base.OnDestroy();
        StopAllCoroutines();
        CancelInvoke();
        transform.DOKill(true);
        isBig = false;
        commonDisposables.Dispose();
        onRemoved.Call(this);
        
        if (actor != null)
        {
            actor.onCollided = null;
            actor.funcJump = null;
            actor.funcDashSpeed = null;
            actor.funcDashEndSpeed = null;
        }
    }
    
    /// <summary>
    /// Returns false before Start has finished and while stayed or locked; otherwise it updates
    /// visuals and broadcasts status, then returns true.
    /// </summary>
    public override bool ManagedUpdate()
    {
        if (isStartDone == false)
        {
            return false;
        }

        currentSpeedProperty.Value = actor.currentSpeed;
        // 'nowTerrainProperty' には別の部分で設定している
        staminaDistance += actor.currentSpeed  * Time.deltaTime;
        currentDashDurrationProperty.Value = actor.dashDuration;

        // Capture ends when the countdown reaches 0, or at once while the character is big.
        if (0f < capturedDuration)
        {
            capturedDuration -= Time.deltaTime;
            if (capturedDuration <= 0f || isBig)
            {
                capturedDuration = 0f;
                actor.SetCurrentSpeedMultiplier(1f);
                onUnCapturedByNet.Call();
            }
        }
        // HP as a 0 to 1 fraction of max, using the cached reciprocal.
        animator.SetFloat("energy01", Mathf.Clamp01(currentHp * cahceOneDivMaxHP));
        if (isDash == false && animator.GetBool("isDash"))
        {
            animator.SetBool("isDash", false);
        }

        if (this.isStayProperty.Value || isLock)
        {
            this.actor.Move(Actor.MovingMotion.Stay);
            return false;
        }

        //アニメーション終了後、ダッシュor非ダッシュの判別
        var normalizedCurrentSpeed = isDash ? 1f : actor.currentSpeed / this.maxSpeedProperty.Value;
        var localPos = holeDrawPointTransform.localPosition;
        localPos.z = normalizedCurrentSpeed * holeDrawPointSpeedScale; //Network通信でVelocityから現在の速度を計算する負担を下げる
        holeDrawPointTransform.localPosition = localPos;

        debugGearNo = nowGearProperty.Value;
        
        // Broadcasts HP clamped to [0, max], the integer x position and whether capture time
        // remains.
        if (!NetworkService.isConnect) RPCUpdateStatus(Math.Max(0, Math.Min(currentHp, this.maxHPProperty.Value)), (int)this.gameObject.transform.position.x, 0f < this.capturedDuration);
        else this.monobitView.RPC("RPCUpdateStatus", MonobitEngine.MonobitTargets.All, Math.Max(0, Math.Min(currentHp, this.maxHPProperty.Value)), (int)this.gameObject.transform.position.x, 0f < this.capturedDuration);
        return true;
    }
}
