/*
 * Bonus map object that, when hit, releases its child map objects one at a time into a shared
 * scene parent and forwards each child's pickup through its own onCollided. Awake snapshots every
 * child's local transform, and OnEnable puts the children back, inactive, in that pose. A hit
 * starts a UniRx timer that activates child 0, 1, 2 and so on, one every interval seconds, until
 * all are out.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Extention;
using System;
using UniRx;

public class MOBonusItem : MO
{
	public float interval; //同時に出現する時間の隙間
    public float disappearingTime; //出現から消えるまでにかかる時間
    public float pointMultiplier;

    private class MOWrapper
    {
        public MO mapobject;
        public Vector3 localPosition;
        public Vector3 localScale;
        public Vector3 localEulerRotation;

        public MOWrapper(MO mo)
        {
            this.mapobject = mo;
            this.localPosition = mo.transform.localPosition;
            this.localScale = mo.transform.localScale;
            this.localEulerRotation = mo.transform.localEulerAngles;
        }
    }
	private readonly List<MOWrapper> subMapObjectWrappers = new List<MOWrapper>();


	/// <summary>
	/// Shared by every bonus item; the first Awake sets it by finding or creating a BonusSubItems
	/// object.
	/// </summary>
	private static Transform subitemParentTransform;

	private System.IDisposable disposable;

	public void ClearSubItems()
	{
		MO subMapObject = null;
		foreach (var wrapper in this.subMapObjectWrappers)
		{
			subMapObject = wrapper.mapobject; 
			if (subMapObject == null) continue;

			subMapObject.gameObject.SetActive(false);
			// Reparenting before restoring local values makes the snapshot apply relative to this
			// bonus again.
			subMapObject.transform.parent = this.transform;
            subMapObject.transform.localPosition = wrapper.localPosition;
            subMapObject.transform.localScale = wrapper.localScale;
            subMapObject.transform.localEulerAngles= wrapper.localEulerRotation;

        }
	}

	void DeployItemsSequencially()
	{
		int getCount = 0;
		// A second hit restarts the release; the earlier timer stops here.
		disposable.SafeDispose();
		// Interval first fires after one interval with 0, and each emission num picks the child at
		// that index.
		disposable =UniRx.Observable.Interval(TimeSpan.FromSeconds(this.interval))
			.Subscribe
			(
				num =>
				{
					//全部出し終わったら終了
					if (num >= this.subMapObjectWrappers.Count())
					{
						disposable.Dispose();
						return;
					}

					var wrapper = this.subMapObjectWrappers[(int)num];
					// Setting parent keeps the world position, so the child appears where it sat
					// under the bonus.
					wrapper.mapobject.transform.parent = subitemParentTransform;
					wrapper.mapobject.gameObject.SetActive(true);
					wrapper.mapobject.onCollided = (mo) =>
					{
						mo.transform.parent = this.transform;
						this.onCollided.Call(mo);

						// getCount is shared by the children of one release; with 5 children the
						// effect plays from the third pickup on.
						if(++getCount>= subMapObjectWrappers.Count()-2)
                        	FxHandler.Create(eFx.fx_get_3, mo.transform.position, 1);
					};
				}
			);

    }

	void Awake()
	{

	    for (int i = 0; i < transform.childCount; i++)
	    {
	        this.subMapObjectWrappers.Add(new MOWrapper(this.transform.GetChild(i).GetComponent<MO>()));
	    }

	    if (subitemParentTransform == null)
	    {
	        var parentGo = GameObject.Find("BonusSubItems");
	        if (parentGo == null)
	        {
	            parentGo = new GameObject("BonusSubItems");
	        }

	        subitemParentTransform = parentGo.transform;
	    }
	}

	protected override void Start()
	{
		// Replaces the base wiring rather than calling it, so a hit both starts the release and
		// reports this bonus itself.
		if (this.collider2dEvents == null)
		{
			Debug.LogWarning("no collider event attached! @ " + this.name);
			return;
		}

		foreach (var collider2d in this.collider2dEvents)
		{
			collider2d.onCommonEnter = (coll) =>
			{
				this.lastCollidedObject = coll.gameObject;
				this.DeployItemsSequencially();
                this.onCollided.Call(this);
			};
		}
	}


	void OnEnable()
	{
		this.ClearSubItems();
	}

	void OnDisable()
	{

	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		this.subMapObjectWrappers.SafeClear();
		this.disposable.SafeDispose();
	}
}
