/*
 * Runs the shop panel. showWindow records which panel opened the shop, and the back button or the
 * Android back key returns there through PanelManager.SwitchWindow, then hides the shop.
 */
using UnityEngine;

public class ShopPanelManager : MonoBehaviour
{
    public GameObject UIManager;

    WND_LIST prevWnd;
    bool isBack;

    //------------------------------------------------------------------------------------------
    public void showWindow(WND_LIST prevWndID, bool isBackReq = false)
    {
        // The panel that opened the shop is remembered here as the target for back.
        prevWnd = prevWndID;
        isBack = isBackReq;

        gameObject.SetActive(true);
    }
    //------------------------------------------------------------------------------------------	
    void destoryWndAction(WND_LIST nextWnd, bool isBackReq = false)
    {
        UIManager.GetComponent<PanelManager>().SwitchWindow(WND_LIST.WND_SHOP, nextWnd, isBackReq);
        gameObject.SetActive(false);
    }
    //------------------------------------------------------------------------------------------
    // 이전 화면으로 돌아감
    public void onClickBackBtn()
    {
        SoundManager.ME.SND_PlayBtn();

        // If showWindow was never called, prevWnd holds WND_LIST's default value.
        destoryWndAction(prevWnd);
    }
    //------------------------------------------------------------------------------------------
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && Application.platform == RuntimePlatform.Android)
        {
            onClickBackBtn();
        }
    }
    //------------------------------------------------------------------------------------------

} // class ShopPanelManager
