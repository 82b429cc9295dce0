/*
 * Drives a day cycle by fading two child sprites, "color_evening" and "color_night". Each managed
 * update measures the time elapsed since Awake and scales it so that secondsFor24hours maps onto
 * 2.4 curve units. Each sprite's alpha is then read from its own curve at that point. Both sprites
 * start fully transparent.
 */
using UnityEngine;

public class ColorTransition : ManagedUpdateMonoBehaviour
{
    const float CurveDuration = 2.4f;//2.4 秒でフェードを完了させる

    [SerializeField]
    public AnimationCurve eveningColorAlphaCurve;

    [SerializeField]
    public AnimationCurve nightColorAlphaCurve;

    [SerializeField]
    public float secondsFor24hours;

    float startTime;

    public float cacheElapsedTime;

    SpriteRenderer eveningSpriteRenderer;
    SpriteRenderer nightSpriteRenderer;
    float cacheScaling;

    protected override void Awake()
    {
        base.Awake();

        startTime = Time.time;
        eveningSpriteRenderer = transform.Find("color_evening").GetComponent<SpriteRenderer>();
        nightSpriteRenderer = transform.Find("color_night").GetComponent<SpriteRenderer>();
        eveningSpriteRenderer.SetAlpha(0);
        nightSpriteRenderer.SetAlpha(0);
        // Example: with secondsFor24hours at 120 the scaling is 0.02, so 60 s of play evaluates
        // both curves at 1.2.
        cacheScaling = CurveDuration / secondsFor24hours;
    }

    public override bool ManagedUpdate()
    {
        cacheElapsedTime = Time.time - startTime;
        eveningSpriteRenderer.SetAlpha(eveningColorAlphaCurve.Evaluate(cacheElapsedTime * cacheScaling));
        nightSpriteRenderer.SetAlpha(nightColorAlphaCurve.Evaluate(cacheElapsedTime * cacheScaling));
        return true;
    }
}
