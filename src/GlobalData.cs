/*
 * Lazily created app-wide singleton for player settings and progress, stored through
 * SaveDataManager. The first Instance access constructs it and runs LoadAll, so from then on the
 * fields hold the saved values rather than their initializers. Each Save method sets the field and
 * writes it with a true flag. Each Load method overwrites the field from storage. It also holds
 * debug tuning values and JSON URL overrides. Dispose drops the instance, so the next access loads
 * everything again.
 */
using System.Collections.Generic;
using UniRx;

public class GlobalData : Disposable
{
    static GlobalData instance;
    public int machineId;
    public bool isFreeBattle;
    public int totalCoin;
    public bool isOfflineSinglePlayMode = true;
    public int CurrentSelectCourse;

    public bool bMuteBGM = false;
    public bool bMuteSE = false;
    public bool bMuteEngineSE = false;
    public bool bMuteDiggingSE = false;

    public float DebugFingerSliedeLerpValue = 0.0f;
    public bool bDebugDrawPlayController = false;
    public bool bDebugPauseGame = false;

    /// <summary>
    /// Same value as MySetting.NPCMachineIDStart.
    /// </summary>
    public const int NPCMachineIDOffset = 1000;
    /// <summary>
    /// This default is replaced by LoadLife during the first Instance access.
    /// </summary>
    public int life = MySetting.DefaultLifeNum;
    public eGroundType currentBGGround = eGroundType.one;
    public eMachineType currentMachineType = eMachineType.Mogu;
    public eMachineColor currentMachineColor = eMachineColor.Color01;
    public float VolBGM = 1.0f;
    public float VolSE = 1.0f;
    public float AdjustStaminaScale = 1.0f;
    public float DebugTurnAngleScale = 1.0f;
    public float DebugIgnoreTouchMachineHeight = 10.0f;
    public float DebugDriveYLength = 20.0f;
    public bool bDebugUseJsonURL = true;
    public Dictionary<int, string> DebugJsonURLMachineParams = new Dictionary<int, string>();
    public string DebugJsonURLCameraParams;
    public string DebugJsonURLGear0Params;
    public string DebugJsonURLGear3Params;
    public string DebugJsonURLGear5Params;
    public string DebugJsonURLGearAccelTerrainAdjParams;
    public string DebugJsonURLGearAccelSpeedAdjParams;
    public bool bDebugMissileExplodeOnDigging = false;
    public bool bNoJump = false;
    public bool bDebugJumpTest = false;

    public string PlayerName = string.Empty;

    /// <summary>
    /// Starts at the short course length; MySetting also defines a LongCourseDistance.
    /// </summary>
    public float GoalDistance = MySetting.ShortCourseDistance;

    GlobalData() : base() { }
    /// <summary>
    /// Empties the per-machine URL dictionary and sets every other URL override to null.
    /// </summary>
    public void ClearAllJsonURLData()
    {
        this.DebugJsonURLMachineParams.Clear();
        this.DebugJsonURLCameraParams = null;
        this.DebugJsonURLGear0Params = null;
        this.DebugJsonURLGear3Params = null;
        this.DebugJsonURLGear5Params = null;
        this.DebugJsonURLGearAccelTerrainAdjParams = null;
        this.DebugJsonURLGearAccelSpeedAdjParams = null;
    }

    /// <summary>
    /// Sets life and then writes it; the parameterless overload writes the current value.
    /// </summary>
    public void SaveLife(int i_Life)
    {
        life = i_Life;
        this.SaveLife();
    }


    public void SaveLife()
    {
        SaveDataManager.Instance.SaveLife(life, true);
    }

    public void LoadLife()
    {
        life = SaveDataManager.Instance.LoadLife();
    }


    public void SaveCoin()
    {
        SaveDataManager.Instance.SaveCoin(totalCoin, true);
    }


    public void SaveCoin(int i_Coin)
    {
        totalCoin = i_Coin;
        this.SaveCoin();
    }

    public void LoadCoin()
    {
        totalCoin = SaveDataManager.Instance.LoadCoin();
    }


    public void SaveCurrentMachineType(eMachineType i_MachineType)
    {
        this.currentMachineType = i_MachineType;
        SaveDataManager.Instance.SaveCurrentMachine((int)currentMachineType, true);
    }

    public void LoadCurrentMachineType()
    {
        // The stored int is cast straight to the enum without a range check.
        currentMachineType = (eMachineType)SaveDataManager.Instance.LoadCurrentMachine();
    }

    public void SaveCurrentMachineColor(eMachineColor i_MachineColor)
    {
        this.currentMachineColor = i_MachineColor;
        SaveDataManager.Instance.SaveCurrentColor((int)i_MachineColor, true);
    }

    public void LoadCurrentMachineColor()
    {
        currentMachineColor = (eMachineColor)SaveDataManager.Instance.LoadCurrentColor();
    }

    public void LoadBGMSetting()
    {
        this.VolBGM = SaveDataManager.Instance.LoadBGMVol();
        this.bMuteBGM = SaveDataManager.Instance.LoadBGMMute();
    }

    public void LoadSESetting()
    {
        this.VolSE = SaveDataManager.Instance.LoadSEVol();
        this.bMuteSE = SaveDataManager.Instance.LoadSEMute();

    }

    public void LoadPlayerName()
    {
        this.PlayerName = SaveDataManager.Instance.LoadPlayerName();

    }

    public void SavePlayerName(string i_PlayerName)
    {
        this.PlayerName = i_PlayerName;
        SaveDataManager.Instance.SavePlayerName(i_PlayerName, true);

    }

    /// <summary>
    /// Called from the Instance getter, so SaveDataManager must be usable the first time GlobalData
    /// is accessed.
    /// </summary>
    public void LoadAll()
    {
        this.LoadPlayerName();
        this.LoadCoin();
        this.LoadCurrentMachineType();
        this.LoadCurrentMachineColor();
        this.LoadBGMSetting();
        this.LoadSESetting();
        this.LoadLife();
    }

    public static GlobalData Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GlobalData();
                instance.LoadAll();
            }
            return instance;
        }
    }

    /// <summary>
    /// Only the instance reference is cleared, and the fields are not reset. Code still holding the
    /// old object keeps its values.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        instance = null;
    }
}
