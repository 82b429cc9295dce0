/*
 * Base for views: Show with untyped arguments is required, while Hide, OnLock and OnUnLock do
 * nothing unless overridden.
 */
using UnityEngine;

namespace UI
{
    /// <summary>
    /// UIViewクラスのベースとなるクラス
    /// </summary>
    public abstract class UIView : MonoBehaviour
    {
        public abstract void Show(params object[] input);

        public virtual void Hide()
        {
        }

        public virtual void OnLock()
        {
        }

        public virtual void OnUnLock()
        {
        }
    }
}
