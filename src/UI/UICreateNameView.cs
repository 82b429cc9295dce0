/*
 * Shows a reactive name string in the label under Input/Label and forwards three buttons to
 * callbacks from the model. Awake wires the clicks, Show subscribes and copies the delegates, Hide
 * ends the subscription, and OnDestroy unwires everything.
 */
using System;
using UniRx;

namespace UI
{
	public class UICreateNameView : UIView
	{
		public class Model
		{
			public ReactiveProperty<string> nameProperty;
			public Action onButtonCancelClicked;
			public Action onButtonDecisionClicked;
			public Action onButtonSetupClicked;
		}

		public SpriteLoader spriteLoader4itemAtlas;
		UILabel roomName;
		UIButton buttonCancel;
		UIButton buttonDecision;
		UIButton buttonSetup;

		Action onButtonCancel;
		Action onButtonDecision;
		Action onButtonSetup;

		CompositeDisposable disposables;
		bool cacheExitButtonEnabled;
		bool cacheSetupButtonEnabled;

		public override void Show(params object[] input)
		{
			Model model = input[0] as Model;

			disposables = new CompositeDisposable();
			// The property emits its current value on subscribe, so the label updates at once and
			// on each change until Hide.
			model.nameProperty.Subscribe(n => roomName.text = n).AddTo(disposables);

			onButtonCancel = model.onButtonCancelClicked;
			onButtonDecision = model.onButtonDecisionClicked;
			onButtonSetup = model.onButtonSetupClicked;
		}

		public override void Hide()
		{
			// Afterwards the label keeps its last text. A later Show subscribes again.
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
		public void OnButtonCancelClicked()
		{
			onButtonCancel();
		}

		public void OnButtonDecisionClicked()
		{
			onButtonDecision();
		}

		public void OnButtonSetupClicked()
		{
			onButtonSetup();
		}

		void Awake()
		{
			spriteLoader4itemAtlas = new SpriteLoader("AtlasOnRealTime/UIRTSysAtlas");
			roomName = transform.Find("Input/Label").GetComponent<UILabel>();
			buttonCancel = transform.Find("ButtonCancel").GetComponent<UIButton>();
			buttonDecision = transform.Find("ButtonDecision").GetComponent<UIButton>();
			buttonSetup = transform.Find("ButtonSet").GetComponent<UIButton>();
			EventDelegate.Add(buttonCancel.onClick, OnButtonCancelClicked);
			EventDelegate.Add(buttonDecision.onClick, OnButtonDecisionClicked);
			EventDelegate.Add(buttonSetup.onClick, OnButtonSetupClicked);
		}

		void OnDestroy()
		{
			EventDelegate.Remove(buttonCancel.onClick, OnButtonCancelClicked);
			EventDelegate.Remove(buttonDecision.onClick, OnButtonDecisionClicked);
			EventDelegate.Remove(buttonSetup.onClick, OnButtonSetupClicked);
			onButtonCancel = null;
			onButtonDecision = null;
			onButtonSetup = null;
		}

		void Update()
		{
		}
	}
}
