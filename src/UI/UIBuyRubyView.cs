/*
 * Shows a two-option exchange panel driven by two reactive properties in the model. Show
 * subscribes to both and adds the subscriptions to disposables, so Hide stops the updates. The
 * selection index chooses which of two images is visible, which background is highlighted and
 * which message pair is shown. Awake wires seven buttons, and they forward to delegates Show
 * copies from the model.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace UI
{
	public class UIBuyRubyView : UIView
	{
		public class Model
		{
			public ReactiveProperty<int> getRubyNowProperty;
			public ReactiveProperty<int> selectNowProperty;
			public Action onButtonTabColorClicked;
			public Action onButtonTabMachineClicked;
			public Action onButtonTabRubyClicked;
			public Action onButtonDecisionClicked;
			public Action onButtonReturnClicked;
			public Action onButtonRubyClicked;
			public Action onButtonCoinClicked;
			public MonoBehaviour callback;
		}
		/// <summary>
		/// Entries 0 and 1 here and in dataMsg2Array pair with the selection value, so both arrays
		/// must keep the same order as bgSpr and imageObj.
		/// </summary>
		string[] dataMsg1Array = new string[2] { "広告が解除できます。", "goldと交換できます。" };
		string[] dataMsg2Array = new string[2] { "ルビー1個を使用して\n1ヶ月間広告を解除しますか？", "ルビー1個と100万ゴールドを\n交換しますか？" };
		GameObject[] imageObj = new GameObject[2];
		UI2DSprite[] bgSpr = new UI2DSprite[2];
		UILabel[] getRubyNow = new UILabel[2];
		MonoBehaviour callback;

		public SpriteLoader spriteLoader4itemAtlas;
		UILabel dataMsg1;
		UILabel dataMsg2;
		UIButton buttonTabColor;
		UIButton buttonTabMachine;
		UIButton buttonTabRuby;
		UIButton buttonDecision;
		UIButton buttonReturn;
		UIButton buttonRuby;
		UIButton buttonCoin;

		Action onButtonTabColor;
		Action onButtonTabMachine;
		Action onButtonTabRuby;
		Action onButtonDecision;
		Action onButtonReturn;
		Action onButtonRuby;
		Action onButtonCoin;

		CompositeDisposable disposables;
		bool cacheExitButtonEnabled;
		bool cacheSetupButtonEnabled;

		public override void Show(params object[] input)
		{
			Model model = input[0] as Model;
			callback = model.callback;

			disposables = new CompositeDisposable();

			// A UniRx ReactiveProperty emits its current value on subscribe, so the panel is set
			// from the model at once and again on every later change.
			model.selectNowProperty.Subscribe(menu =>
			{
				// Any value other than 1 shows the first image. The index lines below accept only
				// 0 or 1, though, so a value of 2 throws IndexOutOfRangeException at bgSpr.
				if (menu == 1)
				{
					imageObj[0].SetActive(false);
					imageObj[1].SetActive(true);
				}
				else
				{
					imageObj[0].SetActive(true);
					imageObj[1].SetActive(false);
				}
				// Both backgrounds are reset to the unselected tint before the chosen one turns
				// red, so a switch from 0 to 1 leaves only index 1 highlighted.
				bgSpr[0].color = new Color(0f, 0.098039225f, 0.098039225f);
				bgSpr[1].color = new Color(0f, 0.098039225f, 0.098039225f);
				bgSpr[menu].color = new Color(1f, 0f, 0f);
				dataMsg1.text = dataMsg1Array[menu];
				dataMsg2.text = dataMsg2Array[menu];
			}).AddTo(disposables);
			model.getRubyNowProperty.Subscribe(ruby =>
			{
				// D2 pads to at least two digits, so 5 shows as "05 個" and 120 as "120 個". Both
				// labels always show the same count.
				getRubyNow[0].text = string.Format("{0:D2} 個", ruby);
				getRubyNow[1].text = string.Format("{0:D2} 個", ruby);
			}).AddTo(disposables);

			onButtonTabColor = model.onButtonTabColorClicked;
			onButtonTabMachine = model.onButtonTabMachineClicked;
			onButtonTabRuby = model.onButtonTabRubyClicked;
			onButtonDecision = model.onButtonDecisionClicked;
			onButtonReturn = model.onButtonReturnClicked;
			onButtonRuby = model.onButtonRubyClicked;
			onButtonCoin = model.onButtonCoinClicked;
		}

		public void OnTouch_MachineButton(int inMachineID)
		{
		}

		public override void Hide()
		{
			// Disposing ends both subscriptions, so later property changes no longer reach the
			// labels or images.
			disposables.SafeDispose();
		}

		public override void OnLock()
		{
		}

		public override void OnUnLock()
		{
		}

		/// <summary>
		/// A click before Show reaches a null delegate and throws NullReferenceException.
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

		public void OnButtonRubyClicked()
		{
			onButtonRuby();
		}

		public void OnButtonCoinClicked()
		{
			onButtonCoin();
		}

		void Awake()
		{
			spriteLoader4itemAtlas = new SpriteLoader("AtlasOnRealTime/MachineSelecAtlas");
			// GameObject.Find searches the whole scene by name and returns only active objects, so
			// both images must be active when Awake runs. Show then toggles them.
			imageObj[0] = GameObject.Find("ImgRuby");
			imageObj[1] = GameObject.Find("ImgCoin");
			getRubyNow[0] = transform.Find("TabMachineFrame/RubyNow1/LabelNow").GetComponent<UILabel>();
			getRubyNow[1] = transform.Find("TabMachineFrame/RubyNow2/LabelNow").GetComponent<UILabel>();
			bgSpr[0] = transform.Find("TabMachineFrame/Ruby/ButtonRuby/bg").GetComponent<UI2DSprite>();
			bgSpr[1] = transform.Find("TabMachineFrame/Coin/ButtonCoin/bg").GetComponent<UI2DSprite>();
			dataMsg1 = transform.Find("Msg/Label").GetComponent<UILabel>();
			dataMsg2 = transform.Find("Msg2/Label").GetComponent<UILabel>();
			buttonTabColor = transform.Find("TabMachineFrame/TabColor/ButtonBg").GetComponent<UIButton>();
			buttonTabMachine = transform.Find("TabMachineFrame/TabMachine/ButtonBg").GetComponent<UIButton>();
			buttonTabRuby = transform.Find("TabMachineFrame/TabRuby/ButtonBg").GetComponent<UIButton>();
			buttonDecision = transform.Find("ButtonDecision").GetComponent<UIButton>();
			buttonReturn = transform.Find("ButtonReturn").GetComponent<UIButton>();
			buttonRuby = transform.Find("TabMachineFrame/Ruby/ButtonRuby").GetComponent<UIButton>();
			buttonCoin = transform.Find("TabMachineFrame/Coin/ButtonCoin").GetComponent<UIButton>();
			EventDelegate.Add(buttonTabColor.onClick, OnButtonTabColorClicked);
			EventDelegate.Add(buttonTabMachine.onClick, OnButtonTabMachineClicked);
			EventDelegate.Add(buttonTabRuby.onClick, OnButtonTabRubyClicked);
			EventDelegate.Add(buttonDecision.onClick, OnButtonDecisionClicked);
			EventDelegate.Add(buttonReturn.onClick, OnButtonReturnClicked);
			EventDelegate.Add(buttonRuby.onClick, OnButtonRubyClicked);
			EventDelegate.Add(buttonCoin.onClick, OnButtonCoinClicked);
		}

		void OnDestroy()
		{
			EventDelegate.Remove(buttonTabColor.onClick, OnButtonTabColorClicked);
			EventDelegate.Remove(buttonTabMachine.onClick, OnButtonTabMachineClicked);
			EventDelegate.Remove(buttonTabRuby.onClick, OnButtonTabRubyClicked);
			EventDelegate.Remove(buttonDecision.onClick, OnButtonDecisionClicked);
			EventDelegate.Remove(buttonReturn.onClick, OnButtonReturnClicked);
			EventDelegate.Remove(buttonRuby.onClick, OnButtonRubyClicked);
			EventDelegate.Remove(buttonCoin.onClick, OnButtonCoinClicked);
			// Clearing the delegates drops this view's references to the model's callbacks once
			// the buttons are unwired.
			onButtonTabColor = null;
			onButtonTabMachine = null;
			onButtonTabRuby = null;
			onButtonDecision = null;
			onButtonReturn = null;
			onButtonRuby = null;
			onButtonCoin = null;
		}

		void Update()
		{
		}
	}
}
