/*
 * Drives the menu scene that follows the title: on start it fills the course and machine
 * dropdowns, shows the life counter, starts the home music if none is playing, and runs a
 * coroutine that shows the ground, opens either the first-play or the root menu, fades the cover
 * image away and then waits. Touch handlers switch panels through ShowMenu, write choices into
 * GlobalData, or set currentState to FadeOut with a nextScene id, which ends that wait so the
 * cover fades back in and that scene loads. Online buttons connect through NetworkService and then
 * create, join, or join-or-create a room, with isLock turning away repeated taps until the connect
 * callback arrives. A machine preview model is spawned for machine select and tracked in
 * lastGameEntryCharacter, so later menus can hide, show or destroy it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MonobitEngine;
using UnityEngine;
using UnityEngine.UI;
using UI;

public class PlayerSceneMainNew : PlayerAndGameEntrySceneBase {
    /// <summary>
    /// Phase of the scene sequence. Only FadeIn, Wait and FadeOut are assigned in this class, and
    /// most navigation handlers check for FadeIn so that a tap skips the opening fade instead of
    /// acting.
    /// </summary>
    private enum State {
        Init,
        FadeIn,
        Wait,
        FadeOut,
    }

    /// <summary>
    /// Panels that ShowMenu switches between. Each value activates exactly one panel object, and
    /// the value also decides whether the header and the scrolling ground are visible.
    /// </summary>
    private enum Menu {
        Root,
        CreateRoom,
        JoinRoom,
        CourseSelect,
        MachineSelect,
        FirstPlay,
        Tutorial,
    }

    [SerializeField] private Image      FadeImage;
    [SerializeField] private UITexture  TerrainTexture;
    [SerializeField] private GroundManager groundManager;

    [SerializeField] private GameObject scrollGround;

    [SerializeField] private GameObject rootMenu;
    [SerializeField] private GameObject createRoomMenu;
    [SerializeField] private GameObject joinRoomMenu;
    [SerializeField] private GameObject courseSelectMenu;
    [SerializeField] private GameObject machineSelectMenu;
    [SerializeField] private GameObject firstPlayMenu;

    /// <summary>
    /// Shown when the tutorial menu opens and hidden by OnTouch_OpenBetaNotice; ShowMenu also works
    /// when it is unassigned.
    /// </summary>
    [SerializeField] private GameObject openBetaNotice;

    // CreateRoom
    [SerializeField] private InputField IF_CreateRoomName;
    [SerializeField] private InputField IF_CreateRoomPassword;
    /// <summary>
    /// CreateRoom and OnTouch_JoinRoom read the submitted room name and password from these labels,
    /// not from the InputFields.
    /// </summary>
    [SerializeField] private UILabel    L_CreateRoomName;
    [SerializeField] private UILabel    L_CreateRoomPassword;

    // JoinRoom
    [SerializeField] private InputField IF_JoinRoomName;
    [SerializeField] private InputField IF_JoinRoomPassword;
    [SerializeField] private UILabel    L_JoinRoomName;
    [SerializeField] private UILabel    L_JoinRoomPassword;

    // PlayerName
    [SerializeField] private InputField IF_PlayerName;
    [SerializeField] private UILabel    L_PlayerName;

    // CourseSelect
    [SerializeField] private Dropdown DD_CouseSelect;

    // MachineSelect
    [SerializeField] private Dropdown DD_MachineSelect;
    [SerializeField] private Text TXT_MachineParams1;
    [SerializeField] private Text TXT_MachineParams2;

    [SerializeField] private Text TXT_Life;

    /// <summary>
    /// Its close callback adds one life. The callback is registered in SetupLife and cleared in
    /// OnDisable.
    /// </summary>
    [SerializeField] private TestBanner interstitialScript;
    [SerializeField] private DebugSetting debugSettingComponent;

    [SerializeField] private UIHeaderMenuController uiHeader;
    [SerializeField] private UITutorialController   uiTutorial;

    /// <summary>
    /// Starts at Init, the enum default. TitleSequene moves it to FadeIn and then to Wait, and any
    /// handler that sets FadeOut ends the wait loop.
    /// </summary>
    private State   currentState;
    /// <summary>
    /// Alpha of FadeImage, shared by both fade coroutines. It starts at 1 so the screen begins
    /// fully covered, and handlers set it to 0 during FadeIn to end the fade on the next frame.
    /// </summary>
    private float   currentAlpha = 1.0f;
    /// <summary>
    /// Alpha change per second, so a full fade from 1 to 0 or back takes about one second.
    /// </summary>
    private float   fadeSpeed = 1f;

    /// <summary>
    /// Scene id loaded after the closing fade. It defaults to Select and is overwritten by every
    /// handler that sets FadeOut.
    /// </summary>
    private int     nextScene = (int)eSceneID.Select;

    /// <summary>
    /// Set while a room request is being prepared, so repeated taps return early. It is cleared on
    /// every validation exit and in the Connect callback.
    /// </summary>
    private bool isLock;

    /// <summary>
    /// Loaded in CreateMachineSelectModel. OnValueChanged_MachineSelect instantiates it, so the
    /// machine-select setup must run before that handler.
    /// </summary>
    private GameEntryCharacter entryCharaPrefab;
    /// <summary>
    /// The preview model currently shown, set by the GameEntryCharacter.onAdded callback. ShowMenu
    /// and OnTouch_BackToTitle hide, show or destroy it.
    /// </summary>
    private GameEntryCharacter lastGameEntryCharacter;

    // Use this for initialization
    void Start () {
        CheckPrerequisite();
        SetupCourseSelectDropdown();
        SetupMachineSelectDropdown();
        SetupLife();
        SetupUICallback();

        // Music that is already playing is left alone, so the track is not restarted.
        if (!SoundManager.Instance.IsPlayingBGM())
        {
            SoundManager.Instance.PlayBGM(eBGM.ID001_Home, true);
        }
        StartCoroutine(TitleSequene());
    }

    /// <summary>
    /// Saves life + 1 through SaveLife and then refreshes the label. It runs each time an
    /// interstitial closes.
    /// </summary>
    private void AddLife() {
        GlobalData.Instance.SaveLife(GlobalData.Instance.life + 1);
        UpdateLife();
    }

    private void SetupLife() {
        interstitialScript.SetOnCloseInterstitialCallback(AddLife);
        UpdateLife();
    }

    private void UpdateLife() {
        TXT_Life.text = "LIFE:" + GlobalData.Instance.life;
    }

    /// <summary>
    /// Options are the terrainAndMapObjectsNumber of the first MapModel of each course (each
    /// course spans two entries), so dropdown index i is course i * 2.
    /// </summary>
    private void SetupCourseSelectDropdown() {
        DD_CouseSelect.ClearOptions();
        List<string> list = new List<string>();
        MapModel map;
        MapModel[] maps = debugSettingComponent.MapModels;
        // With five MapModels the loop reads indices 0, 2 and 4 and gives three options. An odd
        // trailing entry still gets its own option.
        for (int i = 0; i < maps.Length; i += 2) {
            map = maps[i];
            list.Add(map.terrainAndMapObjectsNumber.ToString());
        }
        DD_CouseSelect.AddOptions(list);
        DD_CouseSelect.value = 0;
    }

    /// <summary>
    /// Builds eight options, one for each machine id from 1 to 8, so dropdown index i is machine i
    /// + 1.
    /// </summary>
    private void SetupMachineSelectDropdown() {
        DD_MachineSelect.ClearOptions();
        var globalData = GlobalData.Instance;
        List<string> list = new List<string>();
        for (int i = 1; i <= 8; i++) {
            CharacterModel model;
            // A non-empty JSON string stored under the id in DebugJsonURLMachineParams takes
            // precedence over the bundled file, whose number is zero-padded to four digits: id 3
            // reads Json/CharacterData0003.json.
            if (globalData.DebugJsonURLMachineParams.ContainsKey(i) && !string.IsNullOrEmpty(globalData.DebugJsonURLMachineParams[i])) {
                model = JsonUtility.FromJson<CharacterModel>(globalData.DebugJsonURLMachineParams[i]);
            } else {
                model = JsonUtilityWrapper.LoadFromJson<CharacterModel>(string.Format("Json/CharacterData{0:0000}.json", i));
            }

            // Each option reads "No.3:" followed by the model's description.
            list.Add("No." + i + ":" + model.description);
        }
        DD_MachineSelect.AddOptions(list);
        DD_MachineSelect.value = 0;
    }

    private void SetupUICallback() {
        // Both skipping and finishing the tutorial return to the root menu. OnDisable removes
        // these listeners.
        uiTutorial.onClickSkip.AddListener(OnSkipOrEndTutorial);
        uiTutorial.onEndTutorial.AddListener(OnSkipOrEndTutorial);
    }

    private void CheckPrerequisite()
    {
    }

    private void ScrollImage(UITexture inImage, float inSpeedPerSec)
    {
        // Mathf.Repeat wraps the horizontal UV offset into [0, 1). At 0.25 per second the texture
        // scrolls one full width every four seconds; at 5 s the offset is 1.25 wrapped to 0.25.
        float newX = Mathf.Repeat(Time.time * inSpeedPerSec, 1f);
        Rect newRect = inImage.uvRect;
        newRect.x = newX;
        inImage.uvRect = newRect;
    }

    private void Update()
    {
        ScrollImage(TerrainTexture, 0.25f);
    }

    private void ShowGround()
    {
        // Reuses the ground type stored in GlobalData, which TitleSceneMain.ShowGround picks at
        // random, so the background matches the title scene.
        groundManager.Switch(GlobalData.Instance.currentBGGround);
    }

    private void ShowMenu(Menu inMenu)
    {
        // Only the panel for inMenu stays active. The header shows only for Root, CreateRoom and
        // JoinRoom, and the scrolling ground for every menu except the tutorial.
        rootMenu.SetActive(inMenu == Menu.Root);
        createRoomMenu.SetActive(inMenu == Menu.CreateRoom);
        joinRoomMenu.SetActive(inMenu == Menu.JoinRoom);
        courseSelectMenu.SetActive(inMenu == Menu.CourseSelect);
        machineSelectMenu.SetActive(inMenu == Menu.MachineSelect);
        firstPlayMenu.SetActive(inMenu == Menu.FirstPlay);
        uiTutorial.gameObject.SetActive(inMenu == Menu.Tutorial);
        uiHeader.gameObject.SetActive(inMenu != Menu.FirstPlay && inMenu != Menu.Tutorial && inMenu != Menu.CourseSelect && inMenu != Menu.MachineSelect);
        scrollGround.SetActive(inMenu != Menu.Tutorial);
        // Then adjusts the preview model: Root destroys it, CourseSelect hides it and
        // MachineSelect shows it again. Entering the tutorial opens the open beta notice.
        switch (inMenu) {
            case Menu.Root:
                {
                    // マシンモデル消去
                    if (null != lastGameEntryCharacter) {
                        GameObject.Destroy(lastGameEntryCharacter.gameObject);
                    }
                }
                break;

            case Menu.CourseSelect:
                {
                    // マシンモデル非表示
                    if (null != lastGameEntryCharacter) {
                        lastGameEntryCharacter.gameObject.SetActive(false);
                    }
                }
                break;

            case Menu.MachineSelect:
                {
                    // マシンモデル表示
                    if (null != lastGameEntryCharacter) {
                        lastGameEntryCharacter.gameObject.SetActive(true);
                    }
                }
                break;

            case Menu.Tutorial:
                {
                    if (null != openBetaNotice) {
                        openBetaNotice.SetActive(true);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Runs once from Start and owns the scene's lifetime. The handlers only change currentState
    /// and nextScene, and this coroutine performs the fades and the scene load.
    /// </summary>
    private IEnumerator TitleSequene()
    {
        // 地面を表示
        ShowGround();

        // one frame 遅らせるとUIの位置がずれない
        yield return null;

        // 初期メニューを表示
        if (SaveDataManager.Instance.IsFirstPlay()) {
            ShowMenu(Menu.FirstPlay);
        } else {
            ShowMenu(Menu.Root);
        }

        // フェードイン開始
        currentState = State.FadeIn;

        // FadeOut lowers the cover alpha from currentAlpha to 0 and reveals the menu. Meanwhile
        // the state reads FadeIn, which the handlers treat as a request to skip the fade.
        yield return StartCoroutine(FadeOut(FadeImage));

        // 操作待ち状態へ
        currentState = State.Wait;

        // Polls once per frame until a handler moves the state off Wait. The handlers in this
        // class set FadeOut for this.
        while (currentState == State.Wait)
        {
            yield return null;
        }

        // Brings the cover back to opaque before the scene change.
        yield return StartCoroutine(FadeIn(FadeImage));

        // 次のシーンへ
        SceneManagerWrapper.LoadScene(nextScene);
    }

    private void SetBGAlpha(Image inImage, float inAlpha)
    {
        // Keeps the image's RGB and replaces only the alpha.
        inImage.color = new Color(inImage.color.r, inImage.color.g, inImage.color.b, inAlpha);
    }

    private IEnumerator FadeIn(Image inImage)
    {
        // Writes the current alpha before stepping it up by fadeSpeed × frame time, clamped to 1.
        // From 0 at about 60 fps this takes roughly 60 frames; if the alpha is already 1 only the
        // final write runs.
        while (currentAlpha < 1f)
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
        // Mirrors FadeIn toward 0. A handler that zeroes currentAlpha makes this loop exit at its
        // next check, which is how a tap skips the opening fade.
        while (currentAlpha > 0f)
        {
            SetBGAlpha(inImage, currentAlpha);

            currentAlpha = Mathf.Max(currentAlpha - fadeSpeed * Time.deltaTime, 0f);

            yield return null;
        }

        SetBGAlpha(inImage, 0.0f);

        yield break;
    }

    public void OnTouch_OldMenu()
    {
        // A tap during the opening fade only finishes that fade. A later tap leaves for the Select
        // scene.
        if (currentState == State.FadeIn)
        {
            currentAlpha = 0;

            return;
        }

        currentState = State.FadeOut;

        nextScene = (int)eSceneID.Select;
    }

    public void OnTouch_BackToTitle()
    {
        if (currentState == State.FadeIn)
        {
            currentAlpha = 0;

            return;
        }

        // マシンモデル削除
        if (null != lastGameEntryCharacter) {
            GameObject.Destroy(lastGameEntryCharacter.gameObject);
        }

        currentState = State.FadeOut;

        nextScene = (int)eSceneID.Title;
    }

    public void OnTouch_Offline()
    {
        if (currentState == State.FadeIn)
        {
            currentAlpha = 0;

            return;
        }

        // Offline play stays in this scene: it sets the single-play flag and opens course select
        // instead of fading out.
        GlobalData.Instance.isOfflineSinglePlayMode = true;

        ShowMenu(Menu.CourseSelect);
    }

    public void OnTouch_Option()
    {
        if (currentState == State.FadeIn)
        {
            currentAlpha = 0;

            return;
        }

        currentState = State.FadeOut;

        nextScene = (int)eSceneID.Option;
    }

    /// <summary>
    /// Unlike the navigation handlers, this one has no FadeIn guard and acts at once.
    /// </summary>
    public void OnTouch_Host() {
        GlobalData.Instance.isOfflineSinglePlayMode = false;
        ShowMenu(Menu.CreateRoom);
    }

    public void OnTouch_CreateRoom() {
        // Clears the free battle flag that OnTouch_FreeBattle may have set, so the normal room
        // path and the _FREE_ name check apply.
        GlobalData.Instance.isFreeBattle = false;
        CreateRoom(L_CreateRoomName.text, L_CreateRoomPassword.text);
    }
    
    /// <summary>
    /// Validates the name and connects. It then creates the named room or, in free battle, joins an
    /// open _FREE_ room or creates one. Success loads the PreLoad scene and each failure shows a
    /// debug window.
    /// </summary>
    private void CreateRoom(string inRoomName, string inPassword)
    {
        if (isLock) {
            return;
        }
        isLock = true;

        string roomName = inRoomName;
        string roomPassword = inPassword;

        // An empty name is only logged, and the lock is released so the user can try again.
        if (string.IsNullOrEmpty(roomName)) {
            Debug.Log("ルーム名を入力してください。");
            isLock = false;
            return;
        }
        // Outside free battle a name starting with "_FREE_" is refused, because free battle rooms
        // are found by that prefix.
        if (!GlobalData.Instance.isFreeBattle && roomName.StartsWith("_FREE_")) {
            Debug.Log("違うルーム名を入力してください。");
            isLock = false;
            return;
        }

        // Throws if a connection is already in a room, rather than creating a second one; the
        // lock is cleared first, so a later tap can try again.
        if (NetworkService.isConnect && MonobitNetwork.inRoom)
        {
            isLock = false;
            throw new UnityException("already in the room " + MonobitNetwork.room.name);
        }
        MonobitNetwork.playerName = GlobalData.Instance.PlayerName;
        NetworkService.Instance.Connect((isconnected) => 
        {
            // Released as soon as Connect reports back, whether or not it succeeded, and before
            // any room request is sent.
            isLock = false;

            // 接続エラー
            if (isconnected == false)
            {
                NetworkService.ShowDebugWindow(eDebugWindow.ConnectionFailed);
                return;
            }

            // Free battle ignores the typed name. It takes the first open room whose name starts
            // with _FREE_; otherwise it starts from _FREE_ and appends freeBattleRoomIndex for as
            // long as IsAvailableRoomName rejects the name.
            if (GlobalData.Instance.isFreeBattle) {
                string freeBattleRoomName = FindJoinableFreeBattleRoomName();
                if (freeBattleRoomName.IsNullOrEmpty()) {
                    freeBattleRoomName = "_FREE_";
                    int freeBattleRoomIndex = 0;
                    while (!IsAvailableRoomName(freeBattleRoomName)) {
                        freeBattleRoomName += freeBattleRoomIndex;
                    }
                }
                roomName = freeBattleRoomName;
                // Uses the same password argument; when called from OnTouch_FreeBattle that is the
                // fixed string _FREE_.
                NetworkService.Instance.JoinOrCreateRoom(roomName, roomPassword, (success) => {
                    Debug.Log($"FreeBattle: {roomName}");
                    // ルームの作成時イベント
                    if (success) {
                        // 画面遷移
                        SceneManagerWrapper.LoadScene((int)eSceneID.PreLoad);
                    } else {
                        NetworkService.ShowDebugWindow(eDebugWindow.CreateRoomFailed);
                    }
                });
            } else {
                NetworkService.Instance.CreateRoom(roomName, roomPassword, (success) => 
                {
                    // ルームの作成時イベント
                    if (success)
                    {
                        // 画面遷移
                        SceneManagerWrapper.LoadScene((int)eSceneID.PreLoad);
                    }
                    else
                    {
                        NetworkService.ShowDebugWindow(eDebugWindow.CreateRoomFailed);
                    }
                });
            }
        });
    }

    /// <summary>
    /// Returns the name of the first room in the GetRoomData array that is open and whose name
    /// starts with _FREE_, or null if there is none.
    /// </summary>
    private string FindJoinableFreeBattleRoomName() {
        string retval = null;
        RoomData[] datas = MonobitEngine.MonobitNetwork.GetRoomData();
        foreach (RoomData data in datas) {
            if (data.name.StartsWith("_FREE_") && data.open) {
                retval = data.name;
                break;
            }
        }

        return retval;
    }

    /// <summary>
    /// A name counts as available unless a room with exactly that name exists and is closed, so an
    /// open room of that name, or no room at all, gives true.
    /// </summary>
    private bool IsAvailableRoomName(string inRoomName) {
        bool retval = true;
        RoomData[] datas = MonobitEngine.MonobitNetwork.GetRoomData();
        foreach (RoomData data in datas) {
            if (data.name == inRoomName && !data.open) {
                retval = false;
                break;
            }
        }
        
        return retval;
    }

    public void OnTouch_Guest() {
        GlobalData.Instance.isOfflineSinglePlayMode = false;
        ShowMenu(Menu.JoinRoom);
    }

    /// <summary>
    /// Follows the same lock and validation flow as CreateRoom, but refuses only the exact name
    /// _FREE_, not every name that begins with it. After connecting it calls JoinRandomRoom with
    /// the typed name and password.
    /// </summary>
    public void OnTouch_JoinRoom() {
        if (isLock) {
            return;
        }
        isLock = true;

        // 入力された部屋名を格納
        string roomName = L_JoinRoomName.text;
        string roomPassword = L_JoinRoomPassword.text;

        // 空白判定など
        if (string.IsNullOrEmpty(roomName)) {
            Debug.Log("ルーム名を入力してください。");
            isLock = false;
            return;
        }
        if (roomName.Equals("_FREE_")) {
            Debug.Log("違うルーム名を入力してください。");
            isLock = false;
            return;
        }

        if (NetworkService.isConnect && MonobitNetwork.inRoom) {
            isLock = false;
            throw new UnityException("already in the room " + MonobitNetwork.room.name);
        }
        MonobitNetwork.playerName = GlobalData.Instance.PlayerName;
        NetworkService.Instance.Connect((isconnected) => {
            isLock = false;

            if (!isconnected) {
                NetworkService.ShowDebugWindow(eDebugWindow.ConnectionFailed);
                return;
            }

            NetworkService.Instance.JoinRandomRoom(roomName, roomPassword, (result) => {
                // 入室成功シーン遷移
                    if (result) {
                        SceneManagerWrapper.LoadScene((int)eSceneID.PreLoad);
                    } else {
                        // A failed join shows the same CreateRoomFailed window.
                        NetworkService.ShowDebugWindow(eDebugWindow.CreateRoomFailed);
                    }
                }
            );
        });
    }

    /// <summary>
    /// Setting the free battle flag before CreateRoom makes it skip the _FREE_ name check and
    /// choose the room name itself.
    /// </summary>
    public void OnTouch_FreeBattle() {
        GlobalData.Instance.isOfflineSinglePlayMode = false;
        GlobalData.Instance.isFreeBattle = true;
        CreateRoom("_FREE_", "_FREE_");
    }

    public void OnTouch_CourseSelectDecide()
    {
        Debug.Log("SelectedCourse: " + DD_CouseSelect.value);

        // The dropdown index maps back to the course's first MapModel index, so index 1 gives
        // course 2, the only value that selects the long goal distance.
        GlobalData.Instance.CurrentSelectCourse = DD_CouseSelect.value * 2;
        GlobalData.Instance.GoalDistance = GlobalData.Instance.CurrentSelectCourse == 2 ? MySetting.LongCourseDistance : MySetting.ShortCourseDistance;

        // CreateMachineSelectModel loads the prefab that OnValueChanged_MachineSelect
        // instantiates, so it has to run first.
        CreateMachineSelectModel();
        OnValueChanged_MachineSelect(DD_MachineSelect);

        // マシンセレクトへ
        ShowMenu(Menu.MachineSelect);
    }

    /// <summary>
    /// Saves the name from the label, redraws the header only when it is visible, and then opens
    /// the tutorial.
    /// </summary>
    public void OnTouch_PlayerName() {
        GlobalData.Instance.SavePlayerName(L_PlayerName.text);
        if (uiHeader.gameObject.activeSelf) {
            uiHeader.Redraw();
        }
        ShowMenu(Menu.Tutorial);
    }

    void CreateMachineSelectModel()
    {
        // Resets the machine to the default id, installs the onAdded callback, spawns one model,
        // and selects the default machine through OnTouch_MachineButton.
        GlobalData.Instance.machineId = MySetting.DefaultMachineID;

        // Each newly added character destroys the previous one, becomes lastGameEntryCharacter,
        // starts its idle animation with no blend, and is passed to AdjustGameEntryCharacter.
        GameEntryCharacter.onAdded = (chara) => {
            if (null != lastGameEntryCharacter) {
                GameObject.Destroy(lastGameEntryCharacter.gameObject);
            }
            lastGameEntryCharacter = chara;
            
            var anim = chara.fbxObj.GetComponent<Animator>();
            if (null != anim) {
                anim.CrossFade(@"idle", 0);
            }

            AdjustGameEntryCharacter(chara);
        };

        entryCharaPrefab = ResourcesWrapper.Load<GameEntryCharacter>("Prefabs/Machines/GameEntryCharacter");

        // Spawned at ModelSelectCharaPos and shown at twice its scale.
        GameEntryCharacter chara = Instantiate(entryCharaPrefab, ModelSelectCharaPos, Quaternion.identity);

        chara.gameObject.transform.localScale = new Vector3(2f, 2f, 2f);
        chara.gameObject.SetActive(true);

        // The default id becomes dropdown index id - 1, and selecting it refreshes the parameter
        // text.
        OnTouch_MachineButton(GlobalData.Instance.machineId);
    }

    public void OnTouch_Start()
    {
        OnTouch_MachineSelectDecide();
    }

    public void OnTouch_MachineSelectDecide()
    {
        // Dropdown index 0 is machine 1, matching the order used in SetupMachineSelectDropdown.
        int machineIndex = DD_MachineSelect.value + 1;

        Debug.Log("SelectedMachine: " + machineIndex);

        GlobalData.Instance.machineId = machineIndex;

        // ゲームスタート
        currentState = State.FadeOut;

        // With FadeOut set, TitleSequene's wait loop ends, and it fades the cover in and loads the
        // game scene.
        nextScene = (int)eSceneID.Game;
    }

    public void OnTouch_MachineSelectTab()
    {
        // Runs the course decision again with the dropdown's current value, which rebuilds the
        // preview model and shows machine select.
        OnTouch_CourseSelectDecide();
    }

    public void OnTouch_MachineButton(int inMachineID)
    {
        // Converts the 1-based machine id to the 0-based dropdown index (id 1 sets value 0) and
        // then refreshes the display explicitly.
        DD_MachineSelect.value = inMachineID - 1;
        OnValueChanged_MachineSelect(DD_MachineSelect);
    }

    public void OnTouch_CouseSelectTab()
    {
        OnTouch_MachineSelectBack();
    }

    /// <summary>
    /// Takes a dropdown index, not a MapModel index: inCourseID 1 stores course 2 with the long
    /// distance, and any other value the short one. No menu change happens here.
    /// </summary>
    public void OnTouch_CourseButton(int inCourseID)
    {
        Debug.Log("SelectedCourse: " + inCourseID);

        DD_CouseSelect.value = inCourseID;
        GlobalData.Instance.CurrentSelectCourse = DD_CouseSelect.value * 2;
        if (GlobalData.Instance.CurrentSelectCourse == 2) {
            // 距離が長い方
            GlobalData.Instance.GoalDistance = MySetting.LongCourseDistance;
        } else {
            // 距離が短い方
            GlobalData.Instance.GoalDistance = MySetting.ShortCourseDistance;
        }
    }

    public void OnTouch_MachineSelectBack()
    {
        ShowMenu(Menu.CourseSelect);
    }

    public void OnTouch_Back()
    {
        ShowMenu(Menu.Root);
    }

    /// <summary>
    /// Stores the 1-based machine id, spawns another preview model, and fills both parameter texts
    /// from the same debug-JSON-or-bundled-file lookup used to build the dropdown.
    /// </summary>
    public void OnValueChanged_MachineSelect(Dropdown i_Dropdown) {
        int value = i_Dropdown.value + 1;
        GlobalData.Instance.machineId = value;

        GameEntryCharacter chara = Instantiate(entryCharaPrefab, ModelSelectCharaPos, Quaternion.identity);

        chara.gameObject.transform.localScale = new Vector3(2f, 2f, 2f);
        chara.gameObject.SetActive(true);

        CharacterModel model;
        var globalData = GlobalData.Instance;
        if (globalData.DebugJsonURLMachineParams.ContainsKey(value) && !string.IsNullOrEmpty(globalData.DebugJsonURLMachineParams[value])) {
            model = JsonUtility.FromJson<CharacterModel>(globalData.DebugJsonURLMachineParams[value]);
        } else {
            model = JsonUtilityWrapper.LoadFromJson<CharacterModel>(string.Format("Json/CharacterData{0:0000}.json", value));
        }

        string machineParams1 = string.Format("ギア:{0}\n防御力:{1}\nスタミナ:{2}\n攻撃力:{3}\nHP:{4}\nエンジン:{5}\n",
                                        model.gearTypeEnum,
                                        model.defence,
                                        model.stamina,
                                        model.attack,
                                        model.maxHP,
                                        model.engineTypeEnum
                                        );
        TXT_MachineParams1.text = machineParams1;

        CharacterModel.ActorModel am = model.actorModel;
        // The displayed top speed is pureMeterPerSecond × 10, so 12 shows as 120. The other values
        // are shown as stored.
        string machineParams2 = string.Format("最大速度:{0}\n加速度:{1}\n旋回速度:{2}\n最大角度:{3}\nスライド最大補正値:{4}\n",
                                        am.pureMeterPerSecond * 10,
                                        am.acceleration,
                                        am.turningDegreePerSecond,
                                        am.gripMaxDegree,
                                        am.driveYMax
                                        );
        TXT_MachineParams2.text = machineParams2;
    }

    public void OnSkipOrEndTutorial() {
        ShowMenu(Menu.Root);
    }

    public void OnTouch_OpenBetaNotice() {
        openBetaNotice.SetActive(false);
    }

    /// <summary>
    /// Removes every callback this component registered in SetupLife, SetupUICallback and
    /// CreateMachineSelectModel, including the static onAdded.
    /// </summary>
    void OnDisable() {
        GameEntryCharacter.onAdded = null;
        interstitialScript.ClearOnCloseInterstitialCallback();
        uiTutorial.onClickSkip.RemoveListener(OnSkipOrEndTutorial);
        uiTutorial.onEndTutorial.RemoveListener(OnSkipOrEndTutorial);
    }
}
