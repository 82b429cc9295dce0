/*
 * Gives scenes that show a game entry character a shared position constant and a routine that
 * adjusts a character model for display.
 */
using UnityEngine;

public class PlayerAndGameEntrySceneBase : MonobitEngine.MonoBehaviour
{
    protected readonly Vector3 ModelSelectCharaPos = new Vector3(47.5f, 127f, 0f);

    /// <summary>
    /// Each adjustment runs only if its target is present: a BugFixWW is disabled, a BugFixTNK gets
    /// a z offset of 3, and a child named "headlight" is hidden.
    /// </summary>
    protected void AdjustGameEntryCharacter(GameEntryCharacter inChara)
    {
        var bugFixWW = inChara.transform.GetComponentInChildren<BugFixWW>();
        if (bugFixWW)
        {
            bugFixWW.enabled = false;
        }

        var bugFixTNK = inChara.transform.GetComponentInChildren<BugFixTNK>();
        if (bugFixTNK)
        {
            bugFixTNK.zOffset = 3f;
        }

        var headLight = inChara.gameObject.FindGameObjectInChildren("headlight", true);
        if (headLight)
        {
            headLight.gameObject.SetActive(false);
        }
    }
}
