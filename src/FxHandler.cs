/*
 * Spawns pooled effect prefabs chosen by eFx and tracks them until they expire or are stopped.
 * Awake builds the eFx-to-prefab map from the serialized models. Start publishes the instance, so
 * the static calls return null before Start has run. An effect is created either at a fixed point
 * or attached to a transform. Attached effects keep that transform as virtualParent, and
 * LateUpdate moves them to its x and y each frame and releases any effect whose isAlive is false.
 * CreateIfNotCreated uses a per-transform list to allow one live effect of each eFx per transform
 * until it is stopped or expires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FxHandler : MonoBehaviour
{
	private static FxHandler instance;
	[SerializeField]
	private Model[] models;
	readonly List<Effects> effectsList = new List<Effects>();
	/// <summary>
	/// For each transform, the eFx values created through CreateIfNotCreated. Entries are removed
	/// by Stop, by expiry in LateUpdate, or by Clear.
	/// </summary>
	readonly Dictionary<Transform,List<eFx>> duplicatePreventTrans2eFxs = new Dictionary<Transform,List<eFx>>();
	ObjectPoolService objectPoolService;
	/// <summary>
	/// Scratch target for the TryGetValue calls in the duplicate-list helpers.
	/// </summary>
	List<eFx> myFxEnums;
	Dictionary<eFx,GameObject> enum2PrefabDictionary = new Dictionary<eFx,GameObject> ();

	Vector3 cachePosition;
	Effects cacheEffects;

	public static GameObject Create (eFx fxEnum, Transform on, Single scale = 1.0f)
	{
		if (instance == null || on == null)
			return null;

		return instance.insternalCreate (fxEnum, on, scale);
	}

	public static GameObject Create (eFx fxEnum, Vector3 position, Single scale = 1.0f)
	{
		if (instance == null)
			return null;

		return instance.internalCreate (fxEnum, position, scale);
	}

	public static GameObject CreateIfNotCreated (eFx fxEnum, Transform on, Single scale = 1.0f)
	{
		// Returns null without spawning when the same eFx is already recorded for this transform.
		if (instance == null || on == null || instance.AlreadyDuplicateList (fxEnum, on))
			return null;

		instance.AddDuplicateList (on, fxEnum);
		return instance.insternalCreate (fxEnum, on, scale);
	}

	public static void Clear () 
	{
		if (instance != null)
			instance.internalClear ();
	}

	public static void Stop (eFx fxEnum, Transform on)
	{
		if (instance != null && on != null)
			instance.internalStop (fxEnum, on);
	}

	public static void Stop (Transform on)
	{
		if (instance != null && on != null)
			instance.internalStop (on);
	}

	void internalStop (Transform on)
	{
		Debug.Log (effectsList);
		// ToArray takes a snapshot because the loop removes items from effectsList.
		var pss = effectsList.Where (ps => ps != null && ps.transform.parent == on).ToArray ();
		foreach (var ps in pss) {
			objectPoolService.ReleaseGameObject (ps.gameObject);
			effectsList.Remove (ps);
		}
		// 同期してること前提でremove存在のチェック抜きでremove
		RemoveDuplicateList (on);
	}

	void internalStop (eFx fxEnum, Transform on)
	{
		// Only the first matching effect is stopped. A second copy of the same eFx on the same
		// transform stays alive.
		var effects = effectsList.Find (ps => ps != null && ps.transform.parent == on && ps.fxEnum == fxEnum);

		if (effects == null)
			return;

		effectsList.Remove (effects);
		objectPoolService.ReleaseGameObject (effects.gameObject);
		// 同期してること前提でremove存在のチェック抜きでremove
		RemoveDuplicateList (fxEnum, on);
	}

	GameObject internalCreate (eFx fxEnum, Vector3 position, float scale)
	{
		GameObject prefab;
		// An eFx with no prefab, or one that Awake skipped, yields null.
		if (!enum2PrefabDictionary.TryGetValue (fxEnum, out prefab))
			return null;

		var effects = objectPoolService.ReSpawnGameObjectFromPrefab (prefab, true).GetComponent<Effects> ();
		// Parented to the handler with no virtualParent, so LateUpdate leaves its position alone.
		effects.transform.parent = transform;
		Set2DPosition (ref effects, position);
		effects.transform.localScale = Vector3.one * scale;
		effects.virtualParent = null;
		effects.fxEnum = fxEnum;
		effectsList.Add (effects);

		return effects.gameObject;
	}

	GameObject insternalCreate (eFx fxEnum, Transform on, float scale)
	{
		GameObject prefab;
		if (!enum2PrefabDictionary.TryGetValue (fxEnum, out prefab))
			return null;
		
		var effects = objectPoolService.ReSpawnGameObjectFromPrefab (prefab, true).GetComponent<Effects> ();
		// The transform is both the real parent and the virtualParent, so LateUpdate keeps
		// re-pinning the effect to the parent's x and y.
		effects.transform.SetParent (on);
		Set2DPosition (ref effects, on.position);
		effects.transform.localScale = Vector3.one * scale;
		effects.virtualParent = on;
		effects.fxEnum = fxEnum;
		effectsList.Add (effects);
		
		return effects.gameObject;
	}

	void internalClear ()
	{
		foreach (var go in enum2PrefabDictionary.Values) {
			// Each prefab is passed to the pool. The tracking list and duplicate map are then
			// emptied without releasing the entries one by one.
			objectPoolService.ReleaseGameObjects (go);
		}
		effectsList.Clear ();
		ClearDuplicateList ();
	}

	void Set2DPosition (ref Effects effects, Vector3 parentPosition)
	{
		cachePosition.x = parentPosition.x;
		cachePosition.y = parentPosition.y;
		// z always comes from the handler and rotation is reset. For example, a parent at (3, 4,
		// 10) with the handler at z = -1 puts the effect at (3, 4, -1).
		cachePosition.z = transform.position.z;
		effects.transform.position = cachePosition;
		effects.transform.rotation = Quaternion.identity;
	}

	bool AlreadyDuplicateList (eFx fxEnum, Transform on)
	{
		return duplicatePreventTrans2eFxs.TryGetValue (on, out myFxEnums)
			&& myFxEnums.Contains (fxEnum);
	}

	void AddDuplicateList (Transform on, eFx fxEnum)
	{
		// The first eFx for a transform creates that transform's list.
		if (!duplicatePreventTrans2eFxs.TryGetValue (on, out myFxEnums)) {
			duplicatePreventTrans2eFxs.Add (on, new List<eFx> ());
			duplicatePreventTrans2eFxs [on].Add (fxEnum);
		}else{
			// CreateIfNotCreated checks AlreadyDuplicateList first, so its calls do not reach this
			// warning.
			if(myFxEnums.Contains(fxEnum))
				Debug.LogWarning("Should not com here!");
			myFxEnums.Add(fxEnum);
		}
	}

	void RemoveDuplicateList (Transform on)
	{
		if (duplicatePreventTrans2eFxs.ContainsKey (on)) {
			duplicatePreventTrans2eFxs [on].Clear ();
			duplicatePreventTrans2eFxs.Remove (on);
		}
	}

	void RemoveDuplicateList (eFx fxEnum, Transform on)
	{
		// The null check matters because LateUpdate passes virtualParent, which is null for
		// effects created at a position.
		if (on != null && duplicatePreventTrans2eFxs.ContainsKey (on)) {
			duplicatePreventTrans2eFxs [on].Remove (fxEnum);
		}
	}

	void ClearDuplicateList ()
	{
		duplicatePreventTrans2eFxs.Do (kvp => kvp.Value.Clear ());
		duplicatePreventTrans2eFxs.Clear ();
	}

	void Awake ()
	{
		// Models with eFx.none or no prefab are skipped. Two models with the same fxEnum make
		// ToDictionary throw.
		enum2PrefabDictionary = models.Where (model => model.fxEnum != eFx.none && model.prefab != null)
			.ToDictionary (model => model.fxEnum, model => model.prefab);

		objectPoolService = SceneSingletonMonoBehaviour<ObjectPoolService>.Instance;
	}

	void Start ()
	{
		instance = this;
	}

	void LateUpdate ()
	{
		var count = effectsList.Count;
		// Walks backwards so RemoveAt does not shift items that are still unvisited.
		while (--count >= 0) {
			cacheEffects = effectsList[count];
			if (!cacheEffects.isAlive ()) {
				// Removing an expired effect from the duplicate map lets CreateIfNotCreated spawn
				// that eFx on that transform again.
				RemoveDuplicateList(cacheEffects.fxEnum, cacheEffects.virtualParent);
				objectPoolService.ReleaseGameObject(cacheEffects.gameObject);
				effectsList.RemoveAt (count);
				continue;
			}

			if (cacheEffects.virtualParent != null) {
				Set2DPosition (ref cacheEffects, cacheEffects.virtualParent.position);
			}
		}
	}

	void OnDestroy ()
	{
		internalClear ();
		enum2PrefabDictionary.Clear ();
		instance = null;
	}

	[Serializable]
	class Model
	{
		public eFx fxEnum;
		public GameObject prefab;
	}
}
