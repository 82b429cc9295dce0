using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays the BGM and the sound effects on AudioSources of its own object, at GlobalData's volumes
/// and not at all while muted. The clips are Sound/BGM/{eBGM} and Sound/SE/{eSoundEffect} under
/// Resources. The instance comes from MySetting.SoundManagerPath and lives across scenes.
/// </summary>
public class SoundManager : MonoBehaviour
{
    const string BGMPath = "Sound/BGM/";
    const string SEPath = "Sound/SE/";

    static SoundManager instance;

    private AudioSource bgmSource;

    /// <summary>
    /// Which sound effect each SE source last played, in the order they were started.
    /// </summary>
    private readonly List<KeyValuePair<AudioSource, eSoundEffect>> seSources = new List<KeyValuePair<AudioSource, eSoundEffect>>();

    public static SoundManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Instantiate(Resources.Load<SoundManager>(MySetting.SoundManagerPath));
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    void Awake()
    {
        bgmSource = gameObject.AddComponent<AudioSource>();
    }

    /// <summary>
    /// The volume of the playing BGM; the next PlayBGM takes GlobalData's volume again.
    /// </summary>
    public float VolBGM
    {
        get { return bgmSource.volume; }
        set { bgmSource.volume = value; }
    }

    public void PlayBGM(eBGM id, bool loop = true)
    {
        if (GlobalData.Instance.bMuteBGM)
        {
            return;
        }
        bgmSource.clip = Resources.Load<AudioClip>(BGMPath + id);
        bgmSource.loop = loop;
        bgmSource.volume = GlobalData.Instance.VolBGM;
        bgmSource.Play();
    }

    public void StopBGM()
    {
        bgmSource.Stop();
    }

    public bool IsPlayingBGM()
    {
        return bgmSource.isPlaying;
    }

    /// <summary>
    /// Plays on a free source (or a new one); null while SE is muted.
    /// </summary>
    public AudioSource PlaySE(eSoundEffect id, bool loop = false)
    {
        if (GlobalData.Instance.bMuteSE)
        {
            return null;
        }
        var entry = seSources.FirstOrDefault(s => !s.Key.isPlaying);
        AudioSource source = entry.Key ?? gameObject.AddComponent<AudioSource>();
        seSources.Remove(entry);
        return Play(source, id, loop);
    }

    /// <summary>
    /// Leaves a playing instance of the sound alone and hands it back.
    /// </summary>
    public AudioSource PlaySEIfNotPlaying(eSoundEffect id, bool loop = false)
    {
        var playing = Playing(id).FirstOrDefault();
        return playing != null ? playing : PlaySE(id, loop);
    }

    /// <summary>
    /// Up to MySetting.MaxSEReuseCount instances of a sound play at once; past that, the oldest of
    /// them starts again.
    /// </summary>
    public AudioSource PlaySEReuse(eSoundEffect id, bool loop = false)
    {
        var playing = Playing(id).ToList();
        if (playing.Count < MySetting.MaxSEReuseCount || GlobalData.Instance.bMuteSE)
        {
            return PlaySE(id, loop);
        }
        seSources.RemoveAll(s => s.Key == playing[0]);
        return Play(playing[0], id, loop);
    }

    public void StopSE(eSoundEffect id)
    {
        foreach (var source in Playing(id))
        {
            source.Stop();
        }
    }

    public void StopAllSE()
    {
        foreach (var s in seSources)
        {
            s.Key.Stop();
        }
    }

    /// <summary>
    /// Stops the engine idle and run sounds (ID006 and ID007).
    /// </summary>
    public void StopAllEngineSE()
    {
        foreach (var s in seSources)
        {
            if (s.Value >= eSoundEffect.ID006_EngineIdol_4v && s.Value <= eSoundEffect.ID007_EngineRun_2s_Gear5)
            {
                s.Key.Stop();
            }
        }
    }

    private IEnumerable<AudioSource> Playing(eSoundEffect id)
    {
        return seSources.Where(s => s.Value == id && s.Key.isPlaying).Select(s => s.Key).ToList();
    }

    private AudioSource Play(AudioSource source, eSoundEffect id, bool loop)
    {
        seSources.Add(new KeyValuePair<AudioSource, eSoundEffect>(source, id));
        source.clip = Resources.Load<AudioClip>(SEPath + id);
        source.loop = loop;
        source.volume = GlobalData.Instance.VolSE;
        source.pitch = 1.0f;
        source.Play();
        return source;
    }
}
