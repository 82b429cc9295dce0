/*
 * Shows the available rooms as buttons and forwards three button presses to callbacks. Show clones
 * one row prefab per room name under the scroll grid, labels it, and stores the Model's callbacks.
 * Awake wires the buttons to handlers that invoke those callbacks, and OnDestroy unhooks them.
 */
namespace UI
{
	using System;
	using System.Collections.Generic;
	using UniRx;
	using UnityEngine;

	public class UIGuestListView : UIView {

		public SpriteLoader spriteLoader4itemAtlas;
		GameObject RoomSelectObj;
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
			public List<string> roomList = null;
			public Action onButtonDecisionClicked = null;
			public Action onButtonCancelClicked = null;
			public Action onButtonSetupClicked = null;
		}

		/// <summary>
		/// The first Show adds the room buttons; a later Show keeps them.
		/// </summary>
		public override void Show(params object[] input) {
			// Because of this early return, a later Model's rooms and callbacks are ignored and
			// disposables is not recreated, so the callbacks from the first Show stay in use.
			if (this.transform.Find("RoomList/ScrollView/Grid").childCount > 0) {
				return;
			}
			var param = input[0] as Model;
			disposables = new CompositeDisposable();

			int cnt = 0;

			//List
			foreach(string room in param.roomList){
				GameObject newObj = Instantiate(RoomSelectObj);
				newObj.transform.parent = this.transform.Find("RoomList/ScrollView/Grid");
				// Rows are named Room0, Room1 and so on. The name must be set before the label
				// lookup below, which finds the row by that path.
				newObj.name = "Room" + cnt++;
				newObj.transform.localPosition = RoomSelectObj.transform.localPosition;
				newObj.transform.localScale = RoomSelectObj.transform.localScale;
				this.transform.Find("RoomList/ScrollView/Grid/" + newObj.name + "/Button/Label").GetComponent<UILabel>().text = room;

			}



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
			// Throws if no Show has stored this callback yet. The same holds for the two handlers
			// below.
			onButtonDecision();
		}

		public void OnButtonCancelClicked() {
			onButtonCancel();
		}

		public void OnButtonSetupClicked() {
			onButtonSetup();
		}





		void Awake() {
			RoomSelectObj = Resources.Load<GameObject>("Prefabs/UI/SubUI/UIButtonGuestRoomSelect");
			spriteLoader4itemAtlas = new SpriteLoader("AtlasOnRealTime/StageSelectAtlas");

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
