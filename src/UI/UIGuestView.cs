/*
 * Room-entry dialog that only relays button presses. Show stores the three callbacks from its
 * Model, and Awake hooks the Decision, Cancel and Set buttons to handlers that invoke them.
 * OnDestroy unhooks the buttons and drops the callbacks.
 */
namespace UI
{
	using System;
	using System.Collections.Generic;
	using UniRx;

	public class UIGuestView : UIView {
		UIButton buttonDecision;
		UIButton buttonCancel;
		UIButton buttonSetup;

		Action onButtonDecision;
		Action onButtonCancel;
		Action onButtonSetup;

		CompositeDisposable disposables;

		private bool cacheExitButtonEnabled;
		private bool cacheSetupButtonEnabled;

		public class Model {
			public ReactiveProperty<string> roomNameProperty = null;
			public ReactiveProperty<string> passwdProperty = null;
			public Action onButtonDecisionClicked = null;
			public Action onButtonCancelClicked = null;
			public Action onButtonSetupClicked = null;
		}

		public override void Show(params object[] input) {
			var param = input[0] as Model;
			// Each Show replaces the callbacks, so the latest Model takes effect. Hide disposes
			// the set created here.
			disposables = new CompositeDisposable();

			onButtonDecision = param.onButtonDecisionClicked;
			onButtonCancel = param.onButtonCancelClicked;
			onButtonSetup = param.onButtonSetupClicked;
		}

		public override void Hide() {
			disposables.SafeDispose();
		}

		#region lock processing when dialog is displayed.
		public override void OnLock() {
		}

		public override void OnUnLock() {
		}
		#endregion

		public void OnButtonDecisionClicked() {
			// The handlers assume Show has already run. Before that the stored callbacks are null,
			// and invoking one throws.
			onButtonDecision();
		}

		public void OnButtonCancelClicked() {
			onButtonCancel();
		}

		public void OnButtonSetupClicked() {
			onButtonSetup();
		}

		void Awake() {
			buttonDecision = this.transform.Find("ButtonDecision").GetComponent<UIButton>();
			buttonCancel   = this.transform.Find("ButtonCancel").GetComponent<UIButton>();
			buttonSetup    = this.transform.Find("ButtonSet").GetComponent<UIButton>();

			EventDelegate.Add(buttonDecision.onClick, OnButtonDecisionClicked);
			EventDelegate.Add(buttonSetup.onClick, OnButtonSetupClicked);
			EventDelegate.Add(buttonCancel.onClick, OnButtonCancelClicked);
		}

		void OnDestroy() {
			EventDelegate.Remove(buttonDecision.onClick, OnButtonDecisionClicked);
			EventDelegate.Remove(buttonCancel.onClick, OnButtonCancelClicked);
			EventDelegate.Remove(buttonSetup.onClick, OnButtonSetupClicked);
			onButtonDecision = null;
			onButtonCancel   = null;
			onButtonSetup    = null;
		}

		void Update() {

		}
	}
}
