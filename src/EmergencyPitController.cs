/*
 * Places a pooled emergency pit near the player each time the player's x position passes the next
 * threshold in pitBoundModel.appearingDistances, checking the thresholds in order. Awake caches
 * the scene data, the object pool and the pit model, and ManagedUpdate reads them every frame.
 * Each pit is returned to the pool when its timeout fires or when a collider tagged Player,
 * NetworkPlayer or NPC enters it. Only a Player entry also pushes the game_pit UI.
 */
using System;
using UniRx;
using UnityEngine;

public class EmergencyPitController : ManagedUpdateMonoBehaviour
{
    [SerializeField]
    private GameObject prefabEmergencyPit;
    private GameSceneData gamedata;
    private ObjectPoolService objectPoolService;
    /// <summary>
    /// Index of the next threshold in appearingDistances. It only ever increases, so each threshold
    /// places at most one pit.
    /// </summary>
    private int nowAppearingDistanceIndex = 0;
    /// <summary>
    /// Holds the timeout subscription of the most recently placed pit, so OnDestroy can dispose it.
    /// </summary>
    private IDisposable timeoutDisposable;
    private PitBoundModel cachePitBounceModel;

    protected override void Awake()
    {
        base.Awake();
        this.gamedata = GameSceneData.Instance;
        this.objectPoolService = SceneSingletonMonoBehaviour<ObjectPoolService>.Instance;
        this.cachePitBounceModel = gamedata.pitBoundModel;
    }

    private void PlacePit(Vector3 position)
    {
        var pitObject = objectPoolService.ReSpawnGameObjectFromPrefab(this.prefabEmergencyPit, true);
        // The pit goes 5 units right of and 5 units above the given point. For example, a player
        // at (100, 2, 0) gets a pit at (105, 7, 0).
        pitObject.transform.position = position + Vector3.right * 5 + Vector3.up * 5;
        pitObject.transform.parent = Camera.main.transform.parent;

        var pit = pitObject.GetComponent<EmergencyPit>();

        // Declared before the lambda so hideAction can capture it; the timer is only assigned to
        // it further down.
        IDisposable pitTimeout = null;
        Action hideAction = () =>
        {
            pitTimeout.Dispose();
            objectPoolService.ReleaseGameObject(pitObject);
            // Clears the enter callback so a later reuse of this pooled object does not run this
            // pit's handler.
            pit.Collider2dEvent.onCommonEnter = null;
        };

        // AddTo ties the timer to this controller's GameObject, so destroying the controller also
        // ends any pending timeout.
        this.timeoutDisposable = pitTimeout = Observable.Timer(TimeSpan.FromSeconds(this.cachePitBounceModel.timeOut))
            .Subscribe(_ => hideAction()).AddTo(this.gameObject);

        pit.Collider2dEvent.onCommonEnter = coll =>
        {
            switch (coll.tag)
            {
                case nameof(TagName.Player):
                    {
                        UIHandler.Push(eUI.game_pit);
                        hideAction();
                    }
                    break;
                case nameof(TagName.NetworkPlayer):
                case nameof(TagName.NPC):
                    {
                        hideAction();
                    }
                    break;
            }
        };
    }

    public override bool ManagedUpdate()
    {
        // Returns false once every threshold has been used, and true otherwise.
        if (this.cachePitBounceModel.appearingDistances.Length <= nowAppearingDistanceIndex)
        {
            return false;
        }

        // At most one threshold is handled per frame. If the player crosses two thresholds in one
        // frame, the second pit is placed on the next frame.
        if (gamedata.player.transform.position.x > this.cachePitBounceModel.appearingDistances[this.nowAppearingDistanceIndex])
        {
            PlacePit(gamedata.player.transform.position);
            this.nowAppearingDistanceIndex++;
        }

        return true;
    }

    protected override void OnDestroy()
    {
        timeoutDisposable.SafeDispose();
    }
}
