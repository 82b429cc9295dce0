/*
 * Debug settings screen bound to GlobalData. Start copies GlobalData values into the UI controls,
 * and the Back button parses them back and loads the title scene. Coin reset saves zero and
 * refreshes the label. Reset All only raises a flag, which makes OnGUI draw a confirm/cancel
 * button pair every GUI pass until one of them is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugSettingsMain : MonoBehaviour
{
    public Text m_CurrentCoin;
    public InputField m_TurnAngleScale;
    public InputField m_IgnoreTouchMachineHeight;
    public InputField m_DriveYLength;
    public Slider m_sliderALONELerpValue;
    public Text m_textALONELerpValue;
    public Toggle m_toggleDrawController;
    public Toggle m_toggleUseJsonURL;
    public Toggle m_toggleMissileExplodeOnDigging;
    public Toggle m_toggleDebugJumpTest;
    public Toggle m_toggleNoJump;

    /// <summary>
    /// Set by OnTouch_ResetAll and cleared by either OnGUI button. While it is true, OnGUI draws
    /// the confirmation buttons.
    /// </summary>
    bool m_isConfirmResetAllData;

	// Use this for initialization
	void Start ()
    {
        CheckPrerequisite();

        InitValue();
	}

    // Update is called once per frame
    void Update()
    {
    }

    void CheckPrerequisite()
    {
    }
    
    void InitValue()
    {
        UpdateCoin();
        UpdateControlValues();
    }

    void UpdateCoin()
    {
        // Reloads the coin total from storage before showing it, so after SaveCoin(0) the label
        // reads "Current Coin: 0".
        GlobalData.Instance.LoadCoin();
        m_CurrentCoin.text = "Current Coin: " + GlobalData.Instance.totalCoin.ToString();
    }

    void UpdateControlValues()
    {
        // Floats are shown with ToString and parsed back from the same text in OnTouch_Back and
        // SetControlValues.
        m_TurnAngleScale.text = GlobalData.Instance.DebugTurnAngleScale.ToString();
        m_IgnoreTouchMachineHeight.text = GlobalData.Instance.DebugIgnoreTouchMachineHeight.ToString();
        m_DriveYLength.text = GlobalData.Instance.DebugDriveYLength.ToString();
        m_sliderALONELerpValue.value = GlobalData.Instance.DebugFingerSliedeLerpValue;
        m_toggleDrawController.isOn = GlobalData.Instance.bDebugDrawPlayController;
        m_toggleUseJsonURL.isOn = GlobalData.Instance.bDebugUseJsonURL;
        m_toggleMissileExplodeOnDigging.isOn = GlobalData.Instance.bDebugMissileExplodeOnDigging;
        m_toggleDebugJumpTest.isOn = GlobalData.Instance.bDebugJumpTest;
        m_toggleNoJump.isOn = GlobalData.Instance.bNoJump;
    }

    public void OnUpdate_SliderALONE()
    {
        // Shows two decimals: a slider value of 0.456 reads "0.46".
        m_textALONELerpValue.text = m_sliderALONELerpValue.value.ToString("f2");
    }

    /// <summary>
    /// Text that fails to parse leaves the previous GlobalData value in place. Parsed values are
    /// stored without range checks.
    /// </summary>
    void SetControlValues()
    {
        float fParse;
        GlobalData globalData = GlobalData.Instance;

        if( float.TryParse(m_IgnoreTouchMachineHeight.text, out fParse) == true )
        {
            globalData.DebugIgnoreTouchMachineHeight = fParse;
        }

        if( float.TryParse(m_DriveYLength.text, out fParse) == true )
        {
            globalData.DebugDriveYLength = fParse;
        }

        globalData.DebugFingerSliedeLerpValue = m_sliderALONELerpValue.value;
        globalData.bDebugDrawPlayController = m_toggleDrawController.isOn;
        globalData.bDebugUseJsonURL = m_toggleUseJsonURL.isOn;
        // Only the off state clears the URL data; turning the option on keeps whatever URLs are
        // already stored.
        if (globalData.bDebugUseJsonURL == false)
        {
            globalData.ClearAllJsonURLData();
        }

        globalData.bDebugMissileExplodeOnDigging = m_toggleMissileExplodeOnDigging.isOn;
        GlobalData.Instance.bDebugJumpTest = m_toggleDebugJumpTest.isOn;
        GlobalData.Instance.bNoJump = m_toggleNoJump.isOn;
    }

    public void OnTouch_ResetCoin()
    {
        GlobalData.Instance.SaveCoin(0);
        UpdateCoin();
    }

    public void OnTouch_ResetAll()
    {
        m_isConfirmResetAllData = true;
    }

	public void OnTouch_Back()
	{
        float fParse;
        // Turn angle scale is parsed here rather than in SetControlValues. Either way, every value
        // is written before the scene changes.
        if( float.TryParse( m_TurnAngleScale.text, out fParse) == true )
        {
            GlobalData.Instance.DebugTurnAngleScale = fParse;
        }

        SetControlValues();

		// The title scene's enum value is used as the build index.
		SceneManagerWrapper.LoadScene((int)eSceneID.Title);
	}

    public void OnGUI ()
    {
        if( m_isConfirmResetAllData != true )
        {
            return;
        }

        // The enlarged font size is set on the shared GUI skin and is not restored afterwards.
        GUIStyle label = GUI.skin.label;
        int fontSize = 50;
        GUI.skin.button.fontSize = fontSize;
        GUI.skin.box.fontSize = fontSize;
        label.fontSize = fontSize;

        if( GUILayout.Button("RESET ALL DATA?"))
        {
            // Either button clears the flag, so the confirmation disappears on the next GUI pass.
            SaveDataManager.Instance.DeleteAllData();
            m_isConfirmResetAllData = false;
        }
        if (GUILayout.Button("Cancel")) {
            m_isConfirmResetAllData = false;
        }
    }
}
