/*
 * Machine picker. The first Show builds one button per machine entry under the scroll grid and
 * caches each machine's name and six stats in machineParaArray, indexed by machine number. It
 * disables every machine except number 2. A button press calls OnTouch_MachineButton with that
 * number, which fills the detail labels with the cached name and star ratings and then forwards
 * the number to the Model's callback object. Later Shows only re-lay the grid, and three more
 * buttons forward to Model callbacks.
 */
namespace UI
{
	using System;
	using System.Collections.Generic;
	using UniRx;
	using UnityEngine;

	public class UIMachineSelectView : UIView {

		//UIベース
		MonoBehaviour callback; 
		//マシンパラメーター
		public SpriteLoader spriteLoader4itemAtlas;
		UILabel machineNameLabel;
		UILabel machineParaLabel1;
		UILabel machineParaLabel2;
		UILabel machineParaLabel3;
		UILabel machineParaLabel4;
		UILabel machineParaLabel5;
		UILabel machineParaLabel6;
		GameObject machineSelectObj;

		UIButton buttonTabStage;
		UIButton buttonStart;
		UIButton buttonReturn;

		Action onButtonTabStage;
		Action onButtonStart;
		Action onButtonReturn;

		CompositeDisposable disposables;

		private bool cacheExitButtonEnabled;
		private bool cacheSetupButtonEnabled;

		/// <summary>
		/// Rows are machine numbers and must lie in 0 to 8. Column 0 holds the name, 1 to 6 the
		/// stat values, and 7 the text shown after the slash.
		/// </summary>
		string[,] machineParaArray = new string[9,9];

		public class Model {
			public List<List<string>> MachineList = null;
			public Action onButtonTabStageClicked = null;
			public Action onButtonStartClicked = null;
			public Action onButtonReturnClicked = null;
			public MonoBehaviour callback = null;

		}

		public override void Show(params object[] input) {

			//一度生成したらそのまま表示↓
			if(this.transform.Find("TabMachineFrame/ScrollView/Grid").childCount > 0){
				GameObject.Find("TabMachineFrame/ScrollView/Grid").GetComponent<UIGrid>().Reposition();
				return;
			}


			// Each machine entry is a list of at least nine strings: 0 the machine number as text,
			// 1 to 6 the stats, 7 the name, and 8 the text shown after the name.
			var param = input[0] as Model;
			callback = param.callback;
			disposables = new CompositeDisposable();

			//List
			foreach(List<string> mchlist in param.MachineList){
				// The grid is found by a scene-wide search, but the rows are looked up below under
				// this view, so both must resolve to the same grid.
				GameObject newObj = NGUITools.AddChild(GameObject.Find("TabMachineFrame/ScrollView/Grid"), machineSelectObj);
				// The row is named after the machine number, which the path lookups below depend
				// on. Two entries with the same number would share one path.
				newObj.name = mchlist[0];

				UI2DSprite uI2DSprite = this.transform.Find("TabMachineFrame/ScrollView/Grid/" + mchlist[0] + "/Img").GetComponent<UI2DSprite>();
				uI2DSprite.sprite2D =  spriteLoader4itemAtlas.GetSprite("Machine" + mchlist[0]); 
				this.transform.Find("TabMachineFrame/ScrollView/Grid/" + mchlist[0] + "/Label").GetComponent<UILabel>().text = mchlist[7];

				UIButton uIButton = this.transform.Find("TabMachineFrame/ScrollView/Grid/" + mchlist[0] + "/ButtonBg").GetComponent<UIButton>(); 

				///マシン2以外は使用不可にする
				if(Convert.ToInt32(mchlist[0]) != 2) {
					uI2DSprite.color = MySetting.DisableMulColor;
					Debug.Log("[OpenBeta]UIMachineSelectView.Show(): Button disabled: " + Convert.ToInt32(mchlist[0]));
					uIButton.defaultColor = MySetting.DisableMulColor;
					uIButton.enabled = false;
				}

				// NGUI calls the method of this name, passing the machine number stored in its
				// first parameter.
				EventDelegate myDelegate = new EventDelegate(this, "OnTouch_MachineButton");
				myDelegate.parameters[0].value = Convert.ToInt32(mchlist[0]); // マシン番号
				uIButton.onClick.Add(myDelegate);

				machineParaArray[Convert.ToInt32(mchlist[0]),0] = mchlist[7];
				machineParaArray[Convert.ToInt32(mchlist[0]),7] = mchlist[8];
				machineParaArray[Convert.ToInt32(mchlist[0]),1] = mchlist[1];
				machineParaArray[Convert.ToInt32(mchlist[0]),2] = mchlist[2];
				machineParaArray[Convert.ToInt32(mchlist[0]),3] = mchlist[3];
				machineParaArray[Convert.ToInt32(mchlist[0]),4] = mchlist[4];
				machineParaArray[Convert.ToInt32(mchlist[0]),5] = mchlist[5];
				machineParaArray[Convert.ToInt32(mchlist[0]),6] = mchlist[6];

			}





			onButtonTabStage = param.onButtonTabStageClicked;
			onButtonStart = param.onButtonStartClicked;
			onButtonReturn = param.onButtonReturnClicked;

			GameObject.Find("TabMachineFrame/ScrollView/Grid").GetComponent<UIGrid>().Reposition();
		}

		public void OnTouch_MachineButton(int inMachineID) {
			// The number must be one that Show filled. For any other row the stored strings are
			// null, and StarStringChenge throws.
			machineNameLabel.text = machineParaArray[inMachineID,0] + " / " + machineParaArray[inMachineID,7];
			machineParaLabel1.text = StarStringChenge(machineParaArray[inMachineID,1]);
			machineParaLabel2.text = StarStringChenge(machineParaArray[inMachineID,2]);
			machineParaLabel3.text = StarStringChenge(machineParaArray[inMachineID,3]);
			machineParaLabel4.text = StarStringChenge(machineParaArray[inMachineID,4]);
			machineParaLabel5.text = StarStringChenge(machineParaArray[inMachineID,5]);
			machineParaLabel6.text = StarStringChenge(machineParaArray[inMachineID,6]);
			// SendMessage calls a method of this name on the components of the callback's
			// GameObject, so the receiver needs a matching method taking an int.
			callback.SendMessage("OnTouch_MachineButton", inMachineID);
		}

		public string StarStringChenge(string para){

			string showStar = string.Empty;

			// Appends one star per unit: 3 gives ★★★, while 0 or a negative value gives an empty
			// string. Non-numeric text throws.
			for(int i=1;i<=int.Parse(para);i++){
				showStar += "★";
			}



			return showStar;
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

		/// <summary>
		/// Throws if no Show has stored a callback yet. The two handlers below behave the same way.
		/// </summary>
		public void OnButtonTabStageClicked() {
			onButtonTabStage();
		}

		public void OnButtonStartClicked() {
			onButtonStart();
		}

		public void OnButtonReturnClicked() {
			onButtonReturn();
		}





		void Awake() {
			machineSelectObj = Resources.Load<GameObject>("Prefabs/UI/SubUI/UIButtonMachineSelect");
			spriteLoader4itemAtlas = new SpriteLoader("AtlasOnRealTime/MachineSelecAtlas");

			buttonTabStage   = this.transform.Find("TabMachineFrame/TabStage/ButtonBg").GetComponent<UIButton>();
			buttonStart   = this.transform.Find("ButtonStart").GetComponent<UIButton>();
			buttonReturn   = this.transform.Find("ButtonReturn").GetComponent<UIButton>();

			machineNameLabel = this.transform.Find("MoreDetail/LabelName").GetComponent<UILabel>();
			machineParaLabel1 = this.transform.Find("MoreDetail/LabelStatusPara1").GetComponent<UILabel>();
			machineParaLabel2 = this.transform.Find("MoreDetail/LabelStatusPara2").GetComponent<UILabel>();
			machineParaLabel3 = this.transform.Find("MoreDetail/LabelStatusPara3").GetComponent<UILabel>();
			machineParaLabel4 = this.transform.Find("MoreDetail/LabelStatusPara4").GetComponent<UILabel>();
			machineParaLabel5 = this.transform.Find("MoreDetail/LabelStatusPara5").GetComponent<UILabel>();
			machineParaLabel6 = this.transform.Find("MoreDetail/LabelStatusPara6").GetComponent<UILabel>();


			EventDelegate.Add(buttonTabStage.onClick, OnButtonTabStageClicked);
			EventDelegate.Add(buttonStart.onClick, OnButtonStartClicked);
			EventDelegate.Add(buttonReturn.onClick, OnButtonReturnClicked);
		}

		void OnDestroy() {
			EventDelegate.Remove(buttonTabStage.onClick, OnButtonTabStageClicked);
			EventDelegate.Remove(buttonStart.onClick, OnButtonStartClicked);
			EventDelegate.Remove(buttonReturn.onClick, OnButtonReturnClicked);
			onButtonTabStage = null;
			onButtonStart   = null;
			onButtonReturn   = null;
		}

		void Update() {

		}
	}
}
