/*
 * Fronts a child "text" TextMesh and a child "item" SpriteRenderer, both found in Awake. The
 * properties fail if used before Awake has run.
 */
using UnityEngine;

public class TextAndItem : MonoBehaviour {

	TextMesh textMesh;
	SpriteRenderer spriteRenderer;

	/// <summary>
	/// Write-only: the text can be set but not read back.
	/// </summary>
	public string text { set { textMesh.text = value; } }
	public Sprite item { set { spriteRenderer.sprite = value; } get { return spriteRenderer.sprite; } }
	
	void Awake () {
		textMesh = transform.Find("text").GetComponent<TextMesh> ();
		spriteRenderer = transform.Find("item").GetComponent<SpriteRenderer>();
	}
}
