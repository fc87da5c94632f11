/*
 * Runs the start panel. Each game button records the game type in PanelManager.Instance, together
 * with whether saved game data exists for that mode's slot, and then switches to the main game
 * panel. On Android, the back key quits the app.
 */
using UnityEngine;

public class StartupPanelManager : MonoBehaviour
{
    public GameObject UIManager;

    //------------------------------------------------------------------------------------------
    public void showWindow(WND_LIST prevWndID, bool isBackReq = false)
    {
        // The arguments are ignored; the panel just shows itself.
        gameObject.SetActive(true);
    }
    //------------------------------------------------------------------------------------------	
    void destoryWndAction(WND_LIST nextWnd, bool isBackReq = false)
    {
        UIManager.GetComponent<PanelManager>().SwitchWindow(WND_LIST.WND_StartUp, nextWnd, isBackReq);
        gameObject.SetActive(false);
    }
    //------------------------------------------------------------------------------------------
    // 일반 게임 시작, 저장된 게임이 있으면 이어서 하기
    public void onClickNormalGame()
    {
        SoundManager.ME.SND_PlayBtn();

        PanelManager.Instance.gameType = Global.GAME_TYPE_NORMAL;
        // Both values are set before the switch, so they are already in place when the main game
        // panel is opened.
        PanelManager.Instance.isStartfromHistory = PanelManager.Instance.IsExistKifuData(Global.GAME_SLOT_NORMAL);
        destoryWndAction(WND_LIST.WND_MainGame);
    }
    //------------------------------------------------------------------------------------------
    // 도전 게임 시작, 저장된 게임이 있으면 이어서 하기
    public void onClickChallengeGame()
    {
        SoundManager.ME.SND_PlayBtn();

        PanelManager.Instance.gameType = Global.GAME_TYPE_CHALLENGE;
        PanelManager.Instance.isStartfromHistory = PanelManager.Instance.IsExistKifuData(Global.GAME_SLOT_CHALLENGE);
        destoryWndAction(WND_LIST.WND_MainGame);
    }
    //------------------------------------------------------------------------------------------
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && Application.platform == RuntimePlatform.Android)
        {
            // On Android, pressing back on the start screen quits the application.
            Application.Quit();
        }
    }
    //------------------------------------------------------------------------------------------

} // class StartupPanelManager
