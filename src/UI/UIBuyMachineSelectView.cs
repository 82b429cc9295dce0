/*
 * Builds a scrollable grid of machine buttons from row data and turns a tap on one into a purchase
 * prompt. Show adds one copy of the prefab loaded in Awake per row, and the row's status code sets
 * its image, background, label and enabled state. It binds each tap to OnTouch_MachineButton with
 * the row ID. That ID also keys machineParaArray, the state Show and the tap handler share. Awake
 * wires the fixed buttons, and they forward to delegates Show copies from the model, so Awake must
 * run first and Show must run before any click.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace UI
{
	public class UIBuyMachineSelectView : UIView
	{
		public class Model
		{
			/// <summary>
			/// Each inner list is one row read by position: index 0 is an integer ID, 7 is text, 9
			/// is a status code and 10 is a number shown with a "gold" suffix, so every row needs
			/// at least 11 entries.
			/// </summary>
			public List<List<string>> MachineList;
			public Action onButtonTabColorClicked;
			public Action onButtonTabMachineClicked;
			public Action onButtonTabRubyClicked;
			public Action onButtonDecisionClicked;
			public Action onButtonReturnClicked;
			public MonoBehaviour callback;
		}

		MonoBehaviour callback;

		public SpriteLoader spriteLoader4itemAtlas;
		public SpriteLoader spriteLoader4itemAtlas2;
		UILabel machineNameLabel;
		UILabel leftMsgLabel;
		GameObject machineSelectObj;
		UIButton buttonTabColor;
		UIButton buttonTabMachine;
		UIButton buttonTabRuby;
		UIButton buttonDecision;
		UIButton buttonReturn;

		Action onButtonTabColor;
		Action onButtonTabMachine;
		Action onButtonTabRuby;
		Action onButtonDecision;
		Action onButtonReturn;
			
		CompositeDisposable disposables;
		bool cacheExitButtonEnabled;
		bool cacheSetupButtonEnabled;
				
		/// <summary>
		/// Rows are machine IDs and columns mirror row positions, and only columns 7, 9 and 10 are
		/// written. IDs must lie in 0 to 8, or the writes in Show throw IndexOutOfRangeException.
		/// </summary>
		string[,] machineParaArray = new string[9, 11];

		public override void Show (params object[] input)
		{
			// A populated grid means an earlier Show already built the list. This call then only
			// re-lays it out and ignores its input, keeping the first call's rows and delegates.
			if (transform.Find("TabMachineFrame/ScrollView/Grid").childCount > 0) {
				GameObject.Find("TabMachineFrame/ScrollView/Grid").GetComponent<UIGrid>().Reposition();
				return;
			}

			Model model = input[0] as Model;
			callback = model.callback;

			disposables = new CompositeDisposable();
			foreach (List<string> mitem in model.MachineList)
			{
				GameObject obj = NGUITools.AddChild(GameObject.Find("TabMachineFrame/ScrollView/Grid"), machineSelectObj);
				obj.name = mitem[0];

				// Status 0 and 2 add a suffix to the sprite name, so ID "3" gives "Machine3_g" or
				// "Machine3_b". Status 1 and any other code use the plain "Machine3".
				int intType = Convert.ToInt32(mitem[9].ToString());
				string reloadName = mitem[0];

				switch (intType) {
				case 0:
					reloadName += "_g";
					break;
				case 1:
					break;
				case 2:
					reloadName += "_b";
					break;
				default:
					break;
				}
				transform.Find("TabMachineFrame/ScrollView/Grid/" + mitem[0] + "/Img").GetComponent<UI2DSprite>().sprite2D = spriteLoader4itemAtlas.GetSprite("Machine" + reloadName);

				//ここで切り替え
				if (Convert.ToInt32(mitem[9]) == 0) {
					//黒色　取得前
					transform.Find("TabMachineFrame/ScrollView/Grid/" + mitem[0] + "/ButtonBg").GetComponent<UI2DSprite>().sprite2D = spriteLoader4itemAtlas2.GetSprite("UISys_0512");
					// Only status 1 keeps the button enabled. Every code other than 0 and 1 takes
					// the last branch, so a code of 3 gets the plain sprite but a disabled
					// "??????" entry.
					transform.Find("TabMachineFrame/ScrollView/Grid/" + mitem[0] + "/ButtonBg").GetComponent<UIButton>().enabled = false;	
					transform.Find("TabMachineFrame/ScrollView/Grid/" + mitem[0] + "/Label").GetComponent<UILabel>().text = mitem[7].ToString();

				} else if (Convert.ToInt32(mitem[9]) == 1) {
					//赤色　ルビーで交換
					transform.Find("TabMachineFrame/ScrollView/Grid/" + mitem[0] + "/ButtonBg").GetComponent<UI2DSprite>().sprite2D = spriteLoader4itemAtlas2.GetSprite("UISys_0510");
					// The text is column 10 with "gold" appended directly, so "500" reads
					// "500gold".
					transform.Find("TabMachineFrame/ScrollView/Grid/" + mitem[0] + "/Label").GetComponent<UILabel>().text = mitem[10].ToString() + "gold";
				}  else {
					//黒色　天井挙動あり
					transform.Find("TabMachineFrame/ScrollView/Grid/" + mitem[0] + "/ButtonBg").GetComponent<UI2DSprite>().sprite2D = spriteLoader4itemAtlas2.GetSprite("UISys_0512");
					transform.Find("TabMachineFrame/ScrollView/Grid/" + mitem[0] + "/ButtonBg").GetComponent<UIButton>().enabled = false;
					transform.Find("TabMachineFrame/ScrollView/Grid/" + mitem[0] + "/Label").GetComponent<UILabel>().text = "??????";
				}

				//次に各機種をタッチした場合のイベント入れ込み
				UIButton tmp_Button_Machine = transform.Find("TabMachineFrame/ScrollView/Grid/" + mitem[0] + "/ButtonBg").GetComponent<UIButton>();
				// NGUI binds this delegate by method name, so renaming OnTouch_MachineButton
				// breaks the tap without a compile error. parameters[0] supplies its int argument.
				EventDelegate onTouchButton = new EventDelegate(this, "OnTouch_MachineButton");
				// Convert.ToInt32 throws FormatException if column 0 is not an integer string.
				onTouchButton.parameters[0].value = Convert.ToInt32(mitem[0]);
				tmp_Button_Machine.onClick.Add(onTouchButton);

				//機種名を保持しておく
				machineParaArray[Convert.ToInt32(mitem[0]), 7] = mitem[7];
				machineParaArray[Convert.ToInt32(mitem[0]), 9] = mitem[9];
				machineParaArray[Convert.ToInt32(mitem[0]), 10] = mitem[10];
			}

			onButtonTabColor = model.onButtonTabColorClicked;
			onButtonTabMachine = model.onButtonTabMachineClicked;
			onButtonTabRuby = model.onButtonTabRubyClicked;
			onButtonDecision = model.onButtonDecisionClicked;
			onButtonReturn = model.onButtonReturnClicked;
			GameObject.Find("TabMachineFrame/ScrollView/Grid").GetComponent<UIGrid>().Reposition();

		}

		/// <summary>
		/// Reads column 7 for the tapped ID, which Show stored, and writes it into the confirmation
		/// message on the left label.
		/// </summary>
		public void OnTouch_MachineButton(int inMachineID)
		{
			Debug.Log(inMachineID);

			leftMsgLabel.text = "「" + machineParaArray[inMachineID, 7] +"」を\n購入しますか？";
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
		/// Each click handler calls the delegate Show copied from the model. A click before Show
		/// reaches a null delegate and throws NullReferenceException.
		/// </summary>
		public void OnButtonTabColorClicked()
		{
			onButtonTabColor();
		}

		public void OnButtonTabRubyClicked()
		{
			onButtonTabRuby();
		}

		public void OnButtonTabMachineClicked()
		{
			onButtonTabMachine();
		}

		public void OnButtonDecisionClicked()
		{
			onButtonDecision();
		}

		public void OnButtonReturnClicked()
		{
			onButtonReturn();
		}

		//---------------------------------------------------
		void Awake()
		{
			// Loads the row prefab and both sprite atlases that Show depends on, then caches the
			// fixed buttons and the message label by path under this view.
			machineSelectObj = Resources.Load<GameObject>("Prefabs/UI/SubUI/UIButtonMachineSelect");
			spriteLoader4itemAtlas = new SpriteLoader("AtlasOnRealTime/MachineSelecAtlas");
			spriteLoader4itemAtlas2 = new SpriteLoader("AtlasOnRealTime/UIRTSysAtlas");
			buttonTabColor = transform.Find("TabMachineFrame/TabColor/ButtonBg").GetComponent<UIButton>();
			buttonTabMachine = transform.Find("TabMachineFrame/TabMachine/ButtonBg").GetComponent<UIButton>();
			buttonTabRuby = transform.Find("TabMachineFrame/TabRuby/ButtonBg").GetComponent<UIButton>();
			buttonDecision = transform.Find("ButtonDecision").GetComponent<UIButton>();
			buttonReturn = transform.Find("ButtonReturn").GetComponent<UIButton>();
			leftMsgLabel = transform.Find("Msg2/Label").GetComponent<UILabel>();

			EventDelegate.Add(buttonTabColor.onClick, OnButtonTabColorClicked);
			EventDelegate.Add(buttonTabMachine.onClick, OnButtonTabMachineClicked);
			EventDelegate.Add(buttonTabRuby.onClick, OnButtonTabRubyClicked);
			EventDelegate.Add(buttonDecision.onClick, OnButtonDecisionClicked);
			EventDelegate.Add(buttonReturn.onClick, OnButtonReturnClicked);
		}

		void OnDestroy()
		{
			EventDelegate.Remove(buttonTabColor.onClick, OnButtonTabColorClicked);
			EventDelegate.Remove(buttonTabMachine.onClick, OnButtonTabMachineClicked);
			EventDelegate.Remove(buttonTabRuby.onClick, OnButtonTabRubyClicked);
			EventDelegate.Remove(buttonDecision.onClick, OnButtonDecisionClicked);
			EventDelegate.Remove(buttonReturn.onClick, OnButtonReturnClicked);

			// Clearing the delegates drops this view's references to the model's callbacks after
			// the buttons are unwired.
			onButtonTabColor = null;
			onButtonTabMachine = null;
			onButtonTabRuby = null;
			onButtonDecision = null;
			onButtonReturn = null;
		}

		void Update()
		{
		}
	}
}
