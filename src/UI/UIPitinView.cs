/*
 * Show binds the model's reactive values to the gauges and labels. Update then drives the recovery
 * itself: it lerps HP from its value at Show to the max, and it counts the limit time down by
 * whole elapsed seconds. Hide disposes the bindings and clears the model, which stops Update.
 */
namespace UI
{
	using System;
	using System.Collections.Generic;
	using UniRx;
	using UnityEngine;

	/// <summary>
	/// The pit screen: Mog's messages in turn while the HP shown recharges to full over the
	/// recovery time, the seconds left counting down, and the Setup and Exit buttons.
	/// </summary>
	public class UIPitinView : UIView {

		public class Model {
			/// <summary>The HP shown; it starts at the value before the recovery and the view fills it.</summary>
			public ReactiveProperty<float> nowEnProperty;
			public ReactiveProperty<float> nowQuickProperty;
			public ReactiveProperty<float> enMaxProperty;
			public ReactiveProperty<int>   nowCoinProperty;
			public ReactiveProperty<int>   nowLimitTimeProperty;
			public ReactiveProperty<int>   itemCountProerty;
			public float quickMax;
			public float recoveryTime;
			public List<string> mogMsgList;
			public List<int> itemIds;
			public Action onButtonSetupClicked;
			public Action onButtonExitClicked;
		}

		UI2DSprite hpGauge;
		UI2DSprite dashGauge;
		UILabel coinLabel;
		UILabel itemLabel;
		UILabel messageLabel;
		UILabel limitTimeLabel;
		UIButton buttonSetup;
		UIButton buttonExit;

		Model model;
		CompositeDisposable disposables;
		float elapsed;
		float startEn;
		int startLimitTime;

		public override void Show(params object[] input) {
			model = input[0] as Model;
			// Each Show makes a new CompositeDisposable, so a Show after Hide binds again from
			// scratch.
			disposables = new CompositeDisposable();
			elapsed = 0f;
			// These snapshots fix the lerp's starting point. Update writes the properties back, so
			// reading them each frame would compound the change.
			startEn = model.nowEnProperty.Value;
			startLimitTime = model.nowLimitTimeProperty.Value;

			// Each subscription fires at once with the current value. The fill is clamped to 0..1
			// and is 0 when the max is 0 or less; for example, 30 of 120 gives 0.25.
			model.nowEnProperty.Subscribe(e => hpGauge.fillAmount = model.enMaxProperty.Value > 0f ? Mathf.Clamp01(e / model.enMaxProperty.Value) : 0f).AddTo(disposables);
			model.nowQuickProperty.Subscribe(q => dashGauge.fillAmount = model.quickMax > 0f ? Mathf.Clamp01(q / model.quickMax) : 0f).AddTo(disposables);
			model.nowCoinProperty.Subscribe(c => coinLabel.text = c.ToString()).AddTo(disposables);
			model.itemCountProerty.Subscribe(c => itemLabel.text = c.ToString()).AddTo(disposables);
			model.nowLimitTimeProperty.Subscribe(t => limitTimeLabel.text = t.ToString()).AddTo(disposables);
			messageLabel.text = model.mogMsgList[0];
		}

		public override void Hide() {
			disposables.SafeDispose();
			model = null;
		}

		void Update() {
			if (model == null) return;
			elapsed += Time.deltaTime;
			// A recovery time of zero or less counts as fully charged at once, with progress 1.
			float progress = model.recoveryTime > 0f ? Mathf.Clamp01(elapsed / model.recoveryTime) : 1f;
			// With startEn 40, max 100, recoveryTime 4 and elapsed 1, progress is 0.25 and HP is
			// 55.
			model.nowEnProperty.Value = Mathf.Lerp(startEn, model.enMaxProperty.Value, progress);
			// Truncating elapsed takes off one unit per whole second. With a start of 10 and
			// elapsed 2.7, the label shows 8, and it never goes below 0.
			model.nowLimitTimeProperty.Value = Mathf.Max(0, startLimitTime - (int)elapsed);
			// The first message on entry, the last once charged, the others in between.
			messageLabel.text = model.mogMsgList[Mathf.Min(model.mogMsgList.Count - 1, (int)(progress * (model.mogMsgList.Count - 1)))];
		}

		void OnButtonSetupClicked() {
			model.onButtonSetupClicked.Call();
		}

		void OnButtonExitClicked() {
			model.onButtonExitClicked.Call();
		}

		/// <summary>
		/// The children are found by path, so renaming HP/Gauge or any other node in the prefab
		/// makes Awake fail.
		/// </summary>
		void Awake() {
			hpGauge        = this.transform.Find("HP/Gauge").GetComponent<UI2DSprite>();
			dashGauge      = this.transform.Find("Dash/Gauge").GetComponent<UI2DSprite>();
			coinLabel      = this.transform.Find("Coin/Label").GetComponent<UILabel>();
			itemLabel      = this.transform.Find("Item/Label").GetComponent<UILabel>();
			messageLabel   = this.transform.Find("Message/Label").GetComponent<UILabel>();
			limitTimeLabel = this.transform.Find("LimitTime/Label").GetComponent<UILabel>();
			buttonSetup    = this.transform.Find("ButtonSetup").GetComponent<UIButton>();
			buttonExit     = this.transform.Find("ButtonExit").GetComponent<UIButton>();
			EventDelegate.Add(buttonSetup.onClick, OnButtonSetupClicked);
			EventDelegate.Add(buttonExit.onClick, OnButtonExitClicked);
		}

		void OnDestroy() {
			EventDelegate.Remove(buttonSetup.onClick, OnButtonSetupClicked);
			EventDelegate.Remove(buttonExit.onClick, OnButtonExitClicked);
		}
	}
}
