/*
 * Shows a loading bar that fills over time, then hands control to the startup window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingPanelManager : MonoBehaviour
{
    public GameObject UIManager;
    public GameObject LoadingBar;

    // Use this for initialization
    void Start()
    {
        // The bar starts empty before the coroutine begins filling it.
        LoadingBar.GetComponent<UISlider>().value = 0;
        StartCoroutine(loadingProcess());
    }
    //------------------------------------------------------------------------------------------
    public void showWindow(WND_LIST prevWndID, bool isBackReq = false)
    {
        gameObject.SetActive(true);
    }
    //------------------------------------------------------------------------------------------	
    void destoryWndAction(WND_LIST nextWnd, bool isBackReq = false)
    {
        UIManager.GetComponent<PanelManager>().SwitchWindow(WND_LIST.WND_Loading, nextWnd, isBackReq);
        gameObject.SetActive(false);
    }
    //------------------------------------------------------------------------------------------
    IEnumerator loadingProcess()
    {
        float proc = 0.0f;
        while (proc < 1.0f)
        {
            // Each step adds 0.01 and waits 0.01 seconds, so about a hundred steps fill the bar;
            // each wait lasts at least one frame, so at low frame rates it takes longer.
            proc += 0.01f;
            LoadingBar.GetComponent<UISlider>().value = proc;
            yield return new WaitForSeconds(0.01f);
        }

        // 프로그래스바가 끝나면 로그인창으로 넘어가기
        yield return new WaitForSeconds(0.5f);
        // After a half-second pause, switches to WND_StartUp and disables itself.
        destoryWndAction(WND_LIST.WND_StartUp);
    }

} // class LoadingPanelManager
