/*
 * Header bar showing the player's name, money, up to three life hearts and a recovery countdown.
 * Show reads the name once and subscribes to the money, life and recovery-time properties of its
 * Model. The subscriptions are collected in disposables, so Hide or the next Show can end them.
 * The present button forwards to a callback from the Model.
 */
namespace UI
{
	using System;
	using System.Collections.Generic;
	using UniRx;

	public class UIHeaderMenuView : UIView {

		//UIベース
		UILabel playerName;
		UILabel money;
		UILabel lifeRecoveryTime;
		UIButton buttonPresent;
		/// <summary>
		/// Bounds for the shown money: index 0 is the floor and index 1 the cap.
		/// </summary>
		int[] moneyMax = {0, 999999999};
		public SpriteLoader spriteLoader4itemAtlas;
		/// <summary>
		/// Slot 0 stays unset. Slots 1 to 4 hold Hart1 to Hart4, matching the indexes used by the
		/// life subscription.
		/// </summary>
		UI2DSprite[] lifeImgArray = new UI2DSprite[5];

		Action onButtonPresent;

		CompositeDisposable disposables;

		public class Model {
			public ReactiveProperty<string> playerNameProperty = null;
			public ReactiveProperty<int>    moneyProperty = null;
			public ReactiveProperty<int>    lifeProperty = null;
			public ReactiveProperty<float>    lifeRecoveryTimeProperty = null;
			public Action onButtonPresentClicked = null;
		}

		public override void Show(params object[] input) {
			var param = input[0] as Model;
			// A Show without Hide (Redraw) ends the earlier subscriptions first.
			disposables.SafeDispose();
			disposables = new CompositeDisposable();

			//Name
			playerName.text = param.playerNameProperty.Value;

			//Money
			param.moneyProperty
				.Subscribe(m => {
					// Clamps into the bounds: -5 shows 0 gold, 1234 shows 1234 gold, and anything
					// at or above 999999999 shows the cap.
					int showMoney = m <= moneyMax[0] ? moneyMax[0] : m;
					showMoney = showMoney >= moneyMax[1] ? moneyMax[1] : showMoney;
					money.text = showMoney + " gold";
				})
				.AddTo(disposables);


			//Life
			param.lifeProperty
				.Subscribe(l => {
					// Life is capped at 3 for display, and only hearts 1 to 3 are touched. All
					// three are reset to UISys_0101, then the first showLife hearts get
					// UISys_0102, so a life of 2 marks hearts 1 and 2. Zero or a negative value
					// marks none.
					int showLife = l >= 4 ? 3 : l;
					lifeImgArray[1].GetComponent<UI2DSprite>().sprite2D =  spriteLoader4itemAtlas.GetSprite(string.Format("UISys_0101")); 
					lifeImgArray[2].GetComponent<UI2DSprite>().sprite2D =  spriteLoader4itemAtlas.GetSprite(string.Format("UISys_0101")); 
					lifeImgArray[3].GetComponent<UI2DSprite>().sprite2D =  spriteLoader4itemAtlas.GetSprite(string.Format("UISys_0101")); 
					for (int i = 1 ; i <= showLife ; i++){
						lifeImgArray[i].GetComponent<UI2DSprite>().sprite2D =  spriteLoader4itemAtlas.GetSprite(string.Format("UISys_0102")); 
					}
				})
				.AddTo(disposables);

			//LifeRecoveryTime
			param.lifeRecoveryTimeProperty
				.Subscribe(lrt => {
					// ReactiveProperty pushes its current value to a new subscriber, so this label
					// and the two above are filled as soon as Show runs.
					lifeRecoveryTime.text = TimeHMS(lrt);
				})
				.AddTo(disposables);




			onButtonPresent = param.onButtonPresentClicked;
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

		public void OnButtonPresentClicked() {
			onButtonPresent();
		}

		/// <summary>
		/// Formats seconds as mm:ss. The hours are computed but not shown, so 3725 seconds displays
		/// as 02:05. Seconds are rounded first, so 59.6 seconds shows as 01:00.
		/// </summary>
		public string TimeHMS(float ss){
			ss       = (int)(ss + 0.5f);
			float h  = ss / 3600;
			ss       = ss % 3600;
			float mm = (int)(ss / 60);
			ss       = ss % 60;
			float s  = ss;
			// The format sections are positive;negative;zero, so a negative remainder shows in
			// brackets. For example, -3.2 becomes -2 after adding 0.5 and truncating, and prints
			// as 00:[02].
			return mm.ToString("00;[00];00")+ ":" + s.ToString("00;[00];00");
		}


		void Awake() {
			playerName = this.transform.Find("WindowName/Label").GetComponent<UILabel>();
			money = this.transform.Find("WindowMoney/Label").GetComponent<UILabel>();
			lifeImgArray[1] = this.transform.Find("WindowLife/Hart1").GetComponent<UI2DSprite>();
			lifeImgArray[2] = this.transform.Find("WindowLife/Hart2").GetComponent<UI2DSprite>();
			lifeImgArray[3] = this.transform.Find("WindowLife/Hart3").GetComponent<UI2DSprite>();
			lifeImgArray[4] = this.transform.Find("WindowLife/Hart4").GetComponent<UI2DSprite>();
			lifeRecoveryTime = this.transform.Find("WindowPre/LabelLifeRecoveryTime").GetComponent<UILabel>();

			spriteLoader4itemAtlas = new SpriteLoader("AtlasOnRealTime/UIRTSysAtlas");

			buttonPresent   = this.transform.Find("WindowPre/ButtonPre").GetComponent<UIButton>();

			EventDelegate.Add(buttonPresent.onClick, OnButtonPresentClicked);

		}

		void OnDestroy() {
			EventDelegate.Remove(buttonPresent.onClick, OnButtonPresentClicked);
			onButtonPresent = null;
		}

		void Update() {

		}
	}
}
