/*
 * Shows the first logged exception on screen. HandleException is subscribed to Unity's threaded
 * log callback from Awake until OnDestroy. It formats the first Exception's condition and stack
 * trace once and trims the text to 1024 characters. From then on, OnGUI freezes scaled time and
 * draws that text over a full-screen translucent box on every pass. Other log types pass through
 * untouched.
 */
using UnityEngine;

public class ExceptionObserver : MonoBehaviour
{
    GUIStyle currentStyle;
    int originalFontSize;
    string formattedInfo;

    /// <summary>
    /// Lets only the first exception through, so the text on screen is never replaced by later
    /// ones.
    /// </summary>
    bool isFist = true;

    /// <summary>
    /// May be invoked off the main thread. It only writes fields that OnGUI later reads.
    /// </summary>
    void HandleException(string condition, string stackTrace, LogType type)
    {
        switch (type)
        {
            case LogType.Assert:
                break;
            case LogType.Error:
                break;
            case LogType.Exception:
                if (!isFist) return;
                isFist = false;
                //もしcondition、stackTraceの文字列が、こちらのビルド端末で扱える長さを越えていた場合はエラーとなるので、
                // 抑制しておく。
                formattedInfo = string.Format("[condition]\n{0}\n\n[stackTrace]\n{1}", condition, stackTrace);
                Debug.Log(formattedInfo);
                // Trimmed after logging, so the log gets the full text and only the on-screen copy
                // is cut to 1024 characters.
                formattedInfo = (null != formattedInfo && formattedInfo.Length > 1024) ? formattedInfo.Substring(0, 1024) : formattedInfo;
                break;
            case LogType.Log:
                break;
            case LogType.Warning:
                break;
            default:
                break;
        }
    }
        
    public void Awake()
    {
        Application.logMessageReceivedThreaded += HandleException;
    }

    public void OnDestroy()
    {
        Application.logMessageReceivedThreaded -= HandleException;
    }

    private void OnGUI()
    {
        if (null != formattedInfo)
        {
            // Freezes scaled time so the game stops behind the error screen; set here, on the
            // main thread.
            Time.timeScale = 0;

            // The style and the skin's original font size are captured once, on the first draw.
            if (null == currentStyle)
            {
                currentStyle = new GUIStyle(GUI.skin.box);
                currentStyle.normal.background = Util.NewTransparentTexture2D(2, 2, 200);
                originalFontSize = GUI.skin.label.fontSize;
            }

            GUIStyle label = GUI.skin.label;

            // Font size scales with screen width: 1920 px gives ceil(38.4) = 39.
            int fontSize = Mathf.CeilToInt(Screen.width * 0.02f);
            GUI.skin.button.fontSize = fontSize;
            GUI.skin.box.fontSize = fontSize;
            label.fontSize = fontSize;

            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, currentStyle);
            GUI.Label(new Rect(0, 0, Screen.width, Screen.height), formattedInfo);

            // Puts the shared skin's font sizes back to the value captured on the first draw, so
            // other GUI code is not left with the enlarged size.
            GUI.skin.button.fontSize = GUI.skin.box.fontSize = label.fontSize = originalFontSize;
        }
    }
}
