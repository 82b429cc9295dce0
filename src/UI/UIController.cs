/*
 * Generic base that pairs a MonoBehaviour controller with a UIView of type T on the same
 * GameObject. Awake gets or adds the view, enabling starts the subclass's Show coroutine, and
 * disabling calls Hide, which forwards to the view.
 */
using System.Collections;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// コントローラーのベースとなるクラス
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class UIController<T> : MonoBehaviour where T : UIView
    {
        protected T view;

        protected abstract IEnumerator Show();

        protected virtual void Hide()
        {
            view.Hide();
        }

        public virtual void Lock()
        {
            view.OnLock();
        }

        public virtual void UnLock()
        {
            view.OnUnLock();
        }

        //==============================================================================
        // 以下MonoBehaviour
        //==============================================================================
        void OnEnable()
        {
            this.StartCoroutine(this.Show());
        }

        void OnDisable()
        {
            this.Hide();
        }

        /// <summary>
        /// Subclasses that override Awake must call this base version, or view stays null and Hide,
        /// Lock and UnLock throw.
        /// </summary>
        protected virtual void Awake()
        {
            this.view = this.gameObject.SafeGetOrAddComponent<T>();
        }

        protected virtual void OnDestroy()
        {
        }
    }
}
