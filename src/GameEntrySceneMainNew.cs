/*
 * Runs the entry scene in three steps, moving from course selection to machine selection to an
 * online waiting room. Start marks the local player's "s" room parameter as ready, fills the
 * dropdowns and starts TitleSequene. That coroutine fades the overlay away, picks the first menu
 * and then waits in State.Wait until StartCountdown sets FadeOut, after which it fades to black,
 * destroys the local preview character and loads nextScene. Networked characters are tracked in
 * addedCharacters through the onAdded and onRemoved callbacks, and arrageCharactersInfo lays them
 * out for the current menu. A countdown starts once every other player is ready and the room is
 * closed, or straight after the fade in free battle.
 */
using MiniJSON;
using MonobitEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GameEntrySceneMainNew : PlayerAndGameEntrySceneBase
{
    [SerializeField]
    private Canvas mainCanvas;
    [SerializeField]
    private Image FadeImage;
    [SerializeField]
    private UITexture TerrainTexture;

    [SerializeField]
    private GroundManager groundManager;

    [SerializeField]
    private GameObject OnlineRoomBGImage;

    [SerializeField]
    private GameObject courseSelectMenu;
    [SerializeField]
    private GameObject machineSelectMenu;
    [SerializeField]
    private GameObject onlineRoomMenu;
    [SerializeField]
    private GameObject machineSelectBackButton;
    [SerializeField]
    private GameObject onlineRoomStartButton;
    [SerializeField]
    private Dropdown DD_CouseSelect;
    [SerializeField]
    private Dropdown DD_MachineSelect;
    [SerializeField]
    private Text TXT_MachineParams1;
    [SerializeField]
    private Text TXT_MachineParams2;
    [SerializeField]
    private GameObject courseSelectTab;

    [SerializeField]
    private GameObject BGScroll;

    [SerializeField]
    private GameObject countdownTimer;

    [SerializeField]
    private DebugSetting debugSettingComponent;

    bool isGameStarting = false;

    enum State
    {
        Init,
        FadeIn,
        Wait,
        FadeOut,

    }

    enum Menu
    {
        CourseSelect,
        MachineSelect,
        OnlineRoom,

    }

    /// <summary>
    /// Shared by FadeIn and FadeOut, so each fade continues from the alpha the other left; it
    /// starts at 1, meaning fully opaque.
    /// </summary>
    private float currentAlpha = 1.0f;
    private float fadeSpeed = 1.0f;
    /// <summary>
    /// Changed to the Game scene only when the countdown finishes; otherwise the Select scene.
    /// </summary>
    private int nextScene = (int)eSceneID.Select;

    private List<GameEntryCharacter> addedCharacters = new List<GameEntryCharacter>();
    private GameEntryCharacter entryCharaPrefab;
    private GameObject lastGameEntryCharacter;

    [SerializeField]
    private UI.UIWaitingRoomController uiWaitingRoomController;

    private Coroutine countdownCoroutine;

    private State currentState;
    private Menu currentMenu;

    private List<GameObject> onlineRoomOffElements = new List<GameObject>();
    private List<GameObject> onlineRoomOnElements = new List<GameObject>();

    void Start()
    {
        CheckPrerequisite();
        SetupCourseSelectDropdown();
        SetupMachineSelectDropdown();

        onlineRoomOffElements.Add(this.TerrainTexture.gameObject);
        onlineRoomOffElements.Add(this.groundManager.gameObject);
        onlineRoomOffElements.Add(this.BGScroll);
        onlineRoomOnElements.Add(this.OnlineRoomBGImage.gameObject);
        countdownTimer.SetActive(false);

        mainCanvas.planeDistance = 4;

        if (NetworkService.isConnect)
        {
            // Every player publishes status "s"; IsAllPlayerReady on the other clients compares it
            // with PlayerStatus.og.
            Hashtable customProps = new Hashtable() { ["s"] = PlayerStatus.og.ToString() };
            MonobitNetwork.SetPlayerCustomParameters(customProps);

            // Only the host of a normal room may pick a course or start, so guests and free-battle
            // players lose the start button and course tab.
            if (MonobitNetwork.isHost == false || GlobalData.Instance.isFreeBattle == true)
            {
                onlineRoomStartButton.SetActive(false);
                courseSelectTab.SetActive(false);
            }            
        }
        StartCoroutine(TitleSequene());

    }

    private void OnDestroy()
    {
        // static フィールドは破棄しないと曖昧な参照例外の原因となる
        GameEntryCharacter.onAdded = null;
        GameEntryCharacter.onRemoved = null;
    }

    private void SetupCourseSelectDropdown()
    {
        // ドロップダウンメニューにコースを追加
        this.DD_CouseSelect.ClearOptions();
        List<string> cousrItems = new List<string>();
        // For example, six MapModels give three entries taken from indexes 0, 2 and 4.
        foreach(MapModel model in this.debugSettingComponent.MapModels.Where((m, i) => i % 2 == 0))
        {
            // One entry per course (every other MapModel), and that index is what gets doubled
            // into the course id.
            cousrItems.Add(model.terrainAndMapObjectsNumber.ToString());
        }

        this.DD_CouseSelect.AddOptions(cousrItems);
        this.DD_CouseSelect.value = 0;
    }
    
    private void SetupMachineSelectDropdown()
    {
        // ドロップダウンメニューに機体を追加
        this.DD_MachineSelect.ClearOptions();
        GlobalData globalData = GlobalData.Instance;
        List<string> machineItems = new List<string>();
        // Machine ids run from 1 to 8, so dropdown value v means machine v+1; a non-empty debug
        // JSON overrides the file, for example Json/CharacterData0003.json for id 3.
        for (int i = 1; i <= 8; i++)
        {
        
            CharacterModel model;
            if (globalData.DebugJsonURLMachineParams.ContainsKey(i) && !string.IsNullOrEmpty(globalData.DebugJsonURLMachineParams[i]))
            {
                model = JsonUtility.FromJson<CharacterModel>(GlobalData.Instance.DebugJsonURLMachineParams[i]);
            }
            else
            {
                model = JsonUtilityWrapper.LoadFromJson<CharacterModel>(string.Format("Json/CharacterData{0:0000}.json", i));
            }
            machineItems.Add("No." + i + ":" + model.description);
        }

        this.DD_MachineSelect.AddOptions(machineItems);
        this.DD_MachineSelect.value = 0;
    }

    private void CheckPrerequisite()
    {
    }

    void ScrollImage(UITexture inImage, float inSpeedPerSec)
    {
        // Mathf.Repeat wraps into [0,1): at time 7.5 s and speed 0.2 the offset is 1.5, which
        // becomes 0.5, so the texture scrolls endlessly.
        var x1 = Mathf.Repeat(Time.time * inSpeedPerSec, 1);
        var uvRect = inImage.uvRect;
        uvRect.x = x1;
        inImage.uvRect = uvRect;
    }

    void Update()
    {
        // Without a room there is nobody to wait for.
        if(MonobitNetwork.room == null)
        {
            return;
        }

        // The flag is set before the coroutine starts, so this fires once; any free-battle
        // countdown is replaced. Because the flag is already true, StartCountdown then uses
        // CountDownTime and skips publishing.
        if (IsAllPlayerReady() && MonobitNetwork.room.open == false && isGameStarting == false)
        {
            isGameStarting = true;
            if (countdownCoroutine != null)
            {
                StopCoroutine(countdownCoroutine);
            }

            countdownCoroutine = StartCoroutine(StartCountdown());

        }
    }


    private bool IsAllPlayerReady()
    {
        // Offline there is no one to wait for, so this reports false and no countdown can start.
        if (NetworkService.isConnect == false || MonobitNetwork.inRoom == false)
        {
            return false;
        }

        bool isAllReady = true;

        // Only other players are checked, so a player alone in the room counts as all ready; a
        // missing or different status fails.
        foreach (MonobitEngine.MonobitPlayer p in MonobitNetwork.otherPlayersList)
        {
            if (p.customParameters["s"] != null)
            {
                if ((string)p.customParameters["s"] == PlayerStatus.og.ToString())
                {
                    continue;
                }
            }

            isAllReady = false;
            break;
        }

        return isAllReady;
    }

    private IEnumerator StartCountdown()
    {
        countdownTimer.SetActive(true);
        float countdown_time = MySetting.CountDownTime;

        // フリーバトル時は部屋入室から30秒でゲーム開始
        if (GlobalData.Instance.isFreeBattle == true && this.isGameStarting == false)
        {
            countdown_time = MySetting.CountDownTime_FreeBattle;

            // カスタムパラメータにタイムが設定されていたらその時間まではタイマーを切り上げ
            if (NetworkService.isConnect && MonobitNetwork.inRoom && !MonobitNetwork.isHost)
            {
                if (MonobitNetwork.room.customParameters["t"] != null)
                {
                    // TryParse writes 0 to countdown_time when it fails, so the default is put
                    // back instead.
                    if (float.TryParse(MonobitNetwork.room.customParameters["t"].ToString(), out countdown_time) == false)
                    {
                        countdown_time = MySetting.CountDownTime_FreeBattle;
                    }
                }
            }
        }


        // With 5 seconds the display shows 5, 4, 3, 2, 1 and then 0; at 3 the host closes the
        // room.
        while (countdown_time > 0)
        {
            if (this.isGameStarting == false)
            {

                if (countdown_time <= 3)
                {
                    // Setting the flag here stops further publishing and keeps Update from
                    // starting a second countdown once the room closes.
                    this.isGameStarting = true;
                    if (NetworkService.isConnect && MonobitNetwork.isHost && MonobitNetwork.inRoom)
                    {
                        MonobitNetwork.room.open = false;
                    }
                }
                else if (MonobitNetwork.isHost)
                {
                    var param = new Hashtable();
                    param["t"] = countdown_time.ToString();
                    // Until then the host republishes the remaining time and a random course every
                    // second, so each tick may offer a different course.
                    var randomCouses = MySetting.SelectableCouse.OrderBy((i) => System.Guid.NewGuid()).Take(1).ToArray();
                    param["rc"] = randomCouses[0];
                    MonobitNetwork.room.SetCustomParameters(param);
                }
            }

            this.uiWaitingRoomController.SetCountdownTime(countdown_time);
            yield return new WaitForSeconds(1f);

            // The step is whole seconds, so a published value such as 12.5 ends at 0.5 and the
            // loop stops without showing 0; the call after the loop shows 0 instead.
            countdown_time--;
        }

        this.uiWaitingRoomController.SetCountdownTime(0);

        // Leaves the Wait loop in TitleSequene, which then fades out and loads the Game scene.
        this.currentState = State.FadeOut;
        this.nextScene = (int)eSceneID.Game;
        this.countdownCoroutine = null;

        yield break;
    }

    private void ShowGround()
    {
        this.groundManager.Switch(GlobalData.Instance.currentBGGround);
    }

    private void ShowMenu(Menu inMenu)
    {
        // All menus and online-room elements are reset first, so exactly one menu is left visible.
        this.courseSelectMenu.SetActive(false);
        this.machineSelectMenu.SetActive(false);
        this.onlineRoomMenu.SetActive(false);
        this.OnlineRoomActive(false);
        switch (inMenu)
        {
            case Menu.CourseSelect:
                if(this.lastGameEntryCharacter != null)
                {
                    lastGameEntryCharacter.gameObject.SetActive(false);
                }
                courseSelectMenu.SetActive(true);
                break;
            case Menu.MachineSelect:
                if (this.lastGameEntryCharacter != null)
                {
                    lastGameEntryCharacter.gameObject.SetActive(true);
                }
                machineSelectMenu.SetActive(true);
                break;
            case Menu.OnlineRoom:
                onlineRoomMenu.SetActive(true);
                OnlineRoomActive(true);
                break;
            default:
                break;
        }

        currentMenu = inMenu;
        // Character visibility and layout depend on currentMenu, so the layout runs after it is
        // updated.
        this.arrageCharactersInfo();
    }

    private void FindExsitedChara()
    {
        GameEntryCharacter[] allCharacters = GameEntryCharacter.FindObjectsOfType<GameEntryCharacter>();
        // Picks up characters that already existed before the onAdded callback was registered;
        // Contains keeps entries unique.
        if (allCharacters.Length > this.addedCharacters.Count)
        {
            foreach(GameEntryCharacter chara in allCharacters)
            {
                if (this.addedCharacters.Contains(chara) == false)
                {
                    this.addedCharacters.Add(chara);
                }
            }
        }
    }

    //=========================
    //起動直後のシーケンス
    //=========================
    IEnumerator TitleSequene()
    {
        this.ShowGround();

        // Waits one frame so characters spawned on entering the scene exist before they are
        // searched for.
        yield return null;

        FindExsitedChara();

        this.PrepareMachineSelect();
        // && binds tighter than ||, so a connected guest or any free-battle player starts at
        // machine select, while the host and offline players start at course select.
        if (NetworkService.isConnect == true && MonobitNetwork.isHost == false || GlobalData.Instance.isFreeBattle == true)
        {
            this.ShowMenu(Menu.MachineSelect);
        }
        else
        {
            this.ShowMenu(Menu.CourseSelect);
        }
        

        currentState = State.FadeIn;
        // Lowers the overlay alpha from 1 to 0, revealing the scene in about one second at
        // fadeSpeed 1.
        yield return StartCoroutine(FadeOut(FadeImage));

        if (GlobalData.Instance.isFreeBattle == true && IsAllPlayerReady() == true)
        {
            this.countdownCoroutine = StartCoroutine(StartCountdown());
        }
        
        //押下待機
        currentState = State.Wait;
        // Ended only by StartCountdown setting State.FadeOut.
        while (currentState == State.Wait)
        {
            yield return null;
        }



        // Raises the overlay alpha back to 1 before the scene change.
        yield return StartCoroutine(FadeIn(FadeImage));

        if (this.lastGameEntryCharacter != null)
        {
            MonobitNetwork.Destroy(lastGameEntryCharacter);
        }

        SceneManagerWrapper.LoadScene(nextScene);
    }

    void SetBGAlpha(Image inImage, float inAlpha)
    {
        inImage.color = new Color(inImage.color.r, inImage.color.g, inImage.color.b, inAlpha);
    }

    private IEnumerator FadeIn(Image inImage)
    {
        while (currentAlpha < 1.0f)
        {
            SetBGAlpha(inImage, currentAlpha);
            // Clamped so the loop ends exactly at 1; at 60 fps and fadeSpeed 1 this takes about 60
            // frames.
            currentAlpha = Mathf.Min(currentAlpha + fadeSpeed * Time.deltaTime, 1f);
            yield return null;
        }

        SetBGAlpha(inImage, 1.0f);

        yield break;
    }

    private IEnumerator FadeOut(Image inImage)
    {
        while (currentAlpha > 0f)
        {
            SetBGAlpha(inImage, currentAlpha);
            currentAlpha = Mathf.Max(currentAlpha - fadeSpeed * Time.deltaTime, 0.0f);
            yield return null;
        }

        SetBGAlpha(inImage, 0.0f);

        yield break;
    }

    //=========================
    //コースセレクト画面
    //=========================
    void PrepareMachineSelect()
    {
        //一個前の機体を削除
        //生成
        CreateMachineSelectModel();
        this.OnValueChanged_MachineSelect(this.DD_MachineSelect);
    }

    public void OnTouch_CourseSelectDecide()
    {
        Debug.Log("SelectedCourse: " + this.DD_CouseSelect.value);
        // Dropdown index 1 becomes course id 2, which selects the long distance; every other id
        // uses the short one.
        GlobalData.Instance.CurrentSelectCourse = this.DD_CouseSelect.value * 2;



        if (GlobalData.Instance.CurrentSelectCourse == 2)
        {
            GlobalData.Instance.GoalDistance = MySetting.LongCourseDistance;
        }
        else
        {
            GlobalData.Instance.GoalDistance = MySetting.ShortCourseDistance;
        }
                      

        // Publishes the choice as "rc" so the other clients in the room can read it.
        if (MonobitNetwork.isConnect && MonobitNetwork.inRoom)
        {
            var param = new Hashtable();
            param["rc"] = GlobalData.Instance.CurrentSelectCourse;

            MonobitNetwork.room.SetCustomParameters(param);
        }
        // After the first call only the preview is rebuilt, because CreateMachineSelectModel
        // returns once the prefab is loaded.
        this.PrepareMachineSelect();
        this.ShowMenu(Menu.MachineSelect);
    }

    private void CreateMachineSelectModel()
    {
        // The loaded prefab doubles as a once-only guard, so the callbacks are registered a single
        // time.
        if (this.entryCharaPrefab != null)
        {
            return;
        }

        GlobalData.Instance.machineId = MySetting.DefaultMachineID;

        GameEntryCharacter.onAdded = (chara) =>
        {
            this.addedCharacters.Add(chara);
            this.arrageCharactersInfo();
        };
        GameEntryCharacter.onRemoved = (chara) =>
        {
            this.addedCharacters.Remove(chara);
            this.arrageCharactersInfo();
        };

        entryCharaPrefab = ResourcesWrapper.Load<GameEntryCharacter>("Prefabs/Machines/GameEntryCharacter");

        // Puts the dropdown on the default machine and spawns its preview.
        OnTouch_MachineButton(GlobalData.Instance.machineId);
    }

    public void OnTouch_MachineSelectDecide()
    {
        // Dropdown value 0 maps to machine id 1.
        int index = this.DD_MachineSelect.value + 1;
        GlobalData.Instance.machineId = index;
        this.ShowMenu(Menu.OnlineRoom);
    }
    public void OnTouch_MachineSelectBack()
    {
        this.ShowMenu(Menu.CourseSelect);
    }

    public void OnTouch_Back()
    {
        this.ShowMenu(Menu.CourseSelect);
    }

    public void OnTouch_BackToMyRoom()
    {
        SceneSingletonMonobitBehaviour<NetworkService>.Instance.LeaveRoom(null);
        // Leaves the room before loading the Player scene.
        SceneManagerWrapper.LoadScene((int)eSceneID.Player);
    }

    public void OnTouch_OnlineRoomBack()
    {
        this.ShowMenu(Menu.MachineSelect);
    }

    public void OnValueChanged_MachineSelect(Dropdown i_Dropdown)
    {
        //セレクトが変わるたびにモデルを生成する
        int index = i_Dropdown.value + 1;
        GlobalData.Instance.machineId = index;
        
        // Only one preview exists at a time; the previous networked object is destroyed before a
        // new one is created.
        if (this.lastGameEntryCharacter != null)
        {
            MonobitNetwork.Destroy(this.lastGameEntryCharacter);
        }

        object[] param = new object[] { GlobalData.Instance.machineId, GlobalData.Instance.PlayerName };
        this.lastGameEntryCharacter = MonobitNetwork.Instantiate(
            path: "Prefabs/Machines/GameEntryCharacter",
            position: this.ModelSelectCharaPos,
            rotation: Quaternion.identity,
            group: 0,
            instantiationData: param);

        //ステータス取得して表示


        CharacterModel model;
        GlobalData globalData = GlobalData.Instance;
        // The stats come from the same debug-JSON-or-file source that filled the dropdown, so the
        // text matches the listed machine.
        if (globalData.DebugJsonURLMachineParams.ContainsKey(index) && !string.IsNullOrEmpty(globalData.DebugJsonURLMachineParams[index]))
        {
            model = JsonUtility.FromJson<CharacterModel>(globalData.DebugJsonURLMachineParams[index]);
        }
        else
        {
            model = JsonUtilityWrapper.LoadFromJson<CharacterModel>(string.Format("Json/CharacterData{0:0000}.json", index));
        }

        string text = string.Format("ギア:{0}\n防御力:{1}\nスタミナ:{2}\n攻撃力:{3}\nHP:{4}\nエンジン:{5}\n",
            model.gearTypeEnum.ToString(),
            model.defence,
            model.stamina,
            model.attack,
            model.maxHP,
            model.engineTypeEnum.ToString());
      
        this.TXT_MachineParams1.text = text;

        var actorModel = model.actorModel;
        text = string.Format("最大速度:{0}\n加速度:{1}\n旋回速度:{2}\n最大角度:{3}\nスライド最大補正値:{4}\n",
            actorModel.pureMeterPerSecond,
            actorModel.acceleration,
            actorModel.turningDegreePerSecond,
            actorModel.gripMaxDegree,
            actorModel.driveYMax);

        this.TXT_MachineParams2.text = text;
    }

    private void arrageCharactersInfo()
    {
        //切断してまだあつかっているオブジェクトを参考してを排除
        for (int i = this.addedCharacters.Count - 1; i >= 0; i--)
        {
            GameEntryCharacter chara = this.addedCharacters[i];
            if (chara == null || chara.gameObject == null)
            {
                this.addedCharacters.RemoveAt(i);
            }
        }

        for (int i = 0; i < this.addedCharacters.Count; i++)
        {
            GameEntryCharacter character = this.addedCharacters[i];

            if (this.currentMenu == Menu.OnlineRoom)
            {
                character.gameObject.SetActive(true);
                // A grid of four per row: index 5 goes to column 1, row 1, so it sits at (54, 115,
                // 0).
                character.gameObject.transform.position = new Vector3(43 + 11 * (i % 4), 127 - 12 * (i / 4), 0);
                character.gameObject.transform.localScale = new Vector3(1, 1, 1);
            }
            else if (this.currentMenu == Menu.MachineSelect)
            {
                // In machine select only the local player's own character is shown, at double
                // scale.
                if (character.monobitView == null || character.monobitView.isMine == false)
                {
                    character.gameObject.SetActive(false);
                }
                else
                {
                    character.gameObject.SetActive(true);
                    character.gameObject.transform.localScale = new Vector3(2, 2, 2);
                }
            }
            else
            {
                character.gameObject.SetActive(false);
            }

            if (character.gameObject.activeSelf == true)
            {
                GameObject charaFbxObj = character.fbxObj;
                if (charaFbxObj != null)
                {
                    Animator anim = charaFbxObj.GetComponent<Animator>();
                    if (anim != null)
                    {
                        anim.CrossFade("idle", 0);
                    }
                }

                //モデルとチャット文字の位置調整
                AdjustGameEntryCharacter(character);
            }

            // Names are set by list index even for hidden characters, and the loop below clears
            // the remaining slots up to MaxPlayerCount.
            this.uiWaitingRoomController.SetPlayerName(i, character.name);
        }

        for (int i = this.addedCharacters.Count; i < MySetting.MaxPlayerCount; i++)
        {
            this.uiWaitingRoomController.RemovePlayerName(i);
        }
    }

    private void OnlineRoomActive(bool i_Active)
    {
        if (i_Active == true)
        {
            // 通常条件時はオフにして
            foreach (GameObject o in onlineRoomOffElements)
            {
                o.SetActive(false);
            }

            // ルームでの条件表示時はオンにして
            foreach (GameObject o in onlineRoomOnElements)
            {
                o.SetActive(true);
            }
        }
        else
        {
            foreach (GameObject o in onlineRoomOffElements)
            {
                o.SetActive(true);
            }
            
            foreach (GameObject o in onlineRoomOnElements)
            {
                o.SetActive(false);
            }

            // When leaving the room view, other players' characters are hidden and the local one
            // is moved back to the preview spot.
            foreach (GameEntryCharacter chara in this.addedCharacters)
            {
                if (chara.monobitView.isMine == false)
                {
                    chara.gameObject.SetActive(false);
                }
                else
                {
                    chara.transform.position = this.ModelSelectCharaPos;
                }
            }


        }
    }

    public void OnTouch_OnlineRoomStart()
    {
        // Update starts the countdown on a later frame, once all players report ready.
        MonobitNetwork.room.open = false;
    }

    public void OnTouch_MachineSelectTab()
    {
        this.OnTouch_CourseSelectDecide();
    }

    public void OnTouch_MachineButton(int inMachineID)
    {
        this.DD_MachineSelect.value = inMachineID - 1;
        this.OnValueChanged_MachineSelect(this.DD_MachineSelect);
    }

    public void OnTouch_CouseSelectTab()
    {
        this.OnTouch_MachineSelectBack();
    }

    public void OnTouch_CourseButton(int inCourseID)        
    {
        Debug.Log("SelectedCourse: " + inCourseID);
        this.DD_CouseSelect.value = inCourseID;
        // Same doubling as the decide button, but the goal distance and the visible menu stay
        // unchanged.
        GlobalData.Instance.CurrentSelectCourse = this.DD_CouseSelect.value * 2;
        if (MonobitNetwork.isConnect && MonobitNetwork.inRoom)
        {
            var param = new Hashtable();
            param["rc"] = GlobalData.Instance.CurrentSelectCourse;
            MonobitNetwork.room.SetCustomParameters(param);
        }
    }
}
