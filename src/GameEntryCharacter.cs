/*
 * Sets up a player's display character. Its Start coroutine picks a machine id and name, loads
 * that machine's character JSON (falling back to id 0), clones the model prefab under this object
 * and sets it spinning. It then points the child camera at a new render texture. Only after all of
 * that is onAdded raised, so listeners can read characterModel, fbxObj and renderTexture, and
 * OnDestroy raises onRemoved when a model was set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MonobitEngine;
using DG.Tweening;
using Extention;

public class GameEntryCharacter : MonobitEngine.MonoBehaviour
{
    public CharacterModel characterModel
    {
        get; private set;
    }

    public int machineId
    {
        get; private set; 
    }

    public UnityEngine.RenderTexture renderTexture
    {
        get; private set;
    }

    public UnityEngine.GameObject fbxObj;

    public static Action<GameEntryCharacter> onAdded;
    public static Action<GameEntryCharacter> onRemoved;

    protected IEnumerator Start()
    {
        // Network-instantiated copies take their id and name from the instantiation data; with a
        // one-element array only machineId is set and name stays as it was.
        if (monobitView.instantiationData != null)
        {
            if (monobitView.instantiationData.Length > 0)
            {
                machineId = (int)monobitView.instantiationData[0];
            }
            if (monobitView.instantiationData.Length > 1)
            {
                name = (string)monobitView.instantiationData[1];
            }
        }
        else
        {
            machineId = GlobalData.Instance.machineId;
            name = GlobalData.Instance.PlayerName;
        }

        // The id is padded to four digits, so machine 12 loads Json/CharacterData0012.json; the
        // callback is what assigns characterModel.
        yield return StartCoroutine(JsonUtilityWrapper.LoadFromJsonAsync<CharacterModel>(
            string.Format("Json/CharacterData{0:0000}.json", machineId),
            (model) =>
            {
                characterModel = model;
            }));

        if (characterModel == null)
        {
            yield return StartCoroutine(JsonUtilityWrapper.LoadFromJsonAsync<CharacterModel>(
                string.Format("Json/CharacterData{0:0000}.json", 0),
                (model) =>
                {
                    characterModel = model;
                }));
        }

        yield return StartCoroutine(ResourcesWrapper.LoadAsync<GameObject>("Prefabs/Machines/FBXPrefab/" + characterModel.fbxPrefabName,
            (o) =>
            {
                fbxObj = o;
            }));
        

        // fbxObj first holds the loaded prefab and is then replaced by its clone, parented with
        // local values kept and its transform reset.
        fbxObj = Instantiate(fbxObj);
        fbxObj.transform.SetParent(transform, false);
        fbxObj.transform.Reset();
        fbxObj.SetActive(true);

        // Adds 180 degrees about Y every 10 seconds and keeps adding forever, so one full turn
        // takes 20 seconds.
        fbxObj.transform.DOBlendableLocalRotateBy(new Vector3(0, 180, 0), 10, RotateMode.Fast).SetEase(Ease.Linear).SetLoops(-1,LoopType.Incremental).Play();

        Camera rendercamera = transform.Find("Camera").GetComponent<Camera>();
        rendercamera.targetTexture = new RenderTexture(1334,750,24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
        renderTexture = rendercamera.targetTexture;

        onAdded.Call(this);
        yield break;
    }
    void OnDestroy()
    {
        if (fbxObj == null)
        {
            Debug.Log("[GameEntryCharacter::OnDestroy()] fbxObj == null");
            return;
        }
        fbxObj.transform.DOKill();
        onRemoved.Call(this);
    }

    static int debugMachineId = 0;
}
