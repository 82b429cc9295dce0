/*
 * Debug viewer that collects every child Animator when it starts and, for NPCs, recolors child
 * materials to Color00. It draws a slider whose value from 0 to 1 is applied on every GUI pass to
 * seek all the animators to that normalized point of their idle state.
 */
using UnityEngine;

public class ScreenshotMain : MonoBehaviour
{
    public float mAnimFrame;

    Animator[] mAnimatorList;

    public bool         mNPC;

    void Start()
    {
        mAnimatorList = GetComponentsInChildren<Animator>();
        foreach (var av in mAnimatorList)
        {
            Debug.Log(av);
        }

        if(mNPC)
        {
            foreach (var item in GetComponentsInChildren<MaterialChanger>())
            {
                item.ChangeMaterial(eMachineColor.Color00);
            }
        }

    }

    private void OnGUI()
    {
        GUIStyle style = GUI.skin.box;

        var fontSize = MySetting.OnGUIFontSize;

        GUI.skin.label.fontSize = fontSize;
        GUI.skin.button.fontSize = fontSize;
        style.fontSize = fontSize;

        // The slider spans a quarter of the screen width, and its value is printed with six
        // decimals below it.
        mAnimFrame = GUILayout.HorizontalSlider(mAnimFrame, 0.0f, 1.0f, GUILayout.Width(Screen.width * 0.25f));

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label(mAnimFrame.ToString("0.000000"));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        foreach (var anim in mAnimatorList)
        {
            anim.Play("idle", -1, mAnimFrame);
        }
    }
}
