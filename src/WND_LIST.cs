// The windows PanelManager.SwitchWindow opens
public enum WND_LIST
{
    WND_Loading,
    WND_StartUp,
    WND_MainGame,
    WND_SHOP,
    WND_LeaderBoard,
    WND_Login,
    WND_Register,
} // enum WND_LIST
