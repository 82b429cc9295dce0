/*
 * On Android, pressing Escape, which Unity reports for the back button, shows the quit popup. Its
 * two public handlers are for the popup's buttons: one quits the application and the other hides
 * the popup again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using MonobitEngine;

public class UIPopupController : UnityEngine.MonoBehaviour
{
    [SerializeField]
    GameObject popupRoot;
    

    // Use this for initialization
    void Start()
    {
        
    }
    
    // Update is called once per frame
    void Update()
    {
        // On every other platform Update does nothing, so Escape never opens the popup there.
        if(Application.platform == RuntimePlatform.Android)
        {
            if ( Input.GetKeyDown(KeyCode.Escape) )
            {
                // Pressing again while the popup is already open only sets it active again.
                ShowPopup(true);
            }
        }
    }

    void ShowPopup( bool i_Show )
    {
        popupRoot.SetActive( i_Show );
    }

    public void OnTouch_Quit(  )
    {
        // Application.Quit has no effect in the Unity editor.
        Application.Quit();
    }
    
    public void OnTouch_Cancel()
    {
        ShowPopup(false);
    }
}
