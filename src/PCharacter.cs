/*
 * Player-controlled vehicle built on EntityCharacter. Most overrides pass through to the base
 * class only when offline or when this client owns the networked view, and some play a sound
 * first. Input handlers set movingDir, shift gears or start going back. ManagedUpdate consumes
 * movingDir once per update, refreshes the tachometer property, and keeps a looping engine sound
 * whose clip follows engine type and gear and whose pitch follows the tachometer. Awake tags the
 * object tree as local or remote, and Start wires smoke and brake effects disposed with
 * commonDisposables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;


public class PCharacter : EntityCharacter
{
    /// <summary>
    /// Invoked with 0, 1, 2 or 3 by the four GoBack callbacks in CenterKeyClicked.
    /// </summary>
    public System.Action<int> onGoBackChain;
    /// <summary>
    /// Set by the up/down handlers and reset to Straight after each ManagedUpdate, so steering must
    /// be set again every update.
    /// </summary>
    Actor.MovingMotion movingDir;
    int cacheGear;
    public float mDbgEngineSEPitchAdd = 0f;
    /// <summary>
    /// Current speed as a 0–1 fraction of the gear's maximum, written each ManagedUpdate and used
    /// for engine pitch.
    /// </summary>
    public readonly ReactiveProperty<float> tacoMeterNormalizedProperty = new ReactiveProperty<float>();
    /// <summary>
    /// Engine sound from the previous update, compared with GetEngineSE to detect a change.
    /// </summary>
    eSoundEffect prevEngineSE = eSoundEffect.ID007_EngineRun_4v_Gear3;

    public override void MapChanged(Vector3 newposition, int mapIndex)
    {
        // Ownership gate repeated in the overrides below: act when offline or when this client
        // owns the view. Otherwise nothing happens, and bool overrides return false.
        if (false == NetworkService.isConnect || monobitView.isMine)
            base.MapChanged(newposition, mapIndex);
    }

    public override bool Shoot()
    {
        if (false == NetworkService.isConnect || monobitView.isMine)
            return base.Shoot();
        return false;
    }

    public override bool Giant()
    {
        if (false == NetworkService.isConnect || monobitView.isMine)
            return base.Giant();
        return false;
    }

    public override void Damaged(float attack)
    {
        if (false == NetworkService.isConnect || monobitView.isMine)
            base.Damaged(attack);
    }

    public override void Pressed()
    {
        if (false == NetworkService.isConnect || monobitView.isMine)
            base.Pressed();
    }

    public override void Clash()
    {
        if (false == NetworkService.isConnect || monobitView.isMine)
            base.Clash();
    }

    public override bool Dash(float duration)
    {
        if (false == NetworkService.isConnect || monobitView.isMine)
        {
            // The nitro sound plays before the base call, whatever the base returns.
            soundManager.PlaySE(eSoundEffect.ID016_Nitro, false);
            return base.Dash(duration);
        }
        return false;
    }

    public override void HPRecover(float ratio2max)
    {
        if (false == NetworkService.isConnect || monobitView.isMine)
        {
            soundManager.PlaySEIfNotPlaying(eSoundEffect.ID021_EnergyRecover, false);
            base.HPRecover(ratio2max);
        }
    }

    public override bool UseNet()
    {
        if (false == NetworkService.isConnect || monobitView.isMine)
            return base.UseNet();
        return false;
    }

    public override void SetMaxSpeedMultiplier(float multiplier)
    {
        if (false == NetworkService.isConnect || monobitView.isMine)
            base.SetMaxSpeedMultiplier(multiplier);
    }

    public override void CapturedByNet(float multiplier, float capturedDuration)
    {
        if (false == NetworkService.isConnect || monobitView.isMine)
            base.CapturedByNet(multiplier, capturedDuration);
    }

    public override void GetItem(int itemid)
    {
        if (false == NetworkService.isConnect || monobitView.isMine)
        {
            soundManager.PlaySE(eSoundEffect.ID027_GetItem, false);
            base.GetItem(itemid);
        }
    }

    public override void DoGoal()
    {
        if (false == NetworkService.isConnect || monobitView.isMine)
        {
            soundManager.StopAllEngineSE();
            base.DoGoal();
        }
    }

    public override void HPDecreaseOnUpdate(eTerrain terrainEnum)
    {
        if (NetworkService.isConnect)
        {
            if (false == monobitView.isMine) { return; }
        }

        // Ground drain applies while the actor is at or above ground and not staying. Magma drain
        // is checked separately, so both can apply in one update.
        if (actor.isMoreThanEqualGround && !isStayProperty.Value)
        {
            soundManager.PlaySEIfNotPlaying(eSoundEffect.ID020_EnergyDrain, false);
            FxHandler.CreateIfNotCreated(eFx.fx_slip_2, modelCenterTransform, 1f);
            currentHp -= MySetting.GroundDamage;
        }

        if (terrainEnum == eTerrain.magma)
        {
            FxHandler.CreateIfNotCreated(eFx.fx_slip_1, modelCenterTransform, 1f);
            currentHp -= MySetting.MagmaDamage;
        }

        // Once the distance covered since the last charge exceeds stamina, one fixed HP cost is
        // taken and the mark moves to the current distance.
        if (staminaDistance - prevStaminaDistance > stamina)
        {
            currentHp -= MySetting.StaminaHpDescrease;
            prevStaminaDistance = staminaDistance;
        }
    }

    public override void DropItem(EntityCharacter srcEntityCharacter)
    {
        if ((NetworkService.isConnect) && (false == monobitView.isMine)) { return; }
        if (null == srcEntityCharacter) { return; }

        var itemList = gameData.itemList;
        // The chance of dropping anything equals ItemDropRatio clamped to 0–1, split evenly across
        // items. With ratio 0.6 and 3 items, one is 0.2: a roll of 0.45 first passes at i = 2 (0.6
        // > 0.45) and picks itemList[2], while 0.7 passes none and leaves -1.
        if (itemList.Count() == 0) { return; }
        var resultItem = -1;
        var random = UnityEngine.Random.value;
        var one = Mathf.Clamp01(MySetting.ItemDropRatio) / itemList.Count();
        for (var i = 0; i < itemList.Count(); i++)
        {
            if (one * (i + 1) > random)
            {
                resultItem = itemList[i];
                break;
            }
        }

        Debug.Log("DropItem " + resultItem);
        if (resultItem != -1)
        {
            // Offline, the RPC body runs directly; online, it goes to all clients with the
            // source's view ID. The item is then removed from gameData either way.
            if (false == NetworkService.isConnect) { RPCDropItem(srcEntityCharacter.monobitView.viewID, resultItem); }
            else { monobitView.RPC("RPCDropItem", MonobitEngine.MonobitTargets.All, srcEntityCharacter.monobitView.viewID, resultItem); }
            gameData.RemoveItem(resultItem);
        }
    }

    public void UpKeyMotionOnUpdate()
    {
        // At ground level, up acts as straight, and in the next method, at the bottom edge down
        // acts as straight.
        if (actor.isOnGorund) { movingDir = Actor.MovingMotion.Straight; }
        else { movingDir = Actor.MovingMotion.Upward; }
    }

    public void DownKeyMotionOnUpate()
    {
        if (actor.isOnBottomEdge) { movingDir = Actor.MovingMotion.Straight; }
        else { movingDir = Actor.MovingMotion.Downward; }
    }

    public void LeftKeyClickedAuto(bool ison)
    {
        // Vibrates on every call where supported, whether braking starts or stops.
        isBrakeProperty.Value = ison;
        if (SystemInfo.supportsVibration) { Handheld.Vibrate(); }
    }

    public void LeftKeyClicked()
    {
        // Downshifts never go below gear 1, and at gear 1 this returns with no effect.
        cacheGear = Mathf.Max(1, nowGearProperty.Value - 1);
        if (cacheGear == nowGearProperty.Value) { return; }
        nowGearProperty.Value = cacheGear;

        FxHandler.Create(eFx.fx_brake_2, modelCenterTransform, 1f);

        // Auto uses the first speed model, otherwise the new gear's. Speed is cut immediately to
        // the terrain multiplier times pure metres per second and is never raised by this.
        // Unlisted terrains use 1.
        var gearIndex = (gearTypeProperty.Value == eGearType.auto) ? 0 : nowGearProperty.Value - 1;
        var immediateClampMaxSpeed = 0f;
        if (nowTerrainProperty.Value == eTerrain.nendo) { immediateClampMaxSpeed = gearMaxSpeedModels[gearIndex].nendo; }
        else if (nowTerrainProperty.Value == eTerrain.tsuchi) { immediateClampMaxSpeed = gearMaxSpeedModels[gearIndex].tsuchi; }
        else if (nowTerrainProperty.Value == eTerrain.suna) { immediateClampMaxSpeed = gearMaxSpeedModels[gearIndex].suna; }
        else { immediateClampMaxSpeed = 1f; }
        actor.ChangeSpeedSuddenly(Mathf.Min(actor.currentSpeed, immediateClampMaxSpeed * actor.pureMeterPerSecondProperty.Value));
    }

    public void RightKeyClicked()
    {
        // Upshifts are capped at the integer value of the gear type.
        cacheGear = Mathf.Min((int)gearTypeProperty.Value, nowGearProperty.Value + 1);
        if (cacheGear == nowGearProperty.Value) { return; }
        nowGearProperty.Value = cacheGear;
    }

    public void CenterKeyClicked()
    {
        // Going back is refused while staying, locked or captured, or when the hole draw point is
        // at or above the terrain top border.
        if (isStayProperty.Value || isLock || capturedDuration > 0f) { return; }

        if (holeDrawPointTransform.position.y >= MySetting.TerrainTopBorder) { return; }

        actor.GoBack(MySetting.GoBackDuration, () => { onGoBackChain.Call(0); },
                         () => { onGoBackChain.Call(1); },
                         () => { onGoBackChain.Call(2); },
                         () => { onGoBackChain.Call(3); });
    }


    protected override void Awake()
    {
        base.Awake();
        foreach (Transform t in transform.GetComponentsInChildren<Transform>())
        {
            // GetComponentsInChildren includes this transform, so the whole tree is tagged: Player
            // for the local copy, NetworkPlayer for a remote one. Start checks this tag.
            t.tag = (false == NetworkService.isConnect || monobitView.isMine) ? "Player" : "NetworkPlayer";
        }

        var playersRootGobj = GameObject.FindWithTag("PCharactersRoot");
        if (null != playersRootGobj) { transform.parent = playersRootGobj.transform; }
    }

    protected override IEnumerator Start()
    {
        yield return StartCoroutine(base.Start());

        if (tag == "Player")
        {
            // Only the local copy emits smoke, every CharacterSmokeInterval seconds while driving
            // forward off the brake. Above kirakiraFxSpeed a speed effect is added.
            Observable.Interval(TimeSpan.FromSeconds(MySetting.CharacterSmokeInterval)).Subscribe(_ =>
            {
                if ((!isStayProperty.Value) && (!isDash) && (gameObject.activeSelf) && (!isBrakeProperty.Value) && (!actor.isBack))
                {
                    FxHandler.Create(eFx.fx_smoke_2, modelCenterTransform, 1f);
                    if (actor.currentSpeed >= kirakiraFxSpeed)
                    {
                        FxHandler.Create(eFx.fx_speed_1, modelCenterTransform, 1f);
                    }
                }
            }).AddTo(commonDisposables);
        }

        // Runs on every copy. DistinctUntilChanged makes the brake sound and effect start or stop
        // once per change.
        isBrakeProperty.DistinctUntilChanged().Subscribe(isbrake =>
        {
            if (isbrake)
            {
                soundManager.PlaySE(eSoundEffect.ID011_Brake, false);
                FxHandler.CreateIfNotCreated(eFx.fx_brake_1, modelCenterTransform, 1f);
            }
            else
            {
                soundManager.StopSE(eSoundEffect.ID011_Brake);
                FxHandler.Stop(eFx.fx_brake_1, modelCenterTransform);
            }
        }).AddTo(commonDisposables);
    }

    protected override void OnDestroy()
    {
        // Engine loops stop before the base teardown runs.
        soundManager.StopAllEngineSE();
        base.OnDestroy();
    }


    float CalcTacoMeterNormalized()
    {
        var terrainIndex = (int)nowTerrainProperty.Value;
        var gear = nowGearProperty.Value;
        // Gear 0 shares speed-model index 0 with gear 1.
        var gearIndex = (gear == 0) ? 0 : gear - 1;
        float[] gearMul = new float[]
        {
            gearMaxSpeedModels[gearIndex].none,
            gearMaxSpeedModels[gearIndex].none,
            gearMaxSpeedModels[gearIndex].nendo,
            gearMaxSpeedModels[gearIndex].tsuchi,
            gearMaxSpeedModels[gearIndex].suna,
        };
        var addTarrain = (bUseTerrainSpeedModel) ? terrainSpeedModels[terrainIndex].speedMultiplier : 1f;

        var tacoMeteralize = 1f;
        // Dash pins the meter at 1; otherwise it is speed over the gear-scaled maximum. Max 20
        // with multiplier 0.5 gives 10, so a speed of 7 reads 0.7, clamped to 0–1.
        if (!isDash)
        {
            var maxSpeed = maxSpeedProperty.Value * gearMaxSpeedModels[gearIndex].none;
            tacoMeteralize = actor.currentSpeed / maxSpeed;
        }

        return Mathf.Clamp01(tacoMeteralize);
    }

    eSoundEffect GetEngineSE()
    {
        var result = eSoundEffect.ID007_EngineRun_4v_Gear1;
        var gearType = (int)gearTypeProperty.Value;
        var nowGear = nowGearProperty.Value;
        // The result is an enum index: a base per engine type (8, 13 or 18, default 8) plus a gear
        // offset. With base 13, gear type 3 and gear 2: 13 + (2×2−1) − 1 = 15. Type 0 uses base +
        // 2, type 5 uses base + gear − 1, and other types keep ID007_EngineRun_4v_Gear1.
        var adder = 8;
        switch (engineType)
        {
            case eEngineType.v4: adder = 8; break;
            case eEngineType.v2: adder = 13; break;
            case eEngineType.st2: adder = 18; break;
            default: break;
        }

        switch (gearType)
        {
            case 0: result = (eSoundEffect)(adder + 2); break;
            case 3: result = (eSoundEffect)(adder + (nowGear * 2 - 1) - 1); break;
            case 5: result = (eSoundEffect)(adder + (nowGear - 1)); break;
            default: break;
        }
        return result;
    }

    public override bool ManagedUpdate()
    {
        if (NetworkService.isConnect)
        {
            // Remote copies return false without running the base update.
            if (!monobitView.isMine) { return false; }
        }

        if (!base.ManagedUpdate()) { return false; }

        var hpRatio = Mathf.Clamp01(currentHp * cahceOneDivMaxHP);
        // The low-energy warning plays only while HP is above 0 and under 10% of max.
        if ((hpRatio > 0f) && (hpRatio < 0.1f)) { soundManager.PlaySEIfNotPlaying(eSoundEffect.ID009_EnergyEmpty, false); }
        actor.Move(movingDir);
        // Reset so the next update moves straight unless an up/down handler runs again first.
        movingDir = Actor.MovingMotion.Straight;

        tacoMeterNormalizedProperty.Value = CalcTacoMeterNormalized();

        if (!GlobalData.Instance.bMuteEngineSE && !isGoal)
        {
            var engineSE = GetEngineSE();
            // On a change, StopSECoroutine stops the old loop 0.1 s later while the new one starts
            // now.
            if (engineSE != prevEngineSE)
            {
                StartCoroutine(StopSECoroutine(prevEngineSE));
                prevEngineSE = engineSE;
            }
            var soundAudioSrc = soundManager.PlaySEIfNotPlaying(engineSE, true);
            // Pitch rises linearly from 1 at zero tachometer to 1 + EngineSEPitchMax at full.
            if (null != soundAudioSrc) { soundAudioSrc.pitch = (1.0f + tacoMeterNormalizedProperty.Value * MySetting.EngineSEPitchMax); }
        }

        return true;
    }

    IEnumerator StopSECoroutine(eSoundEffect inSEID)
    {
        yield return new WaitForSeconds(0.1f);
        soundManager.StopSE(inSEID);
    }
}
