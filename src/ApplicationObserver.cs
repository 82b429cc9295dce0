/*
 * Tracks whether the app is leaving the foreground. Quitting, losing focus or pausing sets
 * isEndProcessing through EndProcess. Regaining focus or resuming clears it again.
 */
using MonobitEngine;
using UnityEngine;


public class ApplicationObserver : MonobitEngine.MonoBehaviour
{
    private bool isEndProcessing;


    /// <summary>
    /// Acts only on the first end event of a cycle. Further quit, blur or pause events while the
    /// flag is already set change nothing.
    /// </summary>
    private void EndProcess()
    {
        if (!isEndProcessing)
        {
            isEndProcessing = true;
        }
    }

    private void OnApplicationQuit()
    {
        EndProcess();
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        Debug.Log("OnApplicationFocus " + hasFocus);
        if (hasFocus)
        {
            isEndProcessing = false;
        }
        else
        {
            EndProcess();
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("OnApplicationPause " + pauseStatus);

        if (pauseStatus)
        {
            EndProcess();
        }
        else
        {
            isEndProcessing = false;
        }
    }
}
