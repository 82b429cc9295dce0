/*
 * Homing missile flown from srcEntityCharacter's missile point toward dstEntityCharacter. OnEnable
 * builds a fresh set of UniRx subscriptions for per-frame facing, per-physics-step steering and
 * raycast, a timeout, smoke, and destroy watchers on both ends. All of them go into disposables so
 * that OnDisable ends them together. Hits report through hitObject and onHit, while a timeout or
 * the loss of target or source reports through onTimedOutOrDestinationOrSrcOut.
 */
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Extention;

public class Missile01 : EntityMissile
{
    [Header("初速度")]
    public float initialSpeed;
    [Header("加速度")]
    public float acceleration;
    [Header("最大速度")]
    public float maxSpeed;
    [Header("空爆するまでの時間")]
    public double timeOut;
    private float speed;
    private Collider2DEvent collider2DEvent;
    private UnityEngine.Rigidbody2D rigidbody2d;

    private UnityEngine.Vector2 cacheDirection2D;
    private UnityEngine.Vector3 cacheRotation;
    private UnityEngine.Vector3 cacheVelocity3d;
    private UnityEngine.Vector2 cacheVelocity2d;
    private RaycastHit cacheHitinfo;

    private CompositeDisposable disposables = new CompositeDisposable();

    private void Awake()
    {
        collider2DEvent = transform.GetComponent<Collider2DEvent>();
        rigidbody2d = transform.GetComponent<UnityEngine.Rigidbody2D>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // A new container is needed on every enable, because adding to an already disposed
        // CompositeDisposable disposes the new item at once.
        disposables = new CompositeDisposable();

        transform.position = srcEntityCharacter.missilePointTransform.position;
        collider2DEvent.IsTrigger = true;

        speed = initialSpeed;

        // オブジェクト破棄されたら死ぬ
        // 射出されたオブジェクトの削除
        dstEntityCharacter.modelCenterTransform.SafeGetOrAddComponent<ObservableDestroyTrigger>()
            .OnDestroyAsObservable().Subscribe(_ =>
            {
                // Disposing first stops every other subscription before the end callback runs.
                disposables.SafeDispose();
                onTimedOutOrDestinationOrSrcOut.Call();
            }).AddTo(disposables);

        // 射出元のオブジェクト削除
        srcEntityCharacter.missilePointTransform.SafeGetOrAddComponent<ObservableDestroyTrigger>()
            .OnDestroyAsObservable().Subscribe(_ =>
            {
                disposables.SafeDispose();
                onTimedOutOrDestinationOrSrcOut.Call();
            }).AddTo(disposables);

        Observable.EveryUpdate().Subscribe(time =>
        {
            // Faces along the velocity: for velocity (1, 1) the x angle is atan2(-1, 1), or -45
            // degrees, with y fixed at 90.
            cacheRotation.x = Mathf.Atan2(-rigidbody2d.velocity.y, rigidbody2d.velocity.x) * Mathf.Rad2Deg;
            cacheRotation.y = 90;
            transform.eulerAngles = cacheRotation;
        }).AddTo(disposables);

        Observable.EveryFixedUpdate()
            .Subscribe(time =>
            {
                // Speed grows by acceleration per second up to maxSpeed; with initialSpeed 2,
                // acceleration 10 and a 0.02 second step it gains 0.2 per step.
                speed = Mathf.Min(maxSpeed, speed + Time.fixedDeltaTime * acceleration);
                if (dstEntityCharacter != null)
                {
                    if (Mathf.Approximately(0, (dstEntityCharacter.modelCenterTransform.position - transform.position).sqrMagnitude))
                    {
                        // When already at the target centre there is no direction to normalize, so
                        // a unit rightward velocity is used.
                        rigidbody2d.velocity = Vector2.right;
                    }
                    else
                    {
                        
                        cacheVelocity2d = (dstEntityCharacter.modelCenterTransform.position - transform.position).normalized * speed;
                        // Each step moves the velocity a tenth of the way toward full speed
                        // straight at the target, which gives a curved approach.
                        rigidbody2d.velocity = Vector2.Lerp(rigidbody2d.velocity, cacheVelocity2d,
                            0.1f);

                        Vector2 target_pos_2D = new Vector2(dstEntityCharacter.modelCenterTransform.position.x, dstEntityCharacter.modelCenterTransform.position.y);
                        Vector2 my_pos_2D = new Vector2(this.transform.position.x, this.transform.position.y);
                        // The check uses the position one velocity ahead, so a missile moving at
                        // 10 units per second is judged by where it would be after a second.
                        my_pos_2D += rigidbody2d.velocity;
                        if ((target_pos_2D - my_pos_2D).magnitude < 2.5f)
                        {
                            // When the target's z is positive, the debug flag decides whether the
                            // missile ends now or drops its target and flies on.
                            if ( dstEntityCharacter.gameObject.transform.position.z > 0)
                            {
                                if (GlobalData.Instance.bDebugMissileExplodeOnDigging)
                                {
                                    onTimedOutOrDestinationOrSrcOut.Call();
                                }
                                else
                                {
                                    dstEntityCharacter = null;//喰らい判定をしない
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without a target the velocity grows 10 percent per physics step, so after 10
                    // steps it is about 2.6 times larger.
                    rigidbody2d.velocity *= 1.1f;
                }

            
                //1048576 === mask 20 == カメラルック
               if (Physics.Raycast(transform.position, Vector3.forward, out cacheHitinfo, Mathf.Infinity, 1 << 20))
                {
                    // Any collider on layer 20 straight ahead along +Z counts as a hit.
                    hitObject = cacheHitinfo.collider.gameObject;
                    onHit.Call();
                }
                 
                 
            }).AddTo(disposables);


        // 一定時間経過したら空中爆発
        Observable.Return(Unit.Default)
            .Delay(System.TimeSpan.FromSeconds(timeOut))
            .Subscribe(_ =>
            {
                // Runs once, timeOut seconds after enabling, unless the subscriptions are disposed
                // first.
                onTimedOutOrDestinationOrSrcOut.Call(); // 空中爆発
            })
            .AddTo(disposables);

        // 衝突したら爆発
        collider2DEvent.onCommonEnter = (other) =>
        {
            // Without a target, collisions are ignored; a collider whose parent is the shooter's
            // own model centre leaves hitObject as it was.
            if (dstEntityCharacter == null)
                return;

            // 自分で撃ったミサイルが自分に当たった時は当たり対象を更新しない
            if (other.transform.parent != null
                && System.Object.Equals(srcEntityCharacter.modelCenterTransform, other.transform.parent)
                )
            {
            }
            else if (other.gameObject.tag == "NetworkPlayer" ||
                other.gameObject.tag == "NPC" ||
                other.gameObject.tag == "Player"
                )
            {
                // Tagged characters are hit through their collider's grandparent, so those
                // colliders need two ancestors.
                hitObject = other.transform.parent.parent.gameObject;
            }
            else
            {
                hitObject = other.gameObject;
            }
            if (hitObject != null)
            {
                onHit.Call();
            } // 爆発
        };

        // 煙
        Observable.Interval(TimeSpan.FromSeconds(MySetting.MissileSmokeInterval))
            .Subscribe(_ => FxHandler.Create(eFx.fx_missile_2, transform, 1))
            .AddTo(disposables);
        // One launch effect plays at enable; smoke follows every MissileSmokeInterval seconds from
        // the subscription above.
        FxHandler.Create(eFx.fx_missile_1, transform, 1);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        disposables.SafeDispose();
        collider2DEvent.ClearCallBackReference();
    }
}
