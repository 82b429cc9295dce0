/*
 * Turns touch input into driving and action commands. Each frame, Update reads the touch point,
 * scales the player character's drive value by vertical drag distance, raycasts into the UI layer
 * and dispatches to the pad button under the finger by collider name. Show copies the model's
 * callbacks and picks the manual or auto pad layout through AssignCrossPad, which binds the
 * sprites and per-key handlers that Update calls. OnPress, reached because Awake makes this object
 * UICamera's fall-through target, records where a touch starts and moves the steering pad there.
 * Locking and the center-button cooldown both make Update return early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UniRx;
using UnityEngine;

namespace UI
{
    public class UIUserInputView : UIView
    {
        #region InnerClass

        public class Model
        {
            public Action onUpPressing;
            public Action onDownPressing;
            public Action onLeftClicked;
	        /// <summary>
	        /// Receives true when the auto-layout left button goes down and false when the finger
	        /// lifts.
	        /// </summary>
	        public Action<bool> onLeftClickedAuto;
	        public Action onRightClicked;
	        public Action onCenterClicked;
	        public ReactiveProperty<eGearType> gearTypeProperty;
	        public EntityCharacter playerCharacter;
        }

        #endregion

        /// <summary>
        /// Records which button the touch was over in the last frame. The click handlers fire only
        /// when it is None, so holding a button gives a single click.
        /// </summary>
        private enum Key {
            None,
            Up,
            Down,
            Right,
            Left,
            Center
        }

        #region UI overrider
        private const float AppropriateHeightOffset = 80;
        private const float AppropriateHorizontalLimit = 510;
        /// <summary>
        /// The steering pad's local z is reset to this value after every move, both in Update and
        /// OnPress.
        /// </summary>
        private const float CrossPadLocalOffsetZ = -5f;
        [SerializeField]
        private GameObject CrossPad;
	    [SerializeField]
	    private GameObject CrossPadAuto;
        [SerializeField]
        private Sprite leftAutoSprite_on;
        [SerializeField]
        private Sprite leftAutoSprite_off;
        [SerializeField]
        private Sprite upDownSprite_on;
        [SerializeField]
        private Sprite upDownSprite_off;
        [SerializeField]
        private Sprite leftSprite_on;
        [SerializeField]
        private Sprite leftSprite_off;
        [SerializeField]
        private Sprite rightSprite_on;
        [SerializeField]
        private Sprite rightSprite_off;
        [SerializeField]
        private Sprite centerSprite_on;
        [SerializeField]
        private Sprite centerSprite_off;
        /// <summary>
        /// Cooldown shows entries 0 to 3, so the array needs at least four sprites. Each stays for
        /// CooldownSeqInterval seconds, so the cooldown lasts four intervals; for example, 0.25
        /// gives 1 second.
        /// </summary>
        [SerializeField]
        private Sprite[] centerSprite_on_sequence;
        [SerializeField]
        private float CooldownSeqInterval;

        private Transform selectedCrossPadTransform;
        private UI2DSprite buttonLeftSprite;
        private UI2DSprite buttonRightSprite;
        private UI2DSprite buttonUpSprite;
        private UI2DSprite buttonDownSprite;
        private UI2DSprite buttonCenterSprite;


        private Action onUpPressing;
        private Action onDownPressing;
        private Action onLeftClicked;
	    private Action onRightClicked;
	    private Action<bool> onLeftClickedAuto;
	    private Action onCenterClicked;

        private ReactiveProperty<eGearType> gearTypeProperty;

        private Key currentKey = Key.None;
        /// <summary>
        /// These handlers are chosen per layout in AssignCrossPad and called from Update;
        /// rightPressing stays null in the auto layout.
        /// </summary>
        private Action resetToOffButtons;
        private Action rightPressing;
        private Action leftPressing;
        private Action upPressing;
        private Action downPressing;
        private Action centerPressing;

        public override void Show(params object[] input)
        {
            var model = input[0] as Model;
            onUpPressing = model.onUpPressing;
            onDownPressing = model.onDownPressing;
            onLeftClicked = model.onLeftClicked;
	        onLeftClickedAuto = model.onLeftClickedAuto;
	        onRightClicked = model.onRightClicked;
            onCenterClicked = model.onCenterClicked;

            gearTypeProperty = model.gearTypeProperty;

            CrossPad.SetActive(false);
	        CrossPadAuto.SetActive(false);

            // Both pads are hidden first, and then only the layout matching the gear type is
            // activated. The gear type is read once here, so later changes to the property do not
            // switch layouts.
            AssignCrossPad(gearTypeProperty.Value == eGearType.auto);
            // Update and OnPress read this character's drive settings and transform, so it must be
            // set before touches are handled.
            playerCharacter = model.playerCharacter;
        }

        public override void Hide()
        {
            onUpPressing = onDownPressing = onLeftClicked = onRightClicked = null;
            onLeftClickedAuto = null;
        }

        public override void OnLock()
        {
            // While locked, Update and OnPress both return at once.
            isLock = true;
        }

        public override void OnUnLock()
        {
            isLock = false;
        }

        private void AssignCrossPad (bool isAuto)
        {
            selectedCrossPadTransform = isAuto ? 
                CrossPadAuto.transform.Find("SteeringRoot").transform : CrossPad.transform.Find("SteeringRoot").transform;
            Transform digAndGearRoot = isAuto ?
                CrossPadAuto.transform.Find("DigAndGearRoot").transform : CrossPad.transform.Find("DigAndGearRoot").transform;

            // The auto layout has no right button, so buttonRightSprite is not reassigned, and the
            // auto reset handler does not touch it.
            if(!isAuto)
            {
                buttonRightSprite = digAndGearRoot.Find("RightButton").GetComponent<UI2DSprite>();
            }
            buttonLeftSprite = digAndGearRoot.Find("LeftButton").GetComponent<UI2DSprite>();
            buttonCenterSprite = digAndGearRoot.Find("CenterButton").GetComponent<UI2DSprite>();
            buttonUpSprite = selectedCrossPadTransform.Find("UpButton").GetComponent<UI2DSprite>();
            buttonDownSprite = selectedCrossPadTransform.Find("DownButton").GetComponent<UI2DSprite>();

            resetToOffButtons = isAuto ? new Action(ResetToOffButtonsAuto) : new Action(ResetToOffButtons);

            rightPressing = isAuto ? null : new Action(RightPressing);
            leftPressing = isAuto ? new Action(LeftPressingAuto) : new Action(LeftPressing);
            upPressing = new Action(UpPressing);
            downPressing = new Action(DownPressing);
            centerPressing = new Action(CenterPressing);



            // CrossPad　を表示する
            selectedCrossPadTransform.parent.gameObject.SetActive(true);

            // 挙動がちょっとヘンになるのを抑止するために下記の２つをnon-activeに戻す
            selectedCrossPadTransform.SetLocalZPos(CrossPadLocalOffsetZ);
            // The pad's parent becomes visible, but SteeringRoot itself stays hidden until OnPress
            // activates it, and the up and down sprites stay disabled.
            selectedCrossPadTransform.gameObject.SetActive(false);
            buttonUpSprite.enabled = false;
            buttonDownSprite.enabled = false;
        }

        private void ResetToOffButtons()
        {
            buttonRightSprite.sprite2D = rightSprite_off;
            buttonLeftSprite.sprite2D = leftSprite_off;
        }

        private void ResetToOffButtonsAuto()
        {
        }

        private void UpPressing()
        {
            if (isCooldown) { return; }

            // Up and Down do not check currentKey, so they fire on every frame the finger stays on
            // them, unlike the click-style buttons.
            onUpPressing();
        }

        private void DownPressing()
        {
            if (isCooldown) { return; }

            onDownPressing.Call();
        }

        private void RightPressing()
        {
            if (isCooldown) { return; }

            // Update switches the buttons back to their off sprites at the start of every frame,
            // so the "on" sprite lasts only while the finger is on the button.
            buttonRightSprite.sprite2D = rightSprite_on;

            if (currentKey == Key.None)
            {
                // currentKey is set to Right after this handler returns, so the click fires only
                // on the first frame the finger reaches the button.
                onRightClicked();
            }
        }
        private void LeftPressing()
        {
            if (isCooldown) { return; }

            buttonLeftSprite.sprite2D = leftSprite_on;

            if (currentKey == Key.None)
            {
                onLeftClicked();
            }
        }
        private void LeftPressingAuto()
        {
            if (isCooldown) { return; }

            if (currentKey == Key.None)
            {
                // Only the press is sent here; the matching release is sent by Update once the
                // touch ends.
                OnLeftPressAuto();
            }
        }

        private void OnLeftPressAuto()
        {
            buttonLeftSprite.sprite2D = leftAutoSprite_on;
            onLeftClickedAuto(true);
            // This flag lets Update send onLeftClickedAuto(false) exactly once when the finger
            // lifts.
            isLeftPressingAuto = true;
        }
        private void OnLeftReleaseAuto()
        {
            buttonLeftSprite.sprite2D = leftAutoSprite_off;
            onLeftClickedAuto(false);
            isLeftPressingAuto = false;
        }

        private void CenterPressing()
        {
            if (isCooldown) { return; }

            if (currentKey == Key.None)
            {
                onCenterClicked();
                // The callback runs first, then the cooldown coroutine starts and blocks all
                // further input until its sprite sequence ends.
                StartCoroutine(Cooldown());
            }
        }

        private IEnumerator Cooldown()
        {
            // Update returns early while this is true, so during the cooldown no touches are read
            // and an auto-left release is not reported until it ends.
            isCooldown = true;

            buttonCenterSprite.sprite2D = centerSprite_on_sequence[0];
            yield return new WaitForSeconds(CooldownSeqInterval);
            buttonCenterSprite.sprite2D = centerSprite_on_sequence[1];
            yield return new WaitForSeconds(CooldownSeqInterval);
            buttonCenterSprite.sprite2D = centerSprite_on_sequence[2];
            yield return new WaitForSeconds(CooldownSeqInterval);
            buttonCenterSprite.sprite2D = centerSprite_on_sequence[3];
            yield return new WaitForSeconds(CooldownSeqInterval);
            buttonCenterSprite.sprite2D = centerSprite_off;

            isCooldown = false;
        }
        #endregion

        private RaycastHit cacheHit;
        private bool isLock;
        
        private Camera cacheUICamera;

        private Vector3 cachePosition;
        private Vector3 cachePreviousTouchedPosition;
	    private bool isLeftPressingAuto = false;
	    /// <summary>
	    /// Set only by Cooldown; it is checked both by Update and by every pressing handler.
	    /// </summary>
	    private bool isCooldown = false; // 攻撃のクールダウンがらみ
        

        #region cache stuff
        private EntityCharacter playerCharacter;
        private Vector3 touchStartPosition;

        private GlobalData cacheGlobalData;
        #endregion

        private void Awake()
        {
            cacheUICamera = UICamera.mainCamera;
            UICamera.fallThrough = this.gameObject;
            cacheGlobalData = GlobalData.Instance;
        }

        private void OnDestroy()
        {
            UICamera.fallThrough = null;
            resetToOffButtons
                = rightPressing = leftPressing = upPressing = downPressing = null;
            
        }

        void Update()
        {
            if (isLock || isCooldown) { return; }

            resetToOffButtons.Call();

            var cachedScreenPosition = InputWrapper.GetTouchScreenPosition();
            // InputWrapper returns -Vector3.one when nothing is touched. In that case the key is
            // cleared, and a held auto-left button is released.
            if (cachedScreenPosition == -Vector3.one)
            {
				currentKey = Key.None;
	            if (isLeftPressingAuto)
	            {
		            OnLeftReleaseAuto();
	            }
                return;
            }

            // The vertical drag from the touch start is normalised, clamped to 0..1, squared and
            // scaled. For example, a 50-pixel drag with DebugDriveYLength 100 gives 0.5, then
            // 0.25, then 0.5 with driveYMax 2. This runs before the raycast, whether or not a
            // button is hit.
            var driveYLengthUnsigned = Mathf.Clamp(Mathf.Abs(cachedScreenPosition.y - touchStartPosition.y) / cacheGlobalData.DebugDriveYLength, 0f, 1f);
            driveYLengthUnsigned = driveYLengthUnsigned * driveYLengthUnsigned;
            driveYLengthUnsigned = driveYLengthUnsigned * playerCharacter.actorComponent.driveYMax;
            playerCharacter.actorComponent.driveYScale = driveYLengthUnsigned;
            
            cachePosition = cacheUICamera.ScreenToWorldPoint(cachedScreenPosition);
            // Setting z to -1 starts the ray in front of the UI so that a cast toward +z can reach
            // its colliders.
            cachePosition.z = -1f;



            // QueryTriggerInteraction.Collide makes the ray also hit trigger colliders on the UI
            // layer.
            if(Physics.Raycast(cachePosition, Vector3.forward, out cacheHit, Mathf.Infinity, UnityConstants.Layers.UIMask, QueryTriggerInteraction.Collide))
            {
                // After a frame on Up, the pad follows the finger only while the finger is at or
                // above the up button. Lerp closes a fixed fraction of the gap each frame; for
                // example, a factor of 0.5 halves the remaining distance every frame.
                if (currentKey == Key.Up)
                {
                    if (buttonUpSprite.transform.position.y <= cachePosition.y)
                    {
                        cachePreviousTouchedPosition = cachePosition;
                        selectedCrossPadTransform.SetYPos(Mathf.Lerp(selectedCrossPadTransform.position.y, cachePosition.y, cacheGlobalData.DebugFingerSliedeLerpValue));
                    }
                }
                else if (currentKey == Key.Down)
                {
                    if (buttonDownSprite.transform.position.y >= cachePosition.y)
                    {
                        cachePreviousTouchedPosition = cachePosition;
                        selectedCrossPadTransform.SetYPos(Mathf.Lerp(selectedCrossPadTransform.position.y, cachePosition.y, cacheGlobalData.DebugFingerSliedeLerpValue));
                    }
                }
                selectedCrossPadTransform.SetLocalZPos(CrossPadLocalOffsetZ);
				// The hit is matched by collider name; a UI collider with any other name leaves
				// currentKey as it was.
				if (cacheHit.collider.name == "CenterButton")
				{
					centerPressing.Call();
					currentKey = Key.Center;
				}
				else if (cacheHit.collider.name == "UpButton")
				{
					upPressing.Call();
					currentKey = Key.Up;
				}
				else if (cacheHit.collider.name == "DownButton")
				{
					downPressing.Call();
					currentKey = Key.Down;
				}
				else if (cacheHit.collider.name == "RightButton")
				{
					rightPressing.Call();
					currentKey = Key.Right;
				}
				else if (cacheHit.collider.name == "LeftButton")
				{ 
					leftPressing.Call();
					currentKey = Key.Left;
				}
                
            }
            else
            {
                // The ray hit no UI collider, so the next button contact counts as a fresh click.
                currentKey = Key.None;
            }
        }

        /// <summary>
        /// On release (pressed false) the steering pad is hidden and nothing else changes.
        /// </summary>
        private void OnPress(bool pressed)
        {
            if (isLock) { return; }

            var cachedScreenPosition = InputWrapper.GetTouchScreenPosition();

            cachePosition = cacheUICamera.ScreenToWorldPoint(cachedScreenPosition);
            if (!pressed)
            {
                selectedCrossPadTransform.gameObject.SetActive(false);
                return;
            }

            // Update measures the vertical drag for driveYScale from this screen position.
            touchStartPosition = cachedScreenPosition;

            selectedCrossPadTransform.gameObject.SetActive(true);

            // タッチ開始位置にUIがある場合は感度調整用CrossPadは表示しない
            var isOverlapping = Physics2D.OverlapPoint(cachePosition, UnityConstants.Layers.UIMask);
            // The pad was already activated above, so returning here only skips moving it to the
            // touch point.
            if (isOverlapping != null)
            {
                return;
            }

            cachePosition.z = 0f;

            // 車輛の方向
            var worldPosCharacter = Camera.main.WorldToScreenPoint(playerCharacter.modelCenterTransform.position);
            
            // タッチ開始位置
            var worldPosTouchStart = InputWrapper.GetTouchScreenPosition(); 

            // With an offset of 0, the local Y adjustment below leaves the position unchanged, so
            // the pad lands exactly on the touch point and only its z is reset.
            var vectorOffsetMagnitude = 0; 

            selectedCrossPadTransform.position = cachePosition;
            selectedCrossPadTransform.SetLocalYPos(selectedCrossPadTransform.localPosition.y + vectorOffsetMagnitude);
            selectedCrossPadTransform.SetLocalXPos(selectedCrossPadTransform.localPosition.x);
            selectedCrossPadTransform.SetLocalZPos(CrossPadLocalOffsetZ);
        }

    }
}
