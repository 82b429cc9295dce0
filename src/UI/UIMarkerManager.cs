/*
 * Keeps one pooled screen-edge marker and one pooled mini HP bar per registered world target and
 * repositions them every LateUpdate from the target's projected screen position. AddTraget spawns
 * both widgets and stores them in a Model, and RemoveTarget releases them. Nothing is drawn until
 * a target tagged "Player" has been added, because each marker's text is this target's mgm value
 * minus the player's. A target well past the left or right of the camera view, or with an inactive
 * GameObject, gets an edge marker. Otherwise it gets a mini HP bar, whose ranking comes from its
 * index in the shared orderedCharacters list.
 */
using CharacterDataSystem;
using DesignPattern;
using FrameWork;
using GameEvent;
using System.Collections.Generic;
using UDBase.Controllers.EventSystem;
using UnityEngine;
using UniRx;
using UI;
using Profile;
using GamePlay;

namespace UI
{
public class UIMarkerManager : MonoBehaviour
{
    /// <summary>
    /// Lift in UI camera world units that is added to the projected y, so the mini HP bar sits
    /// above the target's center.
    /// </summary>
    const float yAboveOffset = 0.15f;

    [SerializeField] GameObject prefabMachine; // caching on cacheGameObjectPool
    [SerializeField] GameObject prefabMiniHpBar; // caching on cacheGameObjectPool

    ObjectPoolService objectPoolService;
    Model playerModel;

    SpriteLoader spriteLoader;

    /// <summary>
    /// X coordinate in this transform's local space where edge markers are pinned. Left is the
    /// negated value, so both edges are symmetric about the centre.
    /// </summary>
    float uiLocalRightPosition;
    float uiLeftLocalPosition;

    /// <summary>
    /// This list belongs to GameSceneData and is only read here. A target's index in it sets the
    /// ranking shown on its mini HP bar.
    /// </summary>
    List<EntityCharacter> orderedCharacters;


	/// <summary>
	/// Viewport x of -0.2 and 1.2 means a fifth of the view width beyond each edge, with z 10 to
	/// place the point 10 units in front of the camera. A target only switches to an edge marker
	/// once it is that far out, not as soon as it leaves the screen.
	/// </summary>
	readonly Vector3 LeftViewPortPosition4OnOff = new Vector3(-0.2f, 0, 0) + Vector3.forward * 10;
	readonly Vector3 RightViewPortPosition4onOff = new Vector3(1.2f, 0, 0) + Vector3.forward * 10;

    /// <summary>
    /// Per-target state that links the followed transform, its two pooled widgets and the reactive
    /// values read every frame.
    /// </summary>
    class Model
    {
        public Transform targetModelCenterTransform;
        public UIHUDMarker uiHUDMarker;
        public UIHUDMiniHPBar uiHUDMiniHPBar;
        public ReactiveProperty<int> mgmProperty;
        public ReactiveProperty<float> hpProperty;
        public float maxHp;
        /// <summary>
        /// Starts true, so AppearOrDisappear(trans, true) on a fresh target returns without doing
        /// anything.
        /// </summary>
        public bool isAppear = true;
    }

    readonly List<Model> models = new List<Model>();


    /// <summary>
    /// Both widgets are spawned from the pool, parented under this transform and left inactive. The
    /// next LateUpdate activates whichever one applies. The marker sprite is chosen by machine id
    /// and color.
    /// </summary>
    public void AddTraget(Transform trans, int machineId, ReactiveProperty<int> mgmProperty, ReactiveProperty<float> hpProperty, float maxHp, string name, eMachineColor inColor)
    {
        Transform markerTrans = objectPoolService.ReSpawnGameObjectFromPrefab(prefabMachine, true).transform;
        markerTrans.name = name;

        int _machineId = machineId;
        // Only ids strictly greater than the offset are shifted back into the base range, so
        // offset + 3 becomes 3 and an id equal to the offset is kept as is. NPC and player
        // machines of the same type therefore share a sprite.
        if (_machineId > GlobalData.NPCMachineIDOffset) _machineId -= GlobalData.NPCMachineIDOffset;

        string nameTemp = string.Format("marker_{0}_{1}", _machineId, (int)inColor);
        Sprite spr = spriteLoader.GetSprite(nameTemp);
        markerTrans.GetComponent<UI2DSprite>().sprite2D = spr;

        markerTrans.SetParent(transform, false);
        markerTrans.Reset();
        markerTrans.gameObject.SetActive(false);

        //  unit miniHp bar
        Transform miniHpBarTrs = objectPoolService.ReSpawnGameObjectFromPrefab(prefabMiniHpBar, true).transform;
        miniHpBarTrs.SetParent(transform, false);
        miniHpBarTrs.Reset();
        miniHpBarTrs.gameObject.SetActive(false);

        var uiHUDMiniHP = miniHpBarTrs.SafeGetOrAddComponent<UIHUDMiniHPBar>();
        uiHUDMiniHP.text = name;

        var model = new Model()
        {
            targetModelCenterTransform = trans,
            mgmProperty = mgmProperty,
            uiHUDMarker = markerTrans.SafeGetOrAddComponent<UIHUDMarker>(),
            uiHUDMiniHPBar = uiHUDMiniHP,
            hpProperty = hpProperty,
            maxHp = maxHp,
        };

        models.Add(model);

        // Adding another "Player"-tagged target replaces the previous player reference.
        if (trans.tag == "Player")
        {
            playerModel = model;
        }
    }

    /// <summary>
    /// The transform must have been added before. Otherwise Find returns null and the widget access
    /// that follows throws.
    /// </summary>
    public void RemoveTarget(Transform trans)
    {
        var model = models.Find(m => m.targetModelCenterTransform.Equals(trans));

        objectPoolService.ReleaseGameObject(model.uiHUDMarker.gameObject);
        objectPoolService.ReleaseGameObject(model.uiHUDMiniHPBar.gameObject);
        models.Remove(model);

        if (trans.tag == "Player")
        {
            playerModel = null;
        }
    }

    /// <summary>
    /// An unknown transform, or a request matching the current state, is ignored. While hidden,
    /// LateUpdate skips the model, so both widgets stay off. When shown, both widgets are switched
    /// on, and LateUpdate turns one of them off again.
    /// </summary>
    public void AppearOrDisappear(Transform trans, bool isAppear)
    {

        Model model = models.Find(m => m.targetModelCenterTransform.Equals(trans));
        if (model == null)
        {
            return;
        }
        if (model.isAppear == isAppear)
        {
            return;
        }

        model.uiHUDMarker.gameObject.SetActive(isAppear);
        model.uiHUDMiniHPBar.gameObject.SetActive(isAppear);

        model.isAppear = isAppear;
    }

    private void Awake()
    {
        objectPoolService = SceneSingletonMonoBehaviour<ObjectPoolService>.Instance;

        cacheCam = Camera.main;
        cacheUICam = UICamera.mainCamera;

        spriteLoader = GameSceneData.Instance.hudMarkerSpriteLoader;

        // This is 0.45 of the UIRoot virtual width. For example, with minimumHeight 720 on a
        // 1920x1080 screen it gives 720 * 1.778 * 0.45 ≈ 576, which is 90% of the half-width of
        // 640.
        uiLocalRightPosition = transform.parent.GetComponent<UIRoot>().minimumHeight
            * ((float)Screen.width / (float)Screen.height)
            * 0.45f;

        uiLeftLocalPosition = -uiLocalRightPosition;

        orderedCharacters = GameSceneData.Instance.orderedCharacters;
    }

    /// <summary>
    /// Calls the pool's per-prefab release for both prefabs, then drops every model.
    /// </summary>
    private void OnDestroy()
    {
        objectPoolService.ReleaseGameObjects(prefabMachine);
        objectPoolService.ReleaseGameObjects(prefabMiniHpBar);
        models.Clear();
    }


    Camera cacheCam;
    Camera cacheUICam;
    Model cacheModel;
    float cacheScale;
    Vector3 cachePosition;
    int cacheIndex;
    int cacheMgm;


    void LateUpdate()
    {
        // Marker text and off-screen side choice both need the player's mgm value, so nothing
        // updates until a player is registered.
        if (playerModel == null)
        {
            return;
        }

        // Walks indices Count-1 down to 0.
        for (int i = models.Count; --i >= 0;)
        {
            cacheModel = models[i];

            if (cacheModel.isAppear == false)
            {
                continue;
            }

            cachePosition = cacheCam.WorldToScreenPoint(cacheModel.targetModelCenterTransform.position);

            cachePosition.z = 0;
            // The target is projected to screen pixels, and z is zeroed before converting through
            // the UI camera, so the result lands in UI world space.
            cachePosition = cacheUICam.ScreenToWorldPoint(cachePosition);


            if (cacheModel.targetModelCenterTransform.gameObject.activeSelf)
            {
                // Only world x is compared, against the world x of the point 1.2 viewport widths
                // across.
                if (cacheModel.targetModelCenterTransform.position.x > cacheCam.ViewportToWorldPoint(RightViewPortPosition4onOff).x)
                {
                    // show right-side marker.
                    cacheModel.uiHUDMarker.transform.SetLocalXPos(uiLocalRightPosition);
                    cacheModel.uiHUDMarker.transform.SetYPos(cachePosition.y);

                    // This is the difference from the player. For example, 12 vs 9 shows "+3", 7
                    // vs 9 shows "-2" because ToString supplies the minus, and equal values show
                    // "+0".
                    cacheMgm = cacheModel.mgmProperty.Value - playerModel.mgmProperty.Value;
					cacheModel.uiHUDMarker.text = (cacheMgm < 0 ? string.Empty : "+") + cacheMgm.ToString();

                    cacheModel.uiHUDMarker.gameObject.SetActive(true);
                    cacheModel.uiHUDMiniHPBar.gameObject.SetActive(false);

                    continue; // complete present marker
                }
                else if (cacheModel.targetModelCenterTransform.position.x < cacheCam.ViewportToWorldPoint(LeftViewPortPosition4OnOff).x)
                {
                    // show left-side marker.
                    cacheModel.uiHUDMarker.transform.SetLocalXPos(uiLeftLocalPosition);
                    cacheModel.uiHUDMarker.transform.SetYPos(cachePosition.y);

                    cacheMgm = cacheModel.mgmProperty.Value - playerModel.mgmProperty.Value;
                    cacheModel.uiHUDMarker.text = (cacheMgm < 0 ? string.Empty : "+") + cacheMgm.ToString();

                    cacheModel.uiHUDMarker.gameObject.SetActive(true);
                    cacheModel.uiHUDMiniHPBar.gameObject.SetActive(false);

                    continue; // complete present marker
                }
                else // mini-hp 띄울 차례
                {
                    // also show miniHPbar
                    cachePosition.y += yAboveOffset;
                    // Inside the band the marker is hidden and the HP bar follows the target
                    // instead.
                    cacheModel.uiHUDMiniHPBar.transform.position = cachePosition;

                    // Each frame closes 20% of the gap to the current hp ratio. For example, a bar
                    // at 1.0 with hp 50 of 100 reads 0.9, then 0.82, and so on.
                    cacheModel.uiHUDMiniHPBar.fillAmount =
                        Mathf.Lerp(
                                    cacheModel.uiHUDMiniHPBar.fillAmount,
                                    cacheModel.hpProperty.Value / cacheModel.maxHp,
                                    .2f
                                  );

                    cacheModel.uiHUDMarker.gameObject.SetActive(false);
                    cacheModel.uiHUDMiniHPBar.gameObject.SetActive(true);
                }
            }
            else // targetModel.isActive == false (it is off-screen object)
            {
                // An inactive target has no trustworthy screen x, so the side comes from the mgm
                // comparison instead. Behind the player goes left, and equal or ahead goes right.
                if (cacheModel.mgmProperty.Value < playerModel.mgmProperty.Value) // found character is behind. 
                {
                    cacheModel.uiHUDMarker.transform.SetLocalXPos(uiLeftLocalPosition);
                    cacheModel.uiHUDMarker.transform.SetYPos(cachePosition.y);

                    cacheMgm = cacheModel.mgmProperty.Value - playerModel.mgmProperty.Value;
                    cacheModel.uiHUDMarker.text = (cacheMgm < 0 ? string.Empty : "+") + cacheMgm.ToString();

                }
                else
                {
                    cacheModel.uiHUDMarker.transform.SetLocalXPos(uiLocalRightPosition);
                    cacheModel.uiHUDMarker.transform.SetYPos(cachePosition.y);

                    cacheMgm = cacheModel.mgmProperty.Value - playerModel.mgmProperty.Value;
                    cacheModel.uiHUDMarker.text = (cacheMgm < 0 ? string.Empty : "+") + cacheMgm.ToString();
                }

				Debug.Log( cacheMgm );

                cacheModel.uiHUDMarker.gameObject.SetActive(true);
                cacheModel.uiHUDMiniHPBar.gameObject.SetActive(false);
            }

        }

        for (int i = models.Count; --i >= 0; )
        {
            cacheModel = models[i];
            cacheIndex = orderedCharacters.FindIndex(c => c.modelCenterTransform == cacheModel.targetModelCenterTransform);
            // For example, with 4 models, index 0 gives ranking 4 and index 3 gives 1. A target
            // missing from the list gets index -1 and so ranking Count + 1.
            cacheModel.uiHUDMiniHPBar.ranking = models.Count - cacheIndex;
        }
    }
}

}
