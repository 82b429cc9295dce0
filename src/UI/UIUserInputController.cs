/*
 * Connects the on-screen controls to the player. Show gives the view the player's held up and down
 * handlers and click handlers, plus the gear type property and the player itself for plotting.
 * Hide only calls the base hide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace UI
{
    public class UIUserInputController : UIController<UIUserInputView>
    {
        PCharacter player;
        GameSceneData gameData;

        protected override IEnumerator Show()
        {
            gameData = GameSceneData.Instance;
            player = gameData.player;

            view.Show(new UIUserInputView.Model
            {
                onUpPressing = player.UpKeyMotionOnUpdate
                , onDownPressing = player.DownKeyMotionOnUpate
                , onLeftClicked = ()=>
                {
                    player.LeftKeyClicked();
                }
                , onRightClicked = ()=>
                {
                    player.RightKeyClicked();
                }
                , onLeftClickedAuto = (bool ison)=>
                {
                    player.LeftKeyClickedAuto(ison);
                }
                , onCenterClicked = ()=>
                {
                    player.CenterKeyClicked();
                }

                // プロット用プロパティ
                ,gearTypeProperty = player.gearTypeProperty
                ,playerCharacter = player
            });

            yield break;
        }


        protected override void Hide()
        {
            //　ウィンドウの非表示
            base.Hide();
        }
    }
}
