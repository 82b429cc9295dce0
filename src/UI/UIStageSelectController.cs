/*
 * Shows the stage select screen. The constructor fills a fixed stage table once. Show passes that
 * table, three button handlers and the inspector-set callback to the view. The handlers only write
 * to the log.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class UIStageSelectController : UIController<UIStageSelectView>
    {
        /// <summary>
        /// Passed to the view model unchanged; this class does not call it.
        /// </summary>
        public MonoBehaviour callback;

        PCharacter player;
        GameSceneData gameData;
        List<List<string>> stageList;

        /// <summary>
        /// Filled once when the component is created, so every Show hands the view the same list
        /// instance.
        /// </summary>
        public UIStageSelectController()
        {
            // Each row holds a stage number string, a name and a description with line breaks, in
            // the order the view receives them.
            stageList = new List<List<string>>()
            {
                new List<string> { "2030", "白壁の戦い", "どこまでも続く白い壁\n オープンコースでアイテム合戦。", }
                ,new List<string> { "2020", "霧の摩天楼", "霧に包まれる別世界\n表情豊かな超ロングコース。", }
                ,new List<string> { "2040", "不思議の森", "妖精のうろつく不思議の森\n マグマを背にする攻防戦。", }
                ,new List<string> { "2010", "海底大戦争", "古代魚が泳ぐ静かな大海\n 一癖あるトリッキーなコース。", }
            };
        }

        protected override IEnumerator Show()
        {
            gameData = GameSceneData.Instance;
            player = gameData.player;

            view.Show(new UIStageSelectView.Model
            {
                stageList = stageList
                ,onButtonTabMachineClicked = OnButtonTabMachineClicked
                ,onButtonStartClicked = OnButtonStartClicked
                ,onButtonReturnClicked = OnButtonReturnClicked
                ,callback = callback
            });

            yield break;
        }

        void OnButtonTabMachineClicked()
        {
            Debug.Log( "マシン" );
        }
        /// <summary>
        /// Only logs; starting a stage is not done here.
        /// </summary>
        void OnButtonStartClicked()
        {
            Debug.Log( "スタート" );
        }
        void OnButtonReturnClicked()
        {
            Debug.Log( "戻る" );
        }


        void OnGUI()
        {

        }
    }
}
