/*
 * Shows the start animation object when the model's flag is set and, once about 4.5 seconds have
 * passed since Show reset the timer, hides it and invokes the completion action passed in the
 * model.
 */
using System;
using UI;
using UniRx;
using UnityEngine;

namespace UI
{
    public class UIStartView : UIView
    {
        #region InnerClass

        public class Model
        {
            public ReactiveProperty<bool> startProperty;
            public Action onStartFxDone;
        }
        #endregion

        private GameObject startObj;
        float nowTime;
        private Action onStartFxDone;



        public override void Show(params object[] input)
        {

            var model = input[0] as Model;

            onStartFxDone = model.onStartFxDone;
            
            startObj.SetActive(model.startProperty.Value);

            nowTime = 0.0f;

        }

        public override void Hide()
        {
            onStartFxDone = null;
        }

        public override void OnLock()
        {

        }

        public override void OnUnLock()
        {

        }



        private void Awake()
        {
            // GameObject.Find searches the whole scene by name and finds only active objects, so
            // "Ani" must be active when Awake runs.
            startObj = GameObject.Find("Ani");
        }

        private void OnDestroy()
        {

        }

        void Update()
        {
            nowTime += Time.deltaTime;

            // The timer keeps growing after the threshold, so this block runs every later frame
            // too. Clearing the action after its first call stops the same completion action from
            // being invoked twice.
            if (nowTime >= 4.5f)
            {
                startObj.SetActive(false);

                onStartFxDone.Call();
                onStartFxDone = null;
            }

        }
    }
}
