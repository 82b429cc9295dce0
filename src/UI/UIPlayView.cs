/*
 * Keeps the race HUD in step with a Model. Awake finds every widget by its child path and wires
 * the item buttons, so it must run before Show. Show takes the Model from its first argument and
 * subscribes a redraw to each reactive property, collecting the subscriptions so that Hide can end
 * them together. UniRx's ReactiveProperty sends its current value on subscribe, so every widget is
 * filled as soon as Show runs. Item button clicks come back through OnButtonItemClicked, which
 * passes the held item's id and its slot to the Model's callback.
 */
namespace UI
{
	using System;
	using System.Collections.Generic;
	using UniRx;
	using UnityEngine;

	/// <summary>
	/// The race HUD: HP, dash, speed, coins, time, distance toward the goal, the items (a button
	/// each), gear, terrain layer and tachometer, each following its property of the Model.
	/// </summary>
	public class UIPlayView : UIView {

		/// <summary>
		/// Only the ReactiveProperty members trigger redraws. The plain fields (quickMax,
		/// mghSpeedMax, goalPositionX, itemIds) are read during a redraw, so a change to one of
		/// them shows only on the next emission of a related property.
		/// </summary>
		public class Model {
			public ReactiveProperty<float> nowEnProperty;
			public ReactiveProperty<float> nowQuickProperty;
			public ReactiveProperty<float> enMaxProperty;
			public ReactiveProperty<float> nowTakoProperty;
			public ReactiveProperty<float> takoMaxProperty;
			public ReactiveProperty<int>   nowCoinProperty;
			public ReactiveProperty<int>   nowTimeProperty;
			public ReactiveProperty<int>   nowMgmProperty;
			public float quickMax;
			public Action<int, int> onButtonItemClicked;
			/// <summary>
			/// The count's value itself is ignored, because RedrawItems reads itemIds. The list
			/// must already hold the new items when the count changes.
			/// </summary>
			public ReactiveProperty<int>   itemCountProerty;
			public List<int> itemIds;
			public ReactiveProperty<int>   nowGearProperty;
			public ReactiveProperty<eGearType> nowGearTypeProperty;
			public float mghSpeedMax;
			public ReactiveProperty<eTerrain> stratumProperty;
			public float goalPositionX;
			public ReactiveProperty<float> nowTakometerProperty;
		}

		/// <summary>
		/// Sizes both arrays and every slot loop, so the screen needs children Items/Item0 up to
		/// Items/Item2.
		/// </summary>
		const int ItemSlotCount = 3;

		UI2DSprite hpGauge;
		UI2DSprite dashGauge;
		UI2DSprite speedGauge;
		UILabel speedLabel;
		UILabel coinLabel;
		UILabel timeLabel;
		UILabel distanceLabel;
		UI2DSprite courseGauge;
		UILabel gearLabel;
		UILabel stratumLabel;
		Transform tachometerNeedle;
		UIButton[] itemButtons = new UIButton[ItemSlotCount];
		/// <summary>
		/// Kept so that OnDestroy removes the exact delegates that Awake added.
		/// </summary>
		EventDelegate.Callback[] itemCallbacks = new EventDelegate.Callback[ItemSlotCount];

		Model model;
		CompositeDisposable disposables;

		public override void Show(params object[] input) {
			model = input[0] as Model;
			disposables = new CompositeDisposable();

			// HP and dash
			model.nowEnProperty.Subscribe(_ => hpGauge.fillAmount = Ratio(model.nowEnProperty.Value, model.enMaxProperty.Value)).AddTo(disposables);
			// Both the current value and the maximum are subscribed, and each reads both Values,
			// so the gauge follows a change in either one. For example, 30 of 120 fills it to
			// 0.25.
			model.enMaxProperty.Subscribe(_ => hpGauge.fillAmount = Ratio(model.nowEnProperty.Value, model.enMaxProperty.Value)).AddTo(disposables);
			model.nowQuickProperty.Subscribe(q => dashGauge.fillAmount = Ratio(q, model.quickMax)).AddTo(disposables);

			// Speed, shown against the speed shown at most
			model.nowTakoProperty.Subscribe(s => {
				speedGauge.fillAmount = Ratio(s, model.mghSpeedMax);
				// The cast truncates toward zero, so 87.9 shows as "87".
				speedLabel.text = ((int)s).ToString();
			}).AddTo(disposables);

			model.nowCoinProperty.Subscribe(c => coinLabel.text = c.ToString()).AddTo(disposables);
			// Whole seconds are shown as minutes:seconds. 125 gives "02:05", and 6000 gives
			// "100:00", because minutes are not capped at two digits.
			model.nowTimeProperty.Subscribe(t => timeLabel.text = string.Format("{0:00}:{1:00}", t / 60, t % 60)).AddTo(disposables);

			// Distance and the course map toward the goal
			model.nowMgmProperty.Subscribe(m => {
				// The goal is truncated before subtracting, and the result is kept at zero or
				// above. With a goal of 1000.7 and m = 400 this shows "600m", and past the goal it
				// shows "0m".
				distanceLabel.text = Mathf.Max(0, (int)model.goalPositionX - m) + "m";
				courseGauge.fillAmount = Ratio(m, model.goalPositionX);
			}).AddTo(disposables);

			model.itemCountProerty.Subscribe(_ => RedrawItems()).AddTo(disposables);

			model.nowGearProperty.Subscribe(_ => RedrawGear()).AddTo(disposables);
			model.nowGearTypeProperty.Subscribe(_ => RedrawGear()).AddTo(disposables);

			model.stratumProperty.Subscribe(s => stratumLabel.text = s.ToString()).AddTo(disposables);

			// Mathf.Lerp clamps n to 0..1, so the needle never turns past the two angles from
			// MySetting.
			model.nowTakometerProperty.Subscribe(n => tachometerNeedle.localEulerAngles =
				new Vector3(0f, 0f, Mathf.Lerp(MySetting.TacoMeterAngleMinMax.x, MySetting.TacoMeterAngleMinMax.y, n))).AddTo(disposables);
		}

		/// <summary>
		/// After Hide, model changes no longer reach the widgets. The null model makes
		/// OnButtonItemClicked ignore clicks.
		/// </summary>
		public override void Hide() {
			disposables.SafeDispose();
			model = null;
		}

		/// <summary>
		/// A zero or negative max gives 0 instead of a division by zero, and any other result is
		/// clamped to 0..1.
		/// </summary>
		static float Ratio(float value, float max) {
			return max > 0f ? Mathf.Clamp01(value / max) : 0f;
		}

		/// <summary>
		/// The first items held, one a slot, each with its icon; slots past them are hidden.
		/// </summary>
		void RedrawItems() {
			var loader = GameSceneData.Instance.itemSpriteLoader;
			for (int i = 0; i < ItemSlotCount; i++) {
				bool isHeld = i < model.itemIds.Count;
				itemButtons[i].gameObject.SetActive(isHeld);
				// With no loader the slots are still shown or hidden, but their icons are left as
				// they were.
				if (isHeld && loader != null) {
					// The id is appended to a fixed prefix as a decimal number, so id 3 gives
					// "item-slot-003" and id 12 gives "item-slot-0012".
					itemButtons[i].GetComponent<UI2DSprite>().sprite2D = loader.GetSprite("item-slot-00" + model.itemIds[i]);
				}
			}
		}

		void RedrawGear() {
			gearLabel.text = model.nowGearTypeProperty.Value == eGearType.auto ? "AT" : model.nowGearProperty.Value.ToString();
		}

		void OnButtonItemClicked(int slot) {
			// Ignores clicks after Hide, or on a slot past the held items.
			if (model == null || slot >= model.itemIds.Count) return;
			model.onButtonItemClicked.Call(model.itemIds[slot], slot);
		}

		/// <summary>
		/// Any child path that is missing throws here, because Find gives null and GetComponent is
		/// then called on it.
		/// </summary>
		void Awake() {
			hpGauge          = this.transform.Find("HP/Gauge").GetComponent<UI2DSprite>();
			dashGauge        = this.transform.Find("Dash/Gauge").GetComponent<UI2DSprite>();
			speedGauge       = this.transform.Find("Speed/Gauge").GetComponent<UI2DSprite>();
			speedLabel       = this.transform.Find("Speed/Label").GetComponent<UILabel>();
			coinLabel        = this.transform.Find("Coin/Label").GetComponent<UILabel>();
			timeLabel        = this.transform.Find("Time/Label").GetComponent<UILabel>();
			distanceLabel    = this.transform.Find("Course/Label").GetComponent<UILabel>();
			courseGauge      = this.transform.Find("Course/Gauge").GetComponent<UI2DSprite>();
			gearLabel        = this.transform.Find("Gear/Label").GetComponent<UILabel>();
			stratumLabel     = this.transform.Find("Stratum/Label").GetComponent<UILabel>();
			tachometerNeedle = this.transform.Find("Tachometer/Needle");
			for (int i = 0; i < ItemSlotCount; i++) {
				// A C# for loop shares one variable across iterations. Without this copy, every
				// callback would see i's final value, 3.
				int slot = i;
				itemButtons[i] = this.transform.Find("Items/Item" + i).GetComponent<UIButton>();
				itemCallbacks[i] = () => OnButtonItemClicked(slot);
				EventDelegate.Add(itemButtons[i].onClick, itemCallbacks[i]);
			}
		}

		void OnDestroy() {
			for (int i = 0; i < ItemSlotCount; i++) {
				EventDelegate.Remove(itemButtons[i].onClick, itemCallbacks[i]);
			}
		}
	}
}
