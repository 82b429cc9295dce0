/*
 * Shows one pooled user-data view per GameObject key inside a UIGrid and re-lays the grid out
 * after every add or remove. Start pre-spawns ten view instances and releases them back to the
 * pool. Adds stop at ten entries, and SpecifyHost flags exactly the view whose key matches.
 */
using UnityEngine;
using System.Collections.Generic;

using CharacterDataSystem;

namespace UI
{
    public class UIMultiUserDataViewManager : MonoBehaviour
    {
        const int MaxPlayerCountInRow = 4;

        [SerializeField]
        GameObject prefabSubView;

        [SerializeField]
        UIGrid uiGrid;

        public UILabel roomName { get; private set; }

        ObjectPoolService objectPoolService;

        private readonly Dictionary<GameObject, UIUserDataView> key2UserDataViewPair = new Dictionary<GameObject, UIUserDataView>();

        public void AddUserInfo(GameObject key, CharacterModel characterModel, string username, Texture playerTex)
        {
            // Once ten views exist, further adds are logged and dropped.
            if (key2UserDataViewPair.Count >= 10)
            {
                Debug.LogError(key2UserDataViewPair.Count + ">=" + 10);
                return;
            }

            GameObject subGo = objectPoolService.ReSpawnGameObjectFromPrefab(prefabSubView, true);

            subGo.transform.parent = this.transform;
            subGo.transform.Reset();

            var view = subGo.gameObject.SafeGetOrAddComponent<UIUserDataView>();
            // The view receives username, character model and texture in that order inside the
            // object array.
            view.Show(new object[] { username, characterModel, playerTex });

            // Dictionary.Add throws for a key that is already present, and the view spawned above
            // has already been taken from the pool by then.
            key2UserDataViewPair.Add(key, view);

            // The view is moved under the grid so that Reposition lays it out with the others.
            view.transform.parent = uiGrid.transform;
            uiGrid.Reposition();
        }

        public void RemoveUserInfo(GameObject key)
        {
            UIUserDataView view;
            // An unknown key only logs an error.
            if (! key2UserDataViewPair.TryGetValue(key, out view))
            {
                Debug.LogError("key2UserDataViewPair does not contain " + key);
                return;
            }

            key2UserDataViewPair.Remove(key);

            objectPoolService.ReleaseGameObject(view.gameObject);
            uiGrid.Reposition();
        }

        public void SpecifyHost(GameObject key)
        {
            foreach (var pair in key2UserDataViewPair)
            {
                // A key that matches no entry clears the host flag on every view.
                pair.Value.ShowAsHost(pair.Key == key);
            }
        }

        private void Awake()
        {
            objectPoolService = SceneSingletonMonoBehaviour<ObjectPoolService>.Instance;
            // Requires a child named "RoomName" that carries a UILabel.
            roomName = transform.Find("RoomName").GetComponent<UILabel>();


        }

        private void Start()
        {
            // Runs ten times, with i going from 9 to 0.
            for (int i = 10; --i >= 0;)
            {
                objectPoolService.ReSpawnGameObjectFromPrefab(prefabSubView, false);
            }
            objectPoolService.ReleaseGameObjects(prefabSubView);
        }

        private void OnDestroy()
        {
            objectPoolService.ReleaseGameObjects(prefabSubView);
            key2UserDataViewPair.Clear();
        }


    }
}
