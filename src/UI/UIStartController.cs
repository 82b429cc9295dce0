/*
 * Shows the race-start effect with a new start property set to true. When the view reports the
 * effect done, it pops this screen and marks the scene ready to start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace UI
{
    public class UIStartController : UIController<UIStartView>
    {
        protected override IEnumerator Show()
        {
            ReactiveProperty<bool> pb = new ReactiveProperty<bool>(true);

            view.Show(
                    new UIStartView.Model
                    {
                        startProperty = pb
                        ,onStartFxDone = OnStartFxDone
                    }
                );
                
            yield break;
        }

        void OnStartFxDone()
        {
            // The screen is popped before isReadyToStart is set.
            UIHandler.Pop();

            GameSceneData.Instance.isReadyToStart = true;
        }
    }
}
