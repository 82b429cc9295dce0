/*
 * Shows a pooled pit effect over a given transform and reports, through an observable, when the
 * effect's animation ends. The static SupplyEnergy forwards to the instance registered in Awake;
 * if no instance is registered, the observable fails with an error. While the effect plays, it is
 * moved to the target's position every frame. The animator behaviour's exit callback stops the
 * following, returns the object to the pool and completes the observable.
 */
using System;
using UniRx;
using UnityEngine;

public class EmergencyPitHandler : ManagedUpdateMonoBehaviour
{
    [SerializeField]
    private GameObject prefabPitEmergency;
    [SerializeField]
    private GameObject prefabPitEmergencyOtherPlayer;
    static EmergencyPitHandler instance;
    private ObjectPoolService objectPoolService;

    public static IObservable<Unit> SupplyEnergy(Transform on, bool isPlayer)
    {
        // A ReplaySubject lets a subscriber that attaches after the animation has ended still
        // receive the value and the completion.
        var subject = new ReplaySubject<Unit>();
        if (instance != null)
        {
            instance.internalSupplyEnergy(on, isPlayer, subject);
        }
        else
        {
            subject.OnError(new UnityException("instance == null @ " + typeof(EmergencyPitHandler).Name));
        }

        return subject.AsObservable();
    }

    private void internalSupplyEnergy(Transform on, bool isPlayer, ReplaySubject<Unit> subject)
    {
        GameObject pitObj = null;
        // The local player and other players use different prefabs.
        if (isPlayer)
        {
            pitObj = objectPoolService.ReSpawnGameObjectFromPrefab(prefabPitEmergency, true);
        }
        else
        {
            pitObj = objectPoolService.ReSpawnGameObjectFromPrefab(prefabPitEmergencyOtherPlayer, true);
        }
        pitObj.transform.parent = transform;
        pitObj.transform.Reset();
        pitObj.transform.position = on.position;
        // x and y come from the target, while depth comes from this handler's transform. This
        // keeps every pit on the same z plane.
        pitObj.transform.SetZPos(transform.position.z);
        // The follow subscription is tied to the target's GameObject, so it also ends if the
        // target is destroyed before the animation exits.
        var disposable = Observable.EveryUpdate()
                                   .Subscribe(_ =>
                                   {
                                       pitObj.transform.position = on.position;
                                       pitObj.transform.SetZPos(this.transform.position.z);
                                   })
                                   .AddTo(on.gameObject);

        var ab = pitObj.transform.GetComponent<Animator>().GetBehaviour<AnimatorBehaviour>();
        // The callback clears itself before emitting. Otherwise a later reuse of the pooled object
        // could fire this subject again.
        ab.onExit = () =>
        {
            disposable.Dispose();
            objectPoolService.ReleaseGameObject(pitObj);
            ab.onExit = null;
            subject.OnNext(Unit.Default);
            subject.OnCompleted();
        };
    }

    protected override void Awake()
    {
        base.Awake();

        objectPoolService = SceneSingletonMonoBehaviour<ObjectPoolService>.Instance;

        instance = this;
    }

    protected override void OnDestroy()
    {
        instance = null;
    }

}
