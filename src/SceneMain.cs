/*
 * Holds two scene controllers. SceneBridgeSceneMain loads a scene as soon as it starts, through
 * the parameterless SceneManagerWrapper.LoadScene. TitleSceneMain plays the home music, picks a
 * random ground type and saves it in GlobalData for the next scene, fades the cover image away,
 * and waits. A tap then plays a sound and sets FadeOut, after which the cover fades back in and
 * the Player scene loads. A tap during the opening fade only skips the fade.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneBridgeSceneMain : MonoBehaviour
{
    private void Start()
    {
        SceneManagerWrapper.LoadScene();
    }
}

public class TitleSceneMain : MonoBehaviour
{
    private enum State
    {
        Init,
        FadeIn,
        Wait,
        FadeOut,
    }

    [SerializeField] private Image FadeImage;
    [SerializeField] private RawImage TerrainImage;
    [SerializeField] private GroundManager groundManager;

    /// <summary>
    /// Starts at Init. TitleSequene sets FadeIn and then Wait, and OnTouch sets FadeOut to end the
    /// wait.
    /// </summary>
    State currentState;

    /// <summary>
    /// Cover alpha shared by both fade coroutines; 1 means fully covered.
    /// </summary>
    float currentAlpha = 1.0f;
    float fadeSpeed = 1;

    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(TitleSequene());
    }

    private void ScrollImage(RawImage inImage, float inSpeedPerSec)
    {
        // Wraps the UV x offset into [0, 1), so at 0.25 per second the image scrolls a full width
        // every four seconds.
        float newX = Mathf.Repeat(Time.time * inSpeedPerSec, 1.0f);
        Rect newRect = inImage.uvRect;
        newRect.x = newX;
        inImage.uvRect = newRect;
    }

    void Update()
    {
        ScrollImage(TerrainImage, 0.25f);
    }

    private void ShowGround()
    {
        eGroundType groundType = eGroundType.one;

        // Random.Range with int arguments excludes the upper bound, so the values 0 to 3 each pick
        // one of the four ground types with equal chance.
        switch (UnityEngine.Random.Range(0, 4))
        {
            case 0: groundType = eGroundType.one; break;
            case 1: groundType = eGroundType.two; break;
            case 2: groundType = eGroundType.three; break;
            case 3: groundType = eGroundType.four; break;
        }
        
        groundManager.Switch(groundType);

        // プレイヤの通信用のグローバルデータに保存しておく
        GlobalData.Instance.currentBGGround = groundType;
    }


    private IEnumerator GetJsonURLData() {
        WebRequestService webReq = SceneSingletonMonoBehaviour<WebRequestService>.Instance;
        GlobalData globalData = GlobalData.Instance;

        // マシンセレクト用のJsonの取得　全8体
        for (int i = 1; i <= 8; i++) {
            // 通常 例 Json/CharacterData0001.json
            string retstr = string.Format("http://gamedata.example/json/CharacterData{0:0000}.json", i);
            yield return webReq.GetJsonParams(retstr,
                retval => {
                    globalData.DebugJsonURLMachineParams[i] = retval;
                }
            );

            retstr = string.Format("http://gamedata.example/json/CharacterData{0:0000}.json", i + 1000);
            yield return webReq.GetJsonParams(retstr,
                retval => {
                    globalData.DebugJsonURLMachineParams[i + 1000] = retval;
                }
            );
        }

        string str = "http://gamedata.example/json/CameraData.json";
        yield return webReq.GetJsonParams(str,
            retval => {
                globalData.DebugJsonURLCameraParams = retval;
            }
        );

        // ギアパーツ0
        str = "http://gamedata.example/json/Gear0.json";
        yield return webReq.GetJsonParams(str,
            retval => {
                globalData.DebugJsonURLGear0Params = retval;
            }
        );

        // ギアパーツ3
        str = "http://gamedata.example/json/Gear3.json";
        yield return webReq.GetJsonParams(str,
            retval => {
                globalData.DebugJsonURLGear3Params = retval;
            }
        );

        // ギアパーツ5
        str = "http://gamedata.example/json/Gear5.json";
        yield return webReq.GetJsonParams(str,
            retval => {
                globalData.DebugJsonURLGear5Params = retval;
            }
        );

        // 地形の加速度補正
        str = "http://gamedata.example/json/GearChisouPenalty.json";
        yield return webReq.GetJsonParams(str,
            retval => {
                globalData.DebugJsonURLGearAccelTerrainAdjParams = retval;
            }
        );

        str = "http://gamedata.example/json/GearSpeedPenalty.json";
        yield return webReq.GetJsonParams(str,
            retval => {
                globalData.DebugJsonURLGearAccelSpeedAdjParams = retval;
            }
        );

        yield break;
    }

    /// <summary>
    /// Follows the same fade-and-wait sequence as the player menu scene and always loads the Player
    /// scene at the end.
    /// </summary>
    private IEnumerator TitleSequene()
    {
        SoundManager.Instance.PlayBGM(eBGM.ID001_Home, true);

        // 地面の生成
        ShowGround();

        currentState = State.FadeIn;

        yield return StartCoroutine(FadeOut(FadeImage));

        //操作待ち
        currentState = State.Wait;

        while (currentState == State.Wait)
        {
            yield return null;
        }

        yield return StartCoroutine(FadeIn(FadeImage));

        SceneManagerWrapper.LoadScene((int)eSceneID.Player);
    }

    private void SetBGAlpha(Image inImage, float inAlpha)
    {
        inImage.color = new Color(inImage.color.r, inImage.color.g, inImage.color.b, inAlpha);
    }

    private IEnumerator FadeIn(Image inImage)
    {
        while (currentAlpha < 1.0f)
        {
            SetBGAlpha(inImage, currentAlpha);

            currentAlpha = Mathf.Min(currentAlpha + fadeSpeed * Time.deltaTime, 1f);

            yield return null;
        }

        SetBGAlpha(inImage, 1.0f);

        yield break;
    }

    private IEnumerator FadeOut(Image inImage)
    {
        while (currentAlpha > 0.0f)
        {
            SetBGAlpha(inImage, currentAlpha);

            currentAlpha = Mathf.Max(currentAlpha - fadeSpeed * Time.deltaTime, 0f);

            yield return null;
        }

        SetBGAlpha(inImage, 0.0f);

        yield break;
    }

    public void OnTouch(BaseEventData inData)
    {
        // During the opening fade a tap zeroes currentAlpha, so FadeOut ends at its next check and
        // no sound plays. Any later tap plays the touch sound and starts the closing fade.
        if (currentState == State.FadeIn)
        {
            currentAlpha = 0;

            return;
        }

        SoundManager.Instance.PlaySE(eSoundEffect.ID002_Touch, false);

        currentState = State.FadeOut;
    }

    public void OnTouchDebug(BaseEventData inData) {
    }
}
