/*
 * Shows the goal screen. Show gives the view the total character count and an OK handler. Update
 * starts redrawing every ranking line once three seconds have passed. OK loads either the player
 * scene or the entry scene, depending on the play mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace UI {
    /// <summary>
    /// ゴール
    /// </summary>
    public class UIGoalController : UIController<UIGoalView> {
        // プロパティ
        private NetworkService networkService;
        private GameSceneData gameData;

        // 一定時間
        float time;
        // ゴール形態
        RankingModel cacheRankingModel;
        public UIGoalController() {
        }

        protected override IEnumerator Show() {
            networkService = NetworkService.Instance;
            gameData = GameSceneData.Instance;
            view.Show(new UIGoalView.Model {
                playerMax = gameData.allCharacters.Count,
                onButtonOkClicked = OnButtonOkClicked,
            });
            yield break;
        }

        protected override void Hide() {
            base.Hide();
        }
        // Update is called once per frame
        void Update() {
            // time is never reset here, so after the first three seconds every frame rewrites all
            // lines. The loop reads gameData, which Show assigns, so Show must have run first.
            time += Time.deltaTime;
            if (time >= 3f) {
                for (int i = 0; i < gameData.rankingModels.Count; i++) {
                    cacheRankingModel = gameData.rankingModels[i];
                    view.ShowLine(i, cacheRankingModel.name, cacheRankingModel.goalTime, cacheRankingModel.machineId, cacheRankingModel.isOwnPlayer);
                }
            }
		}
        /// <summary>
        /// OkButton
        /// </summary>
        private void OnButtonOkClicked() {
            // Offline single play goes straight to the player scene and skips any network step.
            if (GameSceneData.Instance.isOfflineSinglePlayMode) {
                SceneManagerWrapper.LoadScene(UnityConstants.Scenes.PlayerSceneNew);
            }
            else
            {
                // Only a connected host that is still in a room sets the room's open flag back to
                // true. Guests and disconnected clients go straight to the scene load.
                if (NetworkService.isConnect && MonobitEngine.MonobitNetwork.isHost && MonobitEngine.MonobitNetwork.inRoom)
                {
                    MonobitEngine.MonobitNetwork.room.open = true;
                }

                SceneManagerWrapper.LoadScene(UnityConstants.Scenes.GameEntrySceneNew);
            }
        }
    }
}
