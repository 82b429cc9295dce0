/*
 * Lazily created singleton that stores coins, selected machine and colour, audio settings, player
 * name and lives in PlayerPrefs. Each Save method writes one key and, unless i_SaveNow is false,
 * flushes with PlayerPrefs.Save, either directly or through SaveAll. Each Load method returns a
 * default when the key is missing: 0 coins, 1 for machine and colour, unmuted, volume 1.0, an
 * empty name, and MySetting.DefaultLifeNum lives. Dispose clears the static field, so the next
 * Instance access builds a fresh object.
 */
using UnityEngine;

public class SaveDataManager : Disposable
{
    private static SaveDataManager instance;

    private const string KEY_COIN = "coin";

    private const string KEY_CURRENT_MACHINE = "mymachine";
    private const string KEY_CURRENT_COLOR = "mycolor";

    private const string KEY_BGM_MUTE = "bgmmute";
    private const string KEY_BGM_VOL = "bgmvol";

    private const string KEY_SE_MUTE = "semute";
    private const string KEY_SE_VOL = "sevol";

    private const string KEY_PLAYERNAME = "plname";

    private const string KEY_LIFE = "life";

    /// <summary>
    /// Private, so instances come only from Instance.
    /// </summary>
    private SaveDataManager() { }

    /// <summary>
    /// Passing false lets a caller batch several writes and flush once with SaveAll.
    /// </summary>
    public void SavePlayerName(string i_PlayerName, bool i_SaveNow = true)
    {
        PlayerPrefs.SetString(KEY_PLAYERNAME, i_PlayerName);
        if (i_SaveNow)
        {
            PlayerPrefs.Save();
        }
    }
    public string LoadPlayerName()
    {
        if (PlayerPrefs.HasKey(KEY_PLAYERNAME))
        {
            return PlayerPrefs.GetString(KEY_PLAYERNAME);
        }
        return string.Empty;
    }

    public void SaveCoin(int i_Coin, bool i_SaveNow = true)
    {
        PlayerPrefs.SetInt(KEY_COIN, i_Coin);
        if (i_SaveNow)
        {
            PlayerPrefs.Save();
        }
    }
    public int LoadCoin()
    {
        if (PlayerPrefs.HasKey(KEY_COIN))
        {
            return PlayerPrefs.GetInt(KEY_COIN);
        }
        return 0;
    }

    public void SaveCurrentMachine(int i_MachineType, bool i_SaveNow = true)
    {
        PlayerPrefs.SetInt(KEY_CURRENT_MACHINE, i_MachineType);
        if (i_SaveNow)
        {
            SaveAll();
        }
    }
    public int LoadCurrentMachine()
    {
        if (PlayerPrefs.HasKey(KEY_CURRENT_MACHINE))
        {
            return PlayerPrefs.GetInt(KEY_CURRENT_MACHINE);
        }
        return 1;
    }

    public void SaveCurrentColor(int i_MachineColor, bool i_SaveNow = true)
    {
        PlayerPrefs.SetInt(KEY_CURRENT_COLOR, i_MachineColor);
        if (i_SaveNow)
        {
            SaveAll();
        }
    }
    public int LoadCurrentColor()
    {
        if (PlayerPrefs.HasKey(KEY_CURRENT_COLOR))
        {
            return PlayerPrefs.GetInt(KEY_CURRENT_COLOR);
        }
        return 1;
    }

    public void SaveBGMMute(bool i_isMute, bool i_SaveNow = true)
    {
        // The bool is stored as 1 or 0.
        PlayerPrefs.SetInt(KEY_BGM_MUTE, i_isMute ? 1 : 0);
        if (i_SaveNow)
        {
            SaveAll();
        }
    }
    public void SaveBGMVol(float i_Vol, bool i_SaveNow = true)
    {
        PlayerPrefs.SetFloat(KEY_BGM_VOL, i_Vol);
        if (i_SaveNow)
        {
            SaveAll();
        }
    }
    public bool LoadBGMMute()
    {
        // Any stored value above 0 counts as muted; a missing key means unmuted.
        if (PlayerPrefs.HasKey(KEY_BGM_MUTE) && PlayerPrefs.GetInt(KEY_BGM_MUTE) > 0)
        {
            return true;
        }
        return false;
    }
    public float LoadBGMVol()
    {
        if (PlayerPrefs.HasKey(KEY_BGM_VOL))
        {
            return PlayerPrefs.GetFloat(KEY_BGM_VOL);
        }
        // Full volume when nothing has been saved yet.
        return 1.0f;
    }

    public void SaveSEMute(bool i_isMute, bool i_SaveNow = true)
    {
        PlayerPrefs.SetInt(KEY_SE_MUTE, i_isMute ? 1 : 0);
        if (i_SaveNow)
        {
            SaveAll();
        }
    }
    public void SaveSEVol(float i_Vol, bool i_SaveNow = true)
    {
        PlayerPrefs.SetFloat(KEY_SE_VOL, i_Vol);
        if (i_SaveNow)
        {
            SaveAll();
        }
    }
    public bool LoadSEMute()
    {
        if (PlayerPrefs.HasKey(KEY_SE_MUTE) && PlayerPrefs.GetInt(KEY_SE_MUTE) > 0)
        {
            return true;
        }
        return false;
    }
    public float LoadSEVol()
    {
        if (PlayerPrefs.HasKey(KEY_SE_VOL))
        {
            return PlayerPrefs.GetFloat(KEY_SE_VOL);
        }
        return 1.0f;
    }

    public void SaveLife(int i_Life, bool i_SaveNow = true)
    {
        PlayerPrefs.SetInt(KEY_LIFE, i_Life);
        if (i_SaveNow)
        {
            PlayerPrefs.Save();
        }
    }
    public int LoadLife()
    {
        if (PlayerPrefs.HasKey(KEY_LIFE))
        {
            return PlayerPrefs.GetInt(KEY_LIFE);
        }
        return MySetting.DefaultLifeNum;
    }

    public void SaveAll()
    {
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Removes every PlayerPrefs key, not only the ones above, so IsFirstPlay returns true
    /// afterwards.
    /// </summary>
    public void DeleteAllData()
    {
        PlayerPrefs.DeleteAll();
        Debug.Log("Deleted All Data.");
    }

    /// <summary>
    /// First play means no player name is stored. Any saved name, even an empty string, makes this
    /// false.
    /// </summary>
    public bool IsFirstPlay()
    {
        if (PlayerPrefs.HasKey(KEY_PLAYERNAME))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Created on first access and reused until Dispose clears it.
    /// </summary>
    public static SaveDataManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SaveDataManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// The base cleanup runs first; clearing the static field then lets Instance create a new
    /// object.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        instance = null;
    }
}
