/*
 * Runs the options screen: on start it loads saved audio settings into GlobalData, copies them and
 * the player name onto the widgets, and runs a coroutine that fades the overlay away, waits, then
 * fades it back and loads the next scene. The coroutine and OnTouch_BackToMain share currentState
 * and currentAlpha. The back button ends the wait, or cuts the opening fade short. The widgets,
 * GlobalData and SaveDataManager only match again when the back button runs SetValues and
 * SaveValues.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UI;

public class OptionSceneMain : MonobitEngine.MonoBehaviour
{
	private enum State
	{
		Init,
		FadeIn,
		Wait,
		FadeOut,
	}

	[SerializeField]
	private Image FadeImage;

	[SerializeField]
	private RawImage TerrainImage;

	[SerializeField]
	private GroundManager groundManager;

	[SerializeField]
	private GameObject m_MenuGo;

	[SerializeField]
	private GameObject m_TutorialGo;

	[SerializeField]
	private UI.UITutorialController uiTutorial;

	/// <summary>
	/// Starts at 1 so the overlay begins opaque, and carries over between the two fades.
	/// </summary>
	private float currentAlpha = 1.0f;
	/// <summary>
	/// Alpha change per second; at 1.0 each fade lasts about one second, e.g. about 60 frames at 60
	/// fps.
	/// </summary>
	private float fadeSpeed = 1.0f;
	private int nextScene = (int)eSceneID.Player;

	public UIScrollBar	m_sliderMusicVolume;
	public UIScrollBar	m_sliderSEVolume;
	public UIToggle		m_toggleMusicMute;
	public UIToggle		m_toggleSEMute;
	public UILabel 		m_LPlayerName;
	
	public UISprite		m_PlayerIcon;
	State currentState = State.Init;

	// Use this for initialization
	void Start()
	{
		CheckPrerequisite();

		// 設定値を読み込む
		LoadValues();

		// 設定値を反映
		UpdateValues();

		SetupUICallback();

		// Starts after the widgets are filled, so the screen is set up before the overlay clears.
		StartCoroutine(TitleSequene());
	}

	private void SetupUICallback()
	{
		uiTutorial.onClickSkip.AddListener(OnSkipOrEndTutorial);
		uiTutorial.onEndTutorial.AddListener(OnSkipOrEndTutorial);
	}

	public void OnSkipOrEndTutorial()
	{
		m_MenuGo.SetActive(true);
		m_TutorialGo.SetActive(false);
	}

	static void CheckPrerequisite()
	{
	}

	// 設定値を反映
	void UpdateValues()
	{
		// The player name is shown from GlobalData here, but LoadValues never reads it from the
		// save data.
		m_sliderMusicVolume.value	= GlobalData.Instance.VolBGM;
		m_sliderSEVolume.value		= GlobalData.Instance.VolSE;
		m_toggleMusicMute.value		= GlobalData.Instance.bMuteBGM;
		m_toggleSEMute.value		= GlobalData.Instance.bMuteSE;
		m_LPlayerName.text			= GlobalData.Instance.PlayerName;
	}

	// 設定値を手動で保存
	void SetValues()
	{
		GlobalData.Instance.VolBGM		= m_sliderMusicVolume.value;
		GlobalData.Instance.VolSE		= m_sliderSEVolume.value;
		GlobalData.Instance.bMuteBGM	= m_toggleMusicMute.value;
		GlobalData.Instance.bMuteSE		= m_toggleSEMute.value;
	}

	// 設定値を読み込む
	void LoadValues()
	{
		GlobalData.Instance.VolBGM		= SaveDataManager.Instance.LoadBGMVol();
		GlobalData.Instance.VolSE		= SaveDataManager.Instance.LoadSEVol();
		GlobalData.Instance.bMuteBGM	= SaveDataManager.Instance.LoadBGMMute();
		GlobalData.Instance.bMuteSE		= SaveDataManager.Instance.LoadSEMute();
	}

	// 設定値を保存
	void SaveValues()
	{
		// The widget values are saved, not GlobalData, so SetValues must run first for the two to
		// agree.
		SaveDataManager.Instance.SaveBGMVol(m_sliderMusicVolume.value, false);
		SaveDataManager.Instance.SaveBGMMute(m_toggleMusicMute.value,  false);
		SaveDataManager.Instance.SaveSEVol(m_sliderSEVolume.value,  false);
		SaveDataManager.Instance.SaveSEMute(m_toggleSEMute.value, true);
		GlobalData.Instance.SavePlayerName(m_LPlayerName.text);
	}

	void ScrollImage(RawImage inImage, float inSpeedPerSec)
	{
		// Wraps the offset into [0, 1), so at 0.25 per second the texture repeats every 4 seconds;
		// at Time.time 5 the value is 1.25, which wraps to 0.25.
		float speedOnBG = Mathf.Repeat(Time.time * inSpeedPerSec, 1f);
		Rect terrainUV = inImage.uvRect;
		terrainUV.x = speedOnBG;
		inImage.uvRect = terrainUV;
	}

	// Update is called once per frame
	void Update()
	{
		ScrollImage(TerrainImage, 0.25f);
	}

	private void ShowGround()
	{
		groundManager.Switch(GlobalData.Instance.currentBGGround);
	}

	IEnumerator TitleSequene()
	{
		ShowGround();

		currentState = State.FadeIn;

		// Lowers the overlay alpha to 0, which reveals the scene; the method names refer to the
		// screen, not the overlay.
		yield return StartCoroutine(FadeOut(FadeImage));

		currentState = State.Wait;
		// Polls once per frame until OnTouch_BackToMain moves the state away from Wait.
		while (currentState == State.Wait)
		{
			yield return null;
		}

		yield return StartCoroutine(FadeIn(FadeImage));

		SceneManagerWrapper.LoadScene(nextScene);
	}

	void SetBGAlpha(Image inImage, float inAlpha)
	{
		inImage.color = new Color(inImage.color.r, inImage.color.g, inImage.color.b, inAlpha);
	}

	IEnumerator FadeIn(Image inImage)
	{
		// Stops once alpha reaches 1 and then sets 1 explicitly, because the loop applies the
		// alpha from before each step.
		while (currentAlpha < 1)
		{
			SetBGAlpha(inImage, currentAlpha);
			currentAlpha = Mathf.Min(currentAlpha + fadeSpeed * Time.deltaTime, 1.0f);

			yield return null;
		}

		SetBGAlpha(inImage, 1);
	}

	IEnumerator FadeOut(Image inImage)
	{
		while (currentAlpha > 0)
		{
			SetBGAlpha(inImage, currentAlpha);
			currentAlpha = Mathf.Max(currentAlpha - fadeSpeed * Time.deltaTime, 0f);

			yield return null;
		}
		SetBGAlpha(inImage, 0);
	}

	public void OnToggle_MuteBGM()
	{
		if( m_toggleMusicMute.value )
		{
			SoundManager.Instance.StopBGM();
		}
		else
		{
			SoundManager.Instance.PlayBGM(eBGM.ID001_Home, true);
		}
	}

	/// <summary>
	/// Changes the live volume at once; GlobalData only takes the new value when the back button
	/// runs SetValues.
	/// </summary>
	public void OnValueChange_BGMVol()
	{
		SoundManager.Instance.VolBGM = m_sliderMusicVolume.value;
	}

	public void OnTouch_Manual()
	{
		Application.OpenURL("http://studio.example/game/manual.html");
	}

	public void OnTouch_PrivacyPolicy()
	{
		Application.OpenURL("http://studio.example/privacy.html");
	}
	
	public void OnTouch_Tutorial()
	{
		m_MenuGo.SetActive(false);
		m_TutorialGo.SetActive(true);
	}

	public void OnTouch_BackToMain()
	{
		if (currentState == State.FadeIn)
		{
			// During the opening fade this only ends the fade early, because the FadeOut loop
			// stops on its next check; the wait still follows.
			currentAlpha = 0;
		}
		else
		{
			// 設定値を保存
			SetValues();
			SaveValues();
			currentState = State.FadeOut;
			nextScene = (int)eSceneID.Player;
		}
	}
}
