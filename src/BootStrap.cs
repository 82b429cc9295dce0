/*
 * Prepares shared game state when the boot object wakes. It resets time scale and vsync and
 * configures DOTween. It warms the object pool by spawning and then releasing each configured
 * prefab. It then fills the GameSceneData singleton with sprite loaders and tuning tables, taken
 * either from debug JSON URLs held in GlobalData or from bundled JSON resources. OnDestroy undoes
 * this by clearing caches, killing tweens and disposing the loaders and the scene data, so it
 * relies on Awake having set gameData.
 */
using System;
using DG.Tweening;
using UnityEngine;

/// <summary>起動のための共通スニペット</summary>
public class BootStrap : MonoBehaviour
{
    /// <summary>対象の model</summary>
    [SerializeField]
    private PreloadInstantiateModel[] preloadInstantiateAnaModels;

    /// <summary>
    /// Like the array above, each of these groups lists prefab/count pairs that Awake pre-spawns
    /// into the object pool.
    /// </summary>
    [SerializeField]
    private PreloadInstantiateModel[] preloadInstantiateFxModels;

    [SerializeField]
    private PreloadInstantiateModel[] preloadInstantiateMapObjectModels;

    [SerializeField]
    private PreloadInstantiateModel[] preloadInstantiateOtherModels;

    /// <summary>ゲーム・データ</summary>
    private GameSceneData gameData;

    /// <summary>最初に呼ばれるもの</summary>
    private void Awake()
    {
        Time.timeScale = 1;
        // A vSyncCount of 2 presents on every second vertical blank, e.g. 30 fps on a 60 Hz
        // display.
        QualitySettings.vSyncCount = 2;

        // Turns on recycling and safe mode, and logs only errors.
        DOTween.Init(true, true, LogBehaviour.ErrorsOnly);
        // Tweens created after this stay idle until Play is called. Auto-kill frees them once they
        // complete.
        DOTween.defaultAutoPlay = AutoPlay.None;
        DOTween.defaultAutoKill = true;

        //OS ごとに特定のセットアップを行う
        MiscSetUpExtention.SetUp();

        //指定された model を生成し、
        //指定された回数だけプールキャッシュに格納する
        PreloadInstantiateModel[][] jobPreloadInstantiateModels = new PreloadInstantiateModel[][]
        {
            preloadInstantiateAnaModels,
            preloadInstantiateFxModels,
            preloadInstantiateMapObjectModels,
            preloadInstantiateOtherModels,
        };

        // Groups are handled in array order, and each group finishes its spawn-and-release pass
        // before the next one starts.
        foreach (PreloadInstantiateModel[] preloadInstantiateModels in jobPreloadInstantiateModels)
        {
            PreInstantiateModels(preloadInstantiateModels);
        }

        // Pool logging is switched off only after warm-up, so the pre-spawn calls above still log
        // if it was on.
        ObjectPoolService.isLog = false;

        gameData = GameSceneData.Instance;

        // All three loaders are disposed in OnDestroy before gameData itself.
        gameData.itemSpriteLoader = new SpriteLoader("AtlasOnRealTime/ItemiconAtlas");
        gameData.hudMarkerSpriteLoader = new SpriteLoader("AtlasOnRealTime/MarkerAtlasNew");
        gameData.dropItemSpriteLoader = new SpriteLoader("AtlasOnRealTime/DropItem");

        GlobalData globalData = GlobalData.Instance;
        // The debug URLs replace the bundled gear tables only when all three are non-empty. If any
        // one is missing, all three load from resources, so the three tables never mix sources.
        if (!string.IsNullOrEmpty(globalData.DebugJsonURLGear0Params) && !string.IsNullOrEmpty(globalData.DebugJsonURLGear5Params) && !string.IsNullOrEmpty(globalData.DebugJsonURLGear3Params))
        {
            gameData.gear3models = JsonUtilityWrapper.getJsonArray<GearMaxSpeedRatioModel>(globalData.DebugJsonURLGear3Params);
            gameData.gear5models = JsonUtilityWrapper.getJsonArray<GearMaxSpeedRatioModel>(globalData.DebugJsonURLGear5Params);
            gameData.automodels = JsonUtilityWrapper.getJsonArray<GearMaxSpeedRatioModel>(globalData.DebugJsonURLGear0Params);
        }
        else
        {
            gameData.gear3models = JsonUtilityWrapper.LoadFromJsonArray<GearMaxSpeedRatioModel>("Json/Gear3");
            gameData.gear5models = JsonUtilityWrapper.LoadFromJsonArray<GearMaxSpeedRatioModel>("Json/Gear5");
            gameData.automodels = JsonUtilityWrapper.LoadFromJsonArray<GearMaxSpeedRatioModel>("Json/Gear0");
        }

        // Unlike the gear tables, each penalty table picks its debug URL or its resource on its
        // own.
        if (!string.IsNullOrEmpty(globalData.DebugJsonURLGearAccelTerrainAdjParams))
        {
            gameData.gearChisouPenaltyModels = JsonUtilityWrapper.getJsonArray<GearChisouPenltyModel>(globalData.DebugJsonURLGearAccelTerrainAdjParams);
        }
        else
        {
            gameData.gearChisouPenaltyModels = JsonUtilityWrapper.LoadFromJsonArray<GearChisouPenltyModel>("Json/GearChisouPenalty");
        }

        if (!string.IsNullOrEmpty(globalData.DebugJsonURLGearAccelSpeedAdjParams))
        {
            gameData.gearSpeedPenaltyModels = JsonUtilityWrapper.getJsonArray<GearSpeedPenaltyModel>(globalData.DebugJsonURLGearAccelSpeedAdjParams);
        }
        else
        {
            gameData.gearSpeedPenaltyModels = JsonUtilityWrapper.LoadFromJsonArray<GearSpeedPenaltyModel>("Json/GearSpeedPenalty");
        }

        gameData.playerDistanceModel = JsonUtilityWrapper.LoadFromJson<PlayerDistanceModel>("Json/PlayerDistanceData");

        // Only pitBoundModel is taken from the Misc data.
        MiscModels miscModels = JsonUtilityWrapper.LoadFromJson<MiscModels>("Json/Misc");
        gameData.pitBoundModel = miscModels.pitBoundModel;


        // Copied from GlobalData so scene code can read them from gameData.
        gameData.isOfflineSinglePlayMode = globalData.isOfflineSinglePlayMode;
        gameData.selectedMachineId = globalData.machineId;
    }

    /// <summary>
    /// Spawns every instance of every entry before releasing any, so none is back in the pool while
    /// the counts are being reached.
    /// </summary>
    private void PreInstantiateModels(PreloadInstantiateModel[] preloadInstantiateModels)
    {
        ObjectPoolService objectPoolService = ObjectPoolService.Instance;

        //全ての prefab を指定された個数ずつ生成
        foreach (PreloadInstantiateModel preloadInstantiateModel in preloadInstantiateModels)
        {
            int i = preloadInstantiateModel.count;
            // Runs count times: a count of 3 gives i = 2, 1, 0. A zero or negative count spawns
            // nothing.
            while (--i >= 0)
            {
                objectPoolService.ReSpawnGameObjectFromPrefab(preloadInstantiateModel.prefab, false);
            }
        }

        //全ての prefab をキャッシュに戻す
        foreach (PreloadInstantiateModel preloadInstantiateModel in preloadInstantiateModels)
        {
            // Release is called once per entry, with the prefab rather than the individual
            // instances.
            objectPoolService.ReleaseGameObjects(preloadInstantiateModel.prefab);
        }
    }

    private void OnDestroy()
    {
        // Clears the static fall-through target, which would otherwise keep a reference past this
        // scene.
        UICamera.fallThrough = null;
        JsonUtilityWrapper.UnloadAllCachedLoadJsons();
        ResourcesWrapper.ClearAllCaches();

        // KillAll(false) kills every tween without completing it and returns how many were killed.
        // The count is logged in green using rich-text color tags.
        Debug.Log(string.Format("<color={0}>{1}</color>", "green", "# of tweening killed = " + DOTween.KillAll(false)));

        gameData.itemSpriteLoader.SafeDispose();
        gameData.hudMarkerSpriteLoader.SafeDispose();
        gameData.dropItemSpriteLoader.SafeDispose();

        gameData.SafeDispose();
    }

    /// <summary>
    /// Marked Serializable so the preload arrays can be edited in the inspector.
    /// </summary>
    [Serializable]
    private struct PreloadInstantiateModel
    {
        public GameObject prefab;
        public int count;
    }
}
