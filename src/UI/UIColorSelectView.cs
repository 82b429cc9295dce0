/*
 * Fills a grid with colour buttons built from integer rows and forwards three fixed buttons to
 * callbacks from the model. Each row is instantiated from the prefab loaded in Awake, placed under
 * the grid, then tinted, flagged and labelled from the row's values. A grid that already has
 * children makes Show return before reading its input, so the first call's buttons and delegates
 * stay in place.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace UI
{
	/// <summary>
	/// Colour picker. The first Show adds one button per colour row.
	/// </summary>
	public class UIColorSelectView : UIView
	{
		public class Model
		{
			/// <summary>
			/// Each row is read by position: 0 is a flag, 1 to 4 are the red, green, blue and alpha
			/// channels, and 5 is the label value, so every row needs six entries.
			/// </summary>
			public List<List<int>> colorListData;
			public Action onButtonDecisionClicked;
			public Action onButtonHomeClicked;
			public Action onButtonSetupClicked;
		}

		public SpriteLoader spriteLoader4itemAtlas;
		UI2DSprite colorImg;
		GameObject colorSelectObj;
		UIButton buttonDecision;
		UIButton buttonHome;
		UIButton buttonSetup;

		Action onButtonDecision;
		Action onButtonHome;
		Action onButtonSetup;

		CompositeDisposable disposables;
		bool cacheExitButtonEnabled;
		bool cacheSetupButtonEnabled;

		public override void Show(params object[] input)
		{
			if (transform.Find("Colors/ScrollView/Grid").childCount > 0)
			{
				return;
			}
			Model model = input[0] as Model;

			disposables = new CompositeDisposable();
			foreach (List<int> item in model.colorListData)
			{
				GameObject colorButton = UnityEngine.Object.Instantiate(colorSelectObj);
				colorButton.name = "ColorsButton";
				// Setting transform.parent keeps the world transform, so the prefab's local
				// position and scale are copied back to place the button relative to the grid.
				colorButton.transform.parent = transform.Find("Colors/ScrollView/Grid");
				colorButton.transform.localPosition = colorSelectObj.transform.localPosition;
				colorButton.transform.localScale = colorSelectObj.transform.localScale;
				// Only a flag of 1 hides the "Ban" overlay. Zero or any other value shows it.
				if (item[0] == 1)
				{
					colorButton.FindGameObject("Ban").SetActive(false);
				}
				else
				{
					colorButton.FindGameObject("Ban").SetActive(true);
				}
				colorImg = colorButton.transform.Find("Frame/Color").GetComponent<UI2DSprite>();
				// Each cast keeps the low 8 bits, so 300 becomes 44 and 255 stays at full
				// intensity.
				colorImg.color = new Color32((byte)item[1], (byte)item[2], (byte)item[3], (byte)item[4]);

				colorButton.transform.Find("Label").GetComponent<UILabel>().text = item[5].ToString();
			}
			onButtonDecision = model.onButtonDecisionClicked;
			onButtonHome = model.onButtonHomeClicked;
			onButtonSetup = model.onButtonSetupClicked;
		}

		public override void Hide()
		{
			disposables.SafeDispose();
		}

		public override void OnLock()
		{
		}

		public override void OnUnLock()
		{
		}

		/// <summary>
		/// A click before the first Show reaches a null delegate and throws NullReferenceException.
		/// </summary>
		public void OnButtonDecisionClicked()
		{
			onButtonDecision();
		}

		public void OnButtonHomeClicked()
		{
			onButtonHome();
		}

		public void OnButtonSetupClicked()
		{
			onButtonSetup();
		}

		void Awake()
		{
			colorSelectObj = Resources.Load<GameObject>("Prefabs/UI/SubUI/UISaleColorButton");
			spriteLoader4itemAtlas = new SpriteLoader("AtlasOnRealTime/UIRTSysAtlas");
			buttonDecision = transform.Find("ButtonDecision").GetComponent<UIButton>();
			buttonHome = transform.Find("ButtonHome").GetComponent<UIButton>();
			buttonSetup = transform.Find("ButtonSet").GetComponent<UIButton>();
			EventDelegate.Add(buttonDecision.onClick, OnButtonDecisionClicked);
			EventDelegate.Add(buttonHome.onClick, OnButtonHomeClicked);
			EventDelegate.Add(buttonSetup.onClick, OnButtonSetupClicked);
		}

		void OnDestroy()
		{
			EventDelegate.Remove(buttonDecision.onClick, OnButtonDecisionClicked);
			EventDelegate.Remove(buttonHome.onClick, OnButtonHomeClicked);
			EventDelegate.Remove(buttonSetup.onClick, OnButtonSetupClicked);
			// Clearing the delegates drops this view's references to the model's callbacks after
			// the buttons are unwired.
			onButtonDecision = null;
			onButtonHome = null;
			onButtonSetup = null;
		}

		void Update()
		{
		}
	}
}
