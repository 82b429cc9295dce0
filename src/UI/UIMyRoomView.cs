/*
 * Home menu that relays five button presses. Awake finds the guest, host, standalone, garage and
 * setup buttons and hooks each one to a handler that calls the matching callback stored by Show.
 * OnDestroy unhooks the buttons and clears the callbacks.
 */
namespace UI
{
	using System;
	using System.Collections.Generic;
	using UniRx;

	public class UIMyRoomView : UIView {
		public SpriteLoader spriteLoader4itemAtlas;
		UIButton buttonGuest;
		UIButton buttonHost;
		UIButton buttonStandalone;
		UIButton buttonGarage;
		UIButton buttonSetup;

		Action onButtonGuest;
		Action onButtonHost;
		Action onButtonStandalone;
		Action onButtonGarage;
		Action onButtonSetup;

		CompositeDisposable disposables;

		private bool cacheExitButtonEnabled;
		private bool cacheSetupButtonEnabled;

		public class Model {
			public Action onButtonGuestClicked = null;
			public Action onButtonHostClicked = null;
			public Action onButtonStandaloneClicked = null;
			public Action onButtonGarageClicked = null;
			public Action onButtonSetupClicked = null;
		}

		public override void Show(params object[] input) {
			var param = input[0] as Model;
			// Every Show stores the callbacks again, so the latest Model wins. Hide disposes the
			// set created here.
			disposables = new CompositeDisposable();

			onButtonGuest = param.onButtonGuestClicked;
			onButtonHost = param.onButtonHostClicked;
			onButtonStandalone = param.onButtonStandaloneClicked;
			onButtonGarage = param.onButtonGarageClicked;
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

		public void OnButtonGuestClicked() {
			// Throws if Show has not run, since the callback is still null. The other four
			// handlers behave the same way.
			onButtonGuest();
		}

		public void OnButtonHostClicked() {
			onButtonHost();
		}

		public void OnButtonStandaloneClicked() {
			onButtonStandalone();
		}

		public void OnButtonGarageClicked() {
			onButtonGarage();
		}

		public void OnButtonSetupClicked() {
			onButtonSetup();
		}





		void Awake() {
			spriteLoader4itemAtlas = new SpriteLoader("AtlasOnRealTime/UIRTSysAtlas");

			// Button1, Button2 and Button3 map to guest, host and standalone in that order. If a
			// name is missing from the hierarchy, Find returns null and the GetComponent call
			// throws.
			buttonGuest = this.transform.Find("Button1").GetComponent<UIButton>();
			buttonHost = this.transform.Find("Button2").GetComponent<UIButton>();
			buttonStandalone = this.transform.Find("Button3").GetComponent<UIButton>();
			buttonGarage   = this.transform.Find("ButtonGarage").GetComponent<UIButton>();
			buttonSetup    = this.transform.Find("ButtonSet").GetComponent<UIButton>();

			EventDelegate.Add(buttonGuest.onClick, OnButtonGuestClicked);
			EventDelegate.Add(buttonHost.onClick, OnButtonHostClicked);
			EventDelegate.Add(buttonStandalone.onClick, OnButtonStandaloneClicked);
			EventDelegate.Add(buttonGarage.onClick, OnButtonGarageClicked);
			EventDelegate.Add(buttonSetup.onClick, OnButtonSetupClicked);
		}

		void OnDestroy() {
			EventDelegate.Remove(buttonGuest.onClick, OnButtonGuestClicked);
			EventDelegate.Remove(buttonHost.onClick, OnButtonHostClicked);
			EventDelegate.Remove(buttonStandalone.onClick, OnButtonStandaloneClicked);
			EventDelegate.Remove(buttonGarage.onClick, OnButtonGarageClicked);
			EventDelegate.Remove(buttonSetup.onClick, OnButtonSetupClicked);
			onButtonGuest = null;
			onButtonHost = null;
			onButtonStandalone = null;
			onButtonGarage   = null;
			onButtonSetup    = null;
		}

		void Update() {

		}
	}
}
