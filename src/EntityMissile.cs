/*
 * Base missile component holding damage, air-strike scale, the shooter, the target and callbacks;
 * when disabled it clears those references and raises onReset before dropping that handler.
 */
using System;
using UnityEngine;

public abstract class EntityMissile : MonoBehaviour
{
	[Header("ヒットしたキャラに与えるダメージ")]
	public float attack = 0;

	[Header("空爆の際の穴とFXのスケール")]
	public float oneShotScale;

	[HideInInspector]
	public Action onHit;
	[HideInInspector]
	public Action onReset;
	[HideInInspector]
	public Action onTimedOutOrDestinationOrSrcOut;
	[HideInInspector]
	public GameObject hitObject;
	[HideInInspector]
	public EntityCharacter srcEntityCharacter;
	[HideInInspector]
	public EntityCharacter dstEntityCharacter;

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
		this.hitObject = null;
		this.srcEntityCharacter = null;
		this.dstEntityCharacter = null;
		onReset.Call();
		this.onReset = null;
	}
}
