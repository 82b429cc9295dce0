/*
 * Decides whether an effect object is still playing. It counts as alive while any of its particle
 * systems is alive, or while its animator's AnimatorBehaviour has not set isExit.
 */
using System;
using UnityEngine;

[Serializable]
public class Effects : MonoBehaviour
{
    [SerializeField] ParticleSystem[] particleSystems;
    [SerializeField] Animator animator;

    AnimatorBehaviour animatorBehaviour;

    [HideInInspector] public Transform virtualParent;
    [HideInInspector] public eFx fxEnum;

    bool isOnExit = false;

    ParticleSystem.MainModule cacheMain;

    public delegate void onParticleSystemsDeadEventHandler();

    /// <summary>
    /// Particle systems are checked first and return early. The behaviour is looked up again on
    /// each call when an animator is set; with no animator, the field keeps whatever it held
    /// before, which starts as null.
    /// </summary>
    public bool isAlive()
    {
        // 파티클 검사.
        if (particleSystems != null)
        {
            for (int i = 0; i < particleSystems.Length; ++i)
            {
                if (particleSystems[i].IsAlive())
                {
                    return true;
                }
            }
        }

        // 에니메이션 검사
        if (animator != null)
        {
            animatorBehaviour = animator.GetBehaviour<AnimatorBehaviour>();
        }

        if (animatorBehaviour != null && !animatorBehaviour.isExit)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Virtual and empty so derived effect classes can override it.
    /// </summary>
    protected virtual void Awake()
    {
    }
}
