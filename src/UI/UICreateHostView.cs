/*
 * Mirrors a reactive room-name string into a label and forwards five buttons to callbacks from the
 * model. Awake caches the label and buttons by path and wires the clicks. Show subscribes to the
 * name and copies the delegates, and Hide disposes the subscription. OnDestroy unwires the buttons
 * and drops the delegates, so Awake must precede Show and Show must precede any click.
 */
using System;
using UniRx;

namespace UI
{
	public class UICreateHostView : UIView
	{
		public class Model
		{
			public ReactiveProperty<string> roomNameProperty;
			public Action onButtonCancelClicked;
			public Action onButtonDecisionClicked;
			public Action onButtonRoomCreateClicked;
			public Action onButtonPasswdClicked;
			public Action onButtonSetupClicked;
		}

		public SpriteLoader spriteLoader4itemAtlas;
		UILabel roomName;
		UIButton buttonCancel;
		UIButton buttonDecision;
		UIButton buttonRoomCreate;
		UIButton buttonPasswd;
		UIButton buttonSetup;

		Action onButtonCancel;
		Action onButtonDecision;
		Action onButtonRoomCreate;
		Action onButtonPasswd;
		Action onButtonSetup;

		CompositeDisposable disposables;
		bool cacheExitButtonEnabled;
		bool cacheSetupButtonEnabled;

		public override void Show(params object[] input)
		{
			Model model = input[0] as Model;

			disposables = new CompositeDisposable();
			// The property emits its current value on subscribe, so the label is filled at once
			// and then follows each change until Hide.
			model.roomNameProperty.Subscribe(n => roomName.text = n).AddTo(disposables);

			onButtonCancel = model.onButtonCancelClicked;
			onButtonDecision = model.onButtonDecisionClicked;
			onButtonRoomCreate = model.onButtonRoomCreateClicked;
			onButtonPasswd = model.onButtonPasswdClicked;
			onButtonSetup = model.onButtonSetupClicked;
		}

		public override void Hide()
		{
			// After Hide the label keeps its last text but stops following the property. A later
			// Show subscribes again in a new container.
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

		public void OnButtonRoomCreateClicked()
		{
			onButtonRoomCreate();
		}

		public void OnButtonPasswdClicked()
		{
			onButtonPasswd();
		}

		public void OnButtonSetupClicked()
		{
			onButtonSetup();
		}

		void Awake()
		{
			spriteLoader4itemAtlas = new SpriteLoader("AtlasOnRealTime/UIRTSysAtlas");
			roomName = transform.Find("Window/InputHostName/Label").GetComponent<UILabel>();
			buttonCancel = transform.Find("ButtonCancel").GetComponent<UIButton>();
			buttonDecision = transform.Find("ButtonDecision").GetComponent<UIButton>();
			buttonRoomCreate = transform.Find("ButtonRoomCreate").GetComponent<UIButton>();
			buttonPasswd = transform.Find("ButtonPasswd").GetComponent<UIButton>();
			buttonSetup = transform.Find("ButtonSet").GetComponent<UIButton>();
			EventDelegate.Add(buttonCancel.onClick, OnButtonCancelClicked);
			EventDelegate.Add(buttonDecision.onClick, OnButtonDecisionClicked);
			EventDelegate.Add(buttonRoomCreate.onClick, OnButtonRoomCreateClicked);
			EventDelegate.Add(buttonPasswd.onClick, OnButtonPasswdClicked);
			EventDelegate.Add(buttonSetup.onClick, OnButtonSetupClicked);
		}

		void OnDestroy()
		{
			EventDelegate.Remove(buttonCancel.onClick, OnButtonCancelClicked);
			EventDelegate.Remove(buttonDecision.onClick, OnButtonDecisionClicked);
			EventDelegate.Remove(buttonRoomCreate.onClick, OnButtonRoomCreateClicked);
			EventDelegate.Remove(buttonPasswd.onClick, OnButtonPasswdClicked);
			EventDelegate.Remove(buttonSetup.onClick, OnButtonSetupClicked);
			// Clearing the delegates drops this view's references to the model's callbacks once
			// the buttons are unwired.
			onButtonCancel = null;
			onButtonDecision = null;
			onButtonRoomCreate = null;
			onButtonPasswd = null;
			onButtonSetup = null;
		}

		void Update()
		{
		}
	}
}
