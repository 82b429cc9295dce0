/*
 * Pushes a pit body diagonally each time it is enabled and stops it when disabled, with the push
 * strength read from GameSceneData's pitBoundModel.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class EmergencyPit : ManagedUpdateMonoBehaviour
{
	[SerializeField]
	private Collider2DEvent collider2dEvent;

	public Collider2DEvent Collider2dEvent
	{
		get { return collider2dEvent; }
	}

	Rigidbody2D rigidbody2d;
	GameSceneData gamedata;

	protected override void Awake()
	{
		base.Awake();
		this.rigidbody2d = this.transform.GetComponent<Rigidbody2D>();
		this.gamedata = GameSceneData.Instance;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Equal up and right forces, e.g. a force of 100 gives (100, 100), about 141 along the
		// diagonal; zeroing velocity on disable means each enable starts from rest.
		rigidbody2d.AddForce(Vector2.up * this.gamedata.pitBoundModel.force);
		rigidbody2d.AddForce(Vector2.right * this.gamedata.pitBoundModel.force);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		this.rigidbody2d.velocity = Vector2.zero;
	}

	public override void ManagedFixedUpdate()
	{
	}

	protected override void OnDestroy()
	{
	}
}
