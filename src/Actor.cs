/*
 * Moves an actor on a 2D rigidbody: a target speed and an acceleration feed a current speed, and
 * the fixed step turns that speed into velocity along a heading angle steered by the MovingMotion
 * input. MySetting.TerrainTopBorder splits two regimes: below it gravity is zero and the ground
 * collider is a trigger, and above it gravity ramps in after a jump launched by steering upward
 * across the border. ManagedUpdate runs the dash timer, the border logic in JumpControl and the
 * model rotation, while ManagedFixedUpdate runs turning, speed and velocity. GoBack, Dash and
 * Clash are timed overrides on this loop. SetModel must run before
 * UpdateAccerelationAndSpeedOnUpdate, and Start must cache the ground radius before JumpControl
 * uses it.
 */
using System;
using Random = System.Random;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using IEnumerator = System.Collections.IEnumerator;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;

public class Actor : ManagedUpdateMonobitBehaviour
{
	/// <summary>
	/// Scales acceleration while the current speed is above the target, so slowing down can differ
	/// in rate from speeding up.
	/// </summary>
	[SerializeField]
	float DecelerationMultiplier;

	/// <summary>
	/// Full gravity scale above the border; JumpControl ramps toward it from zero.
	/// </summary>
	const float GravityScale = 200f;
	/// <summary>
	/// The gravity ramp lasts this many times the fly-out time, e.g. a 1.5 s fly-out gives a 3 s
	/// ramp.
	/// </summary>
	const float FlyoutGravityTimeScale = 2f;
	const float BugfixBottomBorder = 1f;
	const float JumpDuration = 1.5f;
	/// <summary>
	/// Clash maps the current speed, capped at MaxSpeedWhenClashed, onto a backward speed between 3
	/// and MaxClashSpeed.
	/// </summary>
	const float MaxClashSpeed = 5f;
	const float MaxSpeedWhenClashed = 35f;
	public float driveYMax = 3f;
	public float maxSpeedMultiplier = 1f;
	/// <summary>
	/// Scales the velocity and currentSpeed without changing the speed state; GoBack sets it to 2/3
	/// while moving in depth and back to 1 afterwards.
	/// </summary>
	public float currentSpeedMultiplier = 1f;



	public enum MovingMotion
	{
		Stay,
		Straight,
		/// <summary>
		/// ジャンプ
		/// </summary>
		Upward,
		/// <summary>
		/// 落ちる
		/// </summary>
		Downward,
	}
	readonly Vector3 InitialEulerRotaion = new Vector3(0, 90, 0);
	public bool isDebugDisableRotation;
	public bool isDebugStay;
	/// <summary>
	/// funcJump returns a multiplier on the base speed; the dash functions return absolute speeds
	/// used during a dash and when it ends.
	/// </summary>
	public Func<float> funcJump;
	public Func<float> funcDashSpeed;
	public Func<float> funcDashEndSpeed;

	/// <summary>
	/// Gravity ramp countdown and its starting length; gravity is GravityScale times the elapsed
	/// fraction.
	/// </summary>
	float flyOutDurationGravityControl;
	float flyOutDurationGravityControlStart;

	/// <summary>
	/// Added to 1 as a factor on the turn rate, so 0.5 turns 1.5 times as fast.
	/// </summary>
	public float driveYScale;

	/// <summary>
	/// Seconds left before a jump may end at its top.
	/// </summary>
	float flyOutDuration;

	public Action<Collider2D> onCollided;
	Collider2DEvent groundEventPhysics;
	Collider2DEvent BottomEdgeEvent;
	public ReactiveProperty<float> pureMeterPerSecondProperty;
	public float acceleration;

	//飛行姿勢の制御
	float turningRadianPerSecond;
	float gripMinRadian;
	float gripMaxRadian;

	/// <summary>
	/// Current speed along the heading; it chases the target speed below and goes negative after
	/// Clash.
	/// </summary>
	public float lastPureMeterPerSecondXchisouMultiplier = 0;

	public MovingMotion currentMovingMotion = MovingMotion.Straight;

	/// <summary>
	/// Target speed, recomputed by UpdateAccerelationAndSpeedOnUpdate.
	/// </summary>
	public float pureMeterPerSecondXchisouMultiplier;
	public float accelerationAfterPenalty = 0f;
	/// <summary>
	/// Heading in radians: 0 is along +x, positive tilts upward, and steering clamps it to plus or
	/// minus gripMaxRadian.
	/// </summary>
	public float currentRadian = 0; // 進行方向
	/// <summary>
	/// True only at or above the border, touching the ground and not in a jump.
	/// </summary>
	public bool isOnGorund
	{
		get
		{
			return this.isMoreThanEqualGround && this.groundEventPhysics.IsColliding && !isJumping;
		}
	}

	public bool isOnBottomEdge
	{
		get; private set;
	}

	/// <summary>
	/// Uses the same scaling as the velocity that ManagedFixedUpdate writes.
	/// </summary>
	public float currentSpeed
	{
		get
		{
			return lastPureMeterPerSecondXchisouMultiplier * currentSpeedMultiplier;
		}
	}

	public Rigidbody2D rigidbody2d
	{
		get; private set;
	}

	public Transform collidersTransform
	{
		get; private set;
	}

	public float radius
	{
		get
		{
			// The model collider must be a CircleCollider2D, or the cast throws.
			return ((CircleCollider2D)modelEventPhysics.mycollider).radius;
		}
	}
	public float dashDuration
	{
		get; private set;
	}
	public bool isDash
	{
		get
		{
			return this.dashDuration > 0f;
		}
	}

	/// <summary>
	/// Set when a jump crosses the border and cleared once the actor is back below it.
	/// </summary>
	public bool isMoreThanEqualGround = false;
	public bool isJumping = false;
	public bool isSky = false;

	public Collider2DEvent modelEventPhysics
	{
		get; private set;
	}

	public bool isBack
	{
		get; private set;
	}

	public void SetModel(CharacterModel.ActorModel model)
	{
		// Creates the property the per-frame target reads; the target starts at the base speed and
		// the heading resets to level.
		this.pureMeterPerSecondProperty = new ReactiveProperty<float>(model.pureMeterPerSecond);
		this.acceleration = model.acceleration;

		this.pureMeterPerSecondXchisouMultiplier = this.pureMeterPerSecondProperty.Value;
		turningRadianPerSecond = model.turningDegreePerSecond * Mathf.Deg2Rad;

		gripMinRadian = model.gripMinDegree * Mathf.Deg2Rad;
		gripMaxRadian = model.gripMaxDegree * Mathf.Deg2Rad;
		driveYMax = model.driveYMax;

		currentRadian = 0;
	}

	public void SetRootBoneTransform(Transform rootBoneTransform)
	{
		if (rootBoneTransform != null)
		{
			// Four incremental 180-degree loops of 0.15 s spin the root bone twice around in 0.6
			// s; the tween is kept alive so Clash can replay it, and on completion the bone is
			// zeroed and the tween rewound for the next Play.
			var diff = new Vector3(0f, 180f, 0f);
			this.clashRotateTweener = rootBoneTransform.DOLocalRotate(diff, duration: 0.15f)
			.SetLoops(4, LoopType.Incremental)
			.SetEase(Ease.Linear)
			.SetAutoKill(false)
			.OnComplete(() =>
			{
				rootBoneTransform.localEulerAngles = Vector3.zero;
				this.clashRotateTweener.Rewind(true);
			});
		}
	}

	Tweener clashRotateTweener;

	public void GoBack(float duration, Action onPreBack, Action onBack, Action onPreFront, Action onFront)
	{
		// Only starts below the border and when not already back.
		if (this.isMoreThanEqualGround || this.isBack)
		{
			return;
		}

		// Colliders stay off for the whole sequence so nothing touches the actor while it moves in
		// depth.
		this.isBack = true;
		this.groundEventPhysics.mycollider.enabled = false;
		this.BottomEdgeEvent.mycollider.enabled = false;
		this.modelEventPhysics.mycollider.enabled = false;

		// An active dash is cut short and given its end speed, as the dash timer would do.
		if (this.dashDuration > 0f)
		{
			this.dashDuration = 0f;
			this.lastPureMeterPerSecondXchisouMultiplier = this.funcDashEndSpeed();
		}

		onPreBack.Call();
		this.currentSpeedMultiplier = 2f / 3f;
		// One second to GoBackDistance on local z while rotating to zero, a flip to (0, 180, 0), a
		// wait of duration, then one second back to z 0 and the initial rotation; speed is scaled
		// by 2/3 only during the two moves. The transform id lets transform.DOKill in OnDestroy
		// stop this sequence.
		DOTween.Sequence().Append(this.transform.DOLocalMoveZ(MySetting.GoBackDistance, 1, false))
		.Join(this.transform.DOLocalRotate(Vector3.zero, 1, RotateMode.Fast))
		.AppendCallback(()=>
		{
			onBack.Call();
			currentSpeedMultiplier = 1f;
		})
		.AppendCallback(
			() => this.transform.localEulerAngles = InitialEulerRotaion * 2
		).AppendInterval(duration)
		.AppendCallback(()=>
		{
			onPreFront.Call();
			currentSpeedMultiplier = 2f / 3f;
		})
		.Append(this.transform.DOLocalMoveZ(0, 1, false))
		.Join(this.transform.DOLocalRotate(InitialEulerRotaion, 1, RotateMode.Fast))
		.OnComplete(() =>
		{
			this.isBack = false;
			this.groundEventPhysics.mycollider.enabled = true;
			this.BottomEdgeEvent.mycollider.enabled = true;
			this.modelEventPhysics.mycollider.enabled = true;
			onFront.Call();
			currentSpeedMultiplier = 1f;
		})
		.Play()
		.SetId(this.transform);
	}

	public void SetMaxSpeedMultiplier(float multiplier)
	{
		maxSpeedMultiplier = multiplier;
	}

	public void SetCurrentSpeedMultiplier(float multilpier)
	{
		currentSpeedMultiplier = multilpier;
	}

	public void ChangeSpeedSuddenly(float speed)
	{
		lastPureMeterPerSecondXchisouMultiplier = speed;
	}

	public void UpdateAccerelationAndSpeedOnUpdate(float speedMutiplier, float accelerationPenaltyMultiplier)
	{
		// Example: base 10, maxSpeedMultiplier 1.5 and speedMutiplier 0.8 give a target of 12.
		pureMeterPerSecondXchisouMultiplier = this.pureMeterPerSecondProperty.Value * maxSpeedMultiplier * speedMutiplier;
		accelerationAfterPenalty = acceleration * accelerationPenaltyMultiplier;
	}

	public void Dash(float duration)
	{
		this.dashDuration = duration;
	}

	/// <summary>
	/// 技Clash発動時
	/// </summary>
	public void Clash()
	{
		// Example: speed 17.5 gives t 0.5 and a speed of -4, speeds of 35 or more give -5, and an
		// already negative speed gives -3 because Lerp clamps t to 0; the fixed step then
		// accelerates it back toward the target.
		var nowSpeed = Mathf.Lerp(3f, MaxClashSpeed, Mathf.Min(lastPureMeterPerSecondXchisouMultiplier, MaxSpeedWhenClashed) / MaxSpeedWhenClashed);
		lastPureMeterPerSecondXchisouMultiplier = -nowSpeed;

		this.clashRotateTweener.Play();
	}

	public void Move(MovingMotion dir)
	{
		if (currentMovingMotion == dir)
		{
			return;
		}

		currentMovingMotion = dir;
	}

	public void Reset()
	{
	}

	protected override void Awake()
	{
		base.Awake();
		// Child colliders are found by name under Colliders, so renaming them in the prefab breaks
		// these lookups.
		collidersTransform = transform.Find("Colliders");
		groundEventPhysics = collidersTransform.Find("GroundEventPhysics").GetComponent<Collider2DEvent>();
		BottomEdgeEvent = collidersTransform.Find("BottomEdgePhysicsEvent").GetComponent<Collider2DEvent>();
		modelEventPhysics = collidersTransform.Find("ModelEventPhysics").GetComponent<Collider2DEvent>();

		rigidbody2d = GetComponent<Rigidbody2D>();


		this.modelEventPhysics.gameObject.layer = UnityConstants.Layers.Default;
	}

	protected void Start()
	{
		this.rigidbody2d.velocity = Vector3.zero;

		// Forwards contacts of the model collider to onCollided.
		this.modelEventPhysics.onCommonEnter = (coll2d) =>
		{
			onCollided.Call(coll2d);
		};

		// The unscaled radius cached here is the one JumpControl relies on.
		this.cacheGroundPhysicsRadius = ((CircleCollider2D)this.groundEventPhysics.mycollider).radius;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		this.modelEventPhysics.onCommonEnter = null;
		// Kills the GoBack sequence, tagged with this transform, and the kept-alive spin tween.
		this.transform.DOKill();
		this.clashRotateTweener.Kill();
	}

	float cacheRatio;
	float cacheGroundPhysicsRadius;

	void JumpControl()
	{
		if (this.currentMovingMotion == MovingMotion.Upward && !this.isMoreThanEqualGround)
		{
			// Launch happens when steering up from below once the ground collider passes TopBorder
			// minus radius. The ratio is 1 at TopBorder - radius*scaleY and 0 at TopBorder +
			// radius*scaleY; e.g. radius 0.5, scale 1 and y = TopBorder - 0.25 give 0.75, a 1.125
			// s fly-out and a 2.25 s gravity ramp.
			if (this.groundEventPhysics.transform.position.y > (MySetting.TerrainTopBorder - this.cacheGroundPhysicsRadius))
			{
				cacheRatio = Mathf.InverseLerp(
					MySetting.TerrainTopBorder + this.cacheGroundPhysicsRadius * this.transform.localScale.y,
					MySetting.TerrainTopBorder - this.cacheGroundPhysicsRadius * this.transform.localScale.y,
					this.groundEventPhysics.transform.position.y
				);
				flyOutDuration = JumpDuration * cacheRatio;
				this.flyOutDurationGravityControlStart = flyOutDuration * FlyoutGravityTimeScale;
				this.flyOutDurationGravityControl = this.flyOutDurationGravityControlStart;
				this.isMoreThanEqualGround = true;
				this.isJumping = true;
				// Jump speed is funcJump times the base speed, not the target speed.
				lastPureMeterPerSecondXchisouMultiplier = pureMeterPerSecondProperty.Value * this.funcJump();
			}

		}

		if (flyOutDuration >= 0)
		{
			flyOutDuration -= Time.deltaTime;
		}
		if (this.flyOutDurationGravityControl >= 0)
		{
			this.flyOutDurationGravityControl -= Time.deltaTime;

			// Gravity climbs from 0 to GravityScale as the ramp elapses; e.g. a quarter elapsed
			// gives 50.
			this.rigidbody2d.gravityScale = GravityScale * (1 - Mathf.Clamp01(this.flyOutDurationGravityControl / this.flyOutDurationGravityControlStart));
		}

		// The jump ends on fly-out timeout while off the ground, or at any time 30 units above the
		// border, and the ground collider's IsTrigger is then cleared.
		if (
			(this.isJumping && this.flyOutDuration < 0 && !this.groundEventPhysics.IsColliding)
			|| (this.groundEventPhysics.transform.position.y > MySetting.TerrainTopBorder + 30)
		)
		{
			Debug.Log("jump at the top " + this.isJumping + ", " + this.groundEventPhysics.IsColliding);
			this.groundEventPhysics.IsTrigger = false;
			this.isJumping = false;
			if (this.rigidbody2d.gravityScale == 0f)
			{
				this.rigidbody2d.gravityScale = GravityScale * (1 - Mathf.Clamp01(this.flyOutDurationGravityControl / this.flyOutDurationGravityControlStart));
			}
		}

		if (this.isMoreThanEqualGround && !this.isJumping)
		{
			// After a jump, dropping below TopBorder plus radius snaps the actor onto that height
			// with a level heading.
			if (this.groundEventPhysics.transform.position.y < (MySetting.TerrainTopBorder + this.cacheGroundPhysicsRadius))
			{
				currentRadian = 0f;
				this.transform.SetLocalYPos(MySetting.TerrainTopBorder + this.cacheGroundPhysicsRadius);
			}
		}

		this.isSky = this.isMoreThanEqualGround && !this.groundEventPhysics.IsColliding;

		// Diving from the ground or sinking to TopBorder minus radius leaves the above-border
		// regime: no gravity and a trigger ground collider.
		if ((this.isOnGorund && this.currentMovingMotion == MovingMotion.Downward)
			|| this.groundEventPhysics.transform.position.y <= MySetting.TerrainTopBorder - this.cacheGroundPhysicsRadius)
		{
			this.rigidbody2d.gravityScale = 0;
			this.groundEventPhysics.IsTrigger = true;

			this.isMoreThanEqualGround = false;
			this.isJumping = false;

		}
		else if (this.isOnGorund)
		{
			this.rigidbody2d.gravityScale = 0;
			this.currentRadian = 0;

		}
		else if (this.isMoreThanEqualGround && !this.isJumping && rigidbody2d.gravityScale == 0f)
		{
			// Above the border, not jumping and with zero gravity, full gravity is restored so the
			// actor falls.
			if (this.groundEventPhysics.transform.position.y > MySetting.TerrainTopBorder - this.cacheGroundPhysicsRadius)
			{
				this.rigidbody2d.gravityScale = GravityScale;
			}
		}
	}

	Vector3 cacheEulerAngle;
	float cachePrevVelocityY;

	public override bool ManagedUpdate()
	{
		// Remote actors are skipped unless this peer is host; false is returned on each early exit
		// and true only after a full update.
		if (NetworkService.isConnect && !this.monobitView.isMine && !MonobitEngineBase.MonobitNetwork.isHost)
		{
			return false;
		}
		// True only while the bottom edge collider touches and the input is Downward.
		if (this.BottomEdgeEvent.IsColliding && this.currentMovingMotion == MovingMotion.Downward)
		{
			this.isOnBottomEdge = true;
		}
		else
		{
			this.isOnBottomEdge = false;
		}

		if (this.BottomEdgeEvent.transform.position.y < 0f)
		{
			this.transform.SetYPos(BugfixBottomBorder);
		}

		// A dash ends when the timer crosses zero and the speed jumps to funcDashEndSpeed; the
		// timer runs even during GoBack.
		if (this.dashDuration > 0f)
		{
			this.dashDuration -= Time.deltaTime;
			if (this.dashDuration <= 0f)
			{
				this.lastPureMeterPerSecondXchisouMultiplier = this.funcDashEndSpeed();
			}
		}

		// During GoBack the border logic and rotation are skipped, but ManagedFixedUpdate still
		// writes velocity.
		if (this.isBack)
		{
			return false;
		}

		// With jumping disabled the actor is clamped to the border instead.
		if (GlobalData.Instance.bNoJump)
		{
			if (this.transform.position.y > MySetting.TerrainTopBorder)
			{
				this.transform.SetYPos(MySetting.TerrainTopBorder);
			}
		}
		else
		{
			JumpControl();
		}

		cachePrevVelocityY = rigidbody2d.velocity.y;

		// On the ground the model keeps its initial rotation, and with negative speed after Clash
		// it keeps its last rotation.
		if (this.isDebugDisableRotation
			|| this.isOnGorund
		)
		{
			this.transform.localEulerAngles = this.InitialEulerRotaion;
		}
		else if (this.lastPureMeterPerSecondXchisouMultiplier < 0)
		{
		}
		else
		{
			// Otherwise the model pitches with the velocity angle: e.g. velocity (10, 10) gives 45
			// degrees, so x moves 90% of the way to -45 this frame and z 10% of the way to -45.
			float degree = Mathf.Atan2(rigidbody2d.velocity.y, rigidbody2d.velocity.x) * Mathf.Rad2Deg;
			float degreeY = degree;
			float degreeZ = Mathf.Abs(degree);
			if (float.IsNaN(degree))
			{
				throw new System.Exception("degree is NaN");
			}
			cacheEulerAngle.y = 90;
			cacheEulerAngle.x = Mathf.LerpAngle(cacheEulerAngle.x, -degreeY, 0.9f);
			cacheEulerAngle.z = Mathf.LerpAngle(cacheEulerAngle.z, -degreeZ, 0.1f);
			this.transform.localEulerAngles = cacheEulerAngle;
		}
		return true;
	}

	public override void ManagedFixedUpdate()
	{
		if (NetworkService.isConnect && !this.monobitView.isMine && !MonobitEngineBase.MonobitNetwork.isHost)
		{
			return;
		}
		// No steering while jumping or in the air, so the heading keeps its launch value.
		if (this.isJumping || this.isSky)
		{
		}
		else
		{
			if (this.lastPureMeterPerSecondXchisouMultiplier >= 0f)
			{
				// Example: 90 degrees per second, a 0.02 s step, driveYScale 0.5 and debug scale 1
				// give about 0.047 radians per step.
				var degreeUnit = turningRadianPerSecond * Time.deltaTime;
				degreeUnit *= (1 + this.driveYScale);
				degreeUnit *= GlobalData.Instance.DebugTurnAngleScale;
				switch (currentMovingMotion)
				{
					case MovingMotion.Downward:
						currentRadian -= degreeUnit;
						currentRadian = Mathf.Max(currentRadian, -gripMaxRadian);
						break;
					case MovingMotion.Upward:
						currentRadian += degreeUnit;
						currentRadian = Mathf.Min(currentRadian, gripMaxRadian);
						break;
					// Stay and Straight ease the heading back to level without passing 0.
					case MovingMotion.Stay:
					case MovingMotion.Straight:
						// straight
						if (currentRadian > 0)
						{
							currentRadian -= degreeUnit;
							if (currentRadian < 0)
							{
								currentRadian = 0;
							}
						}
						else if (currentRadian < 0)
						{
							
							currentRadian += degreeUnit;
							if (currentRadian > 0)
							{
								currentRadian = 0;
							}
						}
						break;
				}
			}
		}
		// A dash overrides the speed every step and Stay zeroes it. Otherwise the speed moves
		// toward the target, up by accelerationAfterPenalty and down by that times
		// DecelerationMultiplier, never overshooting; e.g. target 12, speed 10, acceleration 5 and
		// a 0.02 s step give 10.1.
		if (this.isDash)
		{
			lastPureMeterPerSecondXchisouMultiplier = funcDashSpeed();
		}
		else if (this.currentMovingMotion == MovingMotion.Stay || this.isDebugStay)
		{
			lastPureMeterPerSecondXchisouMultiplier = 0;
		}
		else if (Mathf.Approximately(this.pureMeterPerSecondXchisouMultiplier, lastPureMeterPerSecondXchisouMultiplier) == false)
		{
			if (this.pureMeterPerSecondXchisouMultiplier > lastPureMeterPerSecondXchisouMultiplier)
			{
				lastPureMeterPerSecondXchisouMultiplier += accelerationAfterPenalty * Time.deltaTime;
				lastPureMeterPerSecondXchisouMultiplier = Mathf.Min(lastPureMeterPerSecondXchisouMultiplier, this.pureMeterPerSecondXchisouMultiplier);
			}
			else if (this.pureMeterPerSecondXchisouMultiplier < lastPureMeterPerSecondXchisouMultiplier)
			{
				lastPureMeterPerSecondXchisouMultiplier -= accelerationAfterPenalty * DecelerationMultiplier * Time.deltaTime;
				lastPureMeterPerSecondXchisouMultiplier = Mathf.Max(lastPureMeterPerSecondXchisouMultiplier, this.pureMeterPerSecondXchisouMultiplier);
			}
		}

		// Example: speed 10, heading 0.5 rad and multiplier 2/3 give a velocity of about (5.85,
		// 3.20); a negative speed after Clash points it backward.
		this.cacheCurrentVelocity2d.x = lastPureMeterPerSecondXchisouMultiplier * Mathf.Cos(currentRadian);
		this.cacheCurrentVelocity2d.y = lastPureMeterPerSecondXchisouMultiplier * Mathf.Sin(currentRadian);
		//前後方向の速さの成分を力してベクトル
		rigidbody2d.velocity = this.cacheCurrentVelocity2d * this.currentSpeedMultiplier;
	}

	public Vector2 cacheCurrentVelocity2d = new Vector2();
}
