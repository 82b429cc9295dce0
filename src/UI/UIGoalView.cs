/*
 * Builds a results board. Show clones one prefab row per player, parks each row off to the right,
 * and keeps its resting position and label references in parallel lists indexed by rank. ShowLine
 * fills the row for a zero-based rank and slides it 80 units left per call until it snaps to x 0.
 * For the local player's row, ShowLine also works out how far the grid must scroll. Once that row
 * has arrived, Update raises the grid each frame until it reaches that height, and the OK button
 * forwards to the callback from the Model.
 */
namespace UI
{
	using System;
	using System.Collections.Generic;
	using UniRx;
	using UnityEngine;

	public class UIGoalView : UIView {
		UIButton buttonOk;
		GameObject timeRecordObj;
		GameObject timeRecordGridObj;
		int pleyerMax;
		int playRanking;
		float rankingMove;
		/// <summary>
		/// Parallel lists filled by Show in rank order, so index i in each one refers to the row
		/// named TimeRecord-i.
		/// </summary>
		List<GameObject> timeRecordObjList = new List<GameObject>();
		List<Vector3> timeRecordV3List = new List<Vector3>();
		List<UILabel> numLabalList = new List<UILabel>();
		List<UILabel> nameLabalList = new List<UILabel>();
		List<UILabel> recordLabalList = new List<UILabel>();
		List<UILabel> iLabalList = new List<UILabel>();
		List<UILabel> goldLabalList = new List<UILabel>();
		List<UI2DSprite> icon2DSprlList = new List<UI2DSprite>();
		List<GameObject> timeRecordFxObjList = new List<GameObject>();
		/// <summary>
		/// Gold reward per zero-based rank, so rank 1 shows 10000gold. It holds eight entries.
		/// </summary>
		int[] goaLCooin = {10000, 5000, 3000, 1000, 500, 300, 200, 100};
		string rankingColor;
		/// <summary>
		/// Set by ShowLine once the player's row reaches x 0. Update reads it to start scrolling
		/// the grid.
		/// </summary>
		bool rankingScroll;

		public SpriteLoader AtlasMarkerPath;

		Action onButtonOk;

		CompositeDisposable disposables;

		public class Model {
			public Action onButtonOkClicked = null;
			public int    playerMax;
		}

		public override void Show(params object[] input) {
			var param = input[0] as Model;
			disposables = new CompositeDisposable();

			//count max player
			pleyerMax = param.playerMax;

			//見えない枠を作って順位を設定
			for(int i = 0; i < pleyerMax; i++){
				Debug.Log(i);
				GameObject newObj = Instantiate(timeRecordObj);
				newObj.transform.parent = this.transform.Find("Record-Scroll/Grid");
				// The name must be set before the label lookups below, which find each label by
				// the path Record-Scroll/Grid/TimeRecord-i.
				newObj.name = "TimeRecord-" + i;
				newObj.transform.localPosition = timeRecordObj.transform.localPosition;
				newObj.transform.localScale = timeRecordObj.transform.localScale;
				newObj.gameObject.SetActive(true);

				timeRecordObjList.Add(newObj);
				numLabalList.Add(this.transform.Find("Record-Scroll/Grid/" + newObj.name + "/Label/Num").GetComponent<UILabel>());
				nameLabalList.Add(this.transform.Find("Record-Scroll/Grid/" + newObj.name + "/Label/Name").GetComponent<UILabel>());
				recordLabalList.Add(this.transform.Find("Record-Scroll/Grid/" + newObj.name + "/Label/Record").GetComponent<UILabel>());
				iLabalList.Add(this.transform.Find("Record-Scroll/Grid/" + newObj.name + "/Label/I").GetComponent<UILabel>());
				goldLabalList.Add(this.transform.Find("Record-Scroll/Grid/" + newObj.name + "/Label/Gold").GetComponent<UILabel>());
				icon2DSprlList.Add(this.transform.Find("Record-Scroll/Grid/" + newObj.name + "/Label/Icon").GetComponent<UI2DSprite>());
				timeRecordFxObjList.Add(newObj.transform.Find("Fx").gameObject);

				// Rows start at x 1300, off to the right, and stack downward: i 0 at y 120, i 1 at
				// -15, then -140 per step from i 2, so i 2 is at -140 and i 3 at -280.
				if(i == 0){
					newObj.transform.localPosition = new Vector3(1300,120,0);
				}else if(i == 1){
					newObj.transform.localPosition = new Vector3(1300,-15,0);
				}else{
					newObj.transform.localPosition = new Vector3(1300,-140 * (i-1),0);
				}
				// The start position is kept so ShowLine can snap the row to x 0 while keeping its
				// y and z.
				timeRecordV3List.Add(newObj.transform.localPosition);
			}

			onButtonOk = param.onButtonOkClicked;
		}

		public override void Hide() {
			disposables.SafeDispose();
		}

		public void OnButtonOkClicked() {
			// Throws if Show has not yet stored a callback, since it is still null.
			onButtonOk();
		}

		#region lock processing when dialog is displayed.
		public override void OnLock() {
		}

		public override void OnUnLock() {
		}
		#endregion



		/// <summary>
		/// num is the zero-based rank and must be below both the row count from Show and the eight
		/// entries of goaLCooin. Each call moves the row one step, so bringing a row in takes
		/// repeated calls.
		/// </summary>
		public void ShowLine(int num,string user, int record, int iconNum, bool player){

			rankingColor = string.Empty;

			try{
				
			}catch(Exception e){
				Debug.Log(num+ ", " +  numLabalList.Count + ", " + e);

			}

			///
			///自機は色を変える
			///
			if(player){
				playRanking = num+1;
				// rankingMove is the grid height that brings the player's row into view. The top
				// three need none and rank 4 needs 435. Each later rank adds 140, and the last
				// three ranks share one value. With pleyerMax 8, rank 5 gives 575 and ranks 6 to 8
				// all give 715.
				if(playRanking <= 3){
					rankingMove = 0;
				}else if(playRanking == 4){
					rankingMove = 435;
				}else if(playRanking >= pleyerMax -2 ){
					rankingMove = 435 + 140 * (pleyerMax-2-4);
				}else{
					rankingMove = 435 + 140 * (num - 3);
				}

				// NGUI-style color tag placed before each text of the player's row. Other rows
				// keep the empty prefix set above.
				rankingColor = "[6EFFF6]";
				timeRecordFxObjList[num].SetActive(true);
			}





			/// 
			/// 表示更新
			/// 






			//　順位
			numLabalList[num].text = rankingColor + (num+1);
			goldLabalList[num].text = rankingColor + goaLCooin[num].ToString() + "gold";
			iLabalList[num].text = rankingColor + "位";

			//マシーン画像
			eMachineColor mc = eMachineColor.Color00;
			if(player){
				mc = eMachineColor.Color01;
			}
			int iconInder = iconNum;
			// Values above 1000 have 1000 removed, so 1003 and 3 pick the same marker, while 1000
			// itself stays as it is.
			if(iconNum > 1000){//1000より大きければ
				iconInder = iconInder - 1000;
			}
			// The sprite name joins the icon index with the color's integer value: the player uses
			// Color01 and everyone else Color00.
			icon2DSprlList[num].GetComponent<UI2DSprite>().sprite2D =  AtlasMarkerPath.GetSprite(string.Format("marker_{0}_{1}", iconInder, (int)mc));

			//　プレイヤー名
			nameLabalList[num].text = rankingColor + user;

			//　記録
			var ts = new System.TimeSpan(0, 0, record);
			// Only minutes and seconds are shown. 125 seconds gives 02:05, and 3725 seconds also
			// gives 02:05 because the hour is dropped.
			recordLabalList[num].text = rankingColor + ts.Minutes.ToString().PadLeft(2, '0') + ":" + ts.Seconds.ToString().PadLeft(2, '0');

			//位置移動
			if(timeRecordObjList[num].transform.localPosition.x > 0){
				timeRecordObjList[num].transform.localPosition -= new Vector3(80,0,0);
				if(timeRecordObjList[num].transform.localPosition.x <= 0){
					Vector3 v = timeRecordV3List[num];
					Vector3 vv = new Vector3(0,v.y,v.z);
					timeRecordObjList[num].transform.localPosition = vv;
				}
			}

			// Scrolling starts only after the player's own row has finished sliding in.
			if(player){
				if(timeRecordObjList[num].transform.localPosition.x <= 0){
					rankingScroll = true;
				}
			}












		}









			//以下要素は書き換えない
		void Awake() {
			AtlasMarkerPath = new SpriteLoader("AtlasOnRealTime/MarkerAtlasNew");
			buttonOk = this.transform.Find("Button-Ok").GetComponent<UIButton>();
			timeRecordObj = Resources.Load<GameObject>("Prefabs/UI/SubUI/UITimeRecord");
			// Found by a scene-wide search, whereas Show looks the grid up under this view.
			timeRecordGridObj = GameObject.Find("Record-Scroll/Grid");


			EventDelegate.Add(buttonOk.onClick, OnButtonOkClicked);
		}

		void OnDestroy() {
			EventDelegate.Remove(buttonOk.onClick, OnButtonOkClicked);
			onButtonOk = null;
		}

		void Update() {
			if(rankingScroll){
				// Raises the grid by 0.01 world units per frame while its local y is below
				// rankingMove.
				if(timeRecordGridObj.transform.localPosition.y < rankingMove){
					timeRecordGridObj.transform.position += new Vector3(0,0.01f,0);
				}

			}
		}
	}
}
