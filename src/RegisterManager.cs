/*
 * Runs the registration panel. On Start it subscribes to B_REGISTER_RESULT on the shared socket,
 * and it unsubscribes in OnDestroy. The register button sends USER_REGISTER with name, email,
 * password, phone and type "0". The result handler either shows a failure message or stores the
 * email and password in PanelManager, saves them and switches to the login panel. Cancel and the
 * Android back key also switch to login.
 */
using UnityEngine;
using SocketIO;

public class RegisterManager : MonoBehaviour
{
    /// <summary>
    /// This is the message text shown in the OK window when the server reports failure.
    /// </summary>
    public static string IDM_REGISTER_FAILED = "Register Failed";

    public GameObject UIManager;
    public SocketIOComponent socketIO;
    public GameObject nameInput;
    public GameObject emailInput;
    public GameObject passwordInput;
    public GameObject phoneInput;

    //------------------------------------------------------------------------------------------
    void OnDestroy()
    {
        // The handler removed here is the same one added in Start, so a destroyed panel no longer
        // receives results.
        socketIO.Off("B_REGISTER_RESULT", OnRegisterResult);
    }
    //------------------------------------------------------------------------------------------	
    // Use this for initialization
    void Start()
    {
        socketIO.On("B_REGISTER_RESULT", OnRegisterResult);     // 회원가입 결과를 받는 리턴 메소드
    }
    //------------------------------------------------------------------------------------------
    public void showWindow(WND_LIST prevWndID, bool isBackReq = false)
    {
        // The previous-window ID and back flag are ignored; the panel just shows itself.
        gameObject.SetActive(true);
    }
    //------------------------------------------------------------------------------------------	
    void destoryWndAction(WND_LIST nextWnd, bool isBackReq = false)
    {
        // PanelManager is asked to switch from register to the next panel, and then this panel
        // hides itself.
        UIManager.GetComponent<PanelManager>().SwitchWindow(WND_LIST.WND_Register, nextWnd, isBackReq);
        gameObject.SetActive(false);
    }
    //------------------------------------------------------------------------------------------
    public void onClickRegisterBtn()
    {
        SoundManager.ME.SND_PlayBtn();

        // An empty email or password returns silently, after the click sound, without any message.
        // Name and phone may be empty.
        if (emailInput.GetComponentInChildren<UIInput>().value == string.Empty)
        {
            return;
        }
        if (passwordInput.GetComponentInChildren<UIInput>().value == string.Empty)
        {
            return;
        }

        // 서버에 회원가입 메시지를 보냄
        var data = new System.Collections.Generic.Dictionary<string, string>();
        // GetComponentInChildren also finds a UIInput on the object itself, which is where Scene
        // puts it.
        data["u_name"] = nameInput.GetComponentInChildren<UIInput>().value;
        data["u_email"] = emailInput.GetComponentInChildren<UIInput>().value;
        data["u_password"] = passwordInput.GetComponentInChildren<UIInput>().value;
        data["u_phonenumber"] = phoneInput.GetComponentInChildren<UIInput>().value;
        data["u_type"] = "0";       // 일반
        socketIO.Emit("USER_REGISTER", new JSONObject(data));
    }
    //------------------------------------------------------------------------------------------
    void OnRegisterResult(SocketIOEvent evt)
    {
        Debug.Log("OnRegisterResult result received: " + evt.name + " " + evt.data);
        // The result field is turned into text and compared with the two server constants. Any
        // other value does nothing.
        string result = Global.JsonToString(evt.data.GetField("result").ToString(), "\"");
        if (result.Equals(Global.SERVER_RESULT_FAILED))
        {
            // With ID 1001, the OK click is handled by LoginManager.ME, not by this panel.
            MessageControl.OnShowWindow(IDM_REGISTER_FAILED, MESSAGE_TYPE.MSG_TYPE_OK, 1001, LoginManager.ME);
        }
        else if (result.Equals(Global.SERVER_RESULT_SUCCESS))
        {
            // The inputs are read again when the reply arrives. Edits made between sending and the
            // reply are what get stored.
            PanelManager.Instance.myEmail = emailInput.GetComponentInChildren<UIInput>().value;
            PanelManager.Instance.myPassword = passwordInput.GetComponentInChildren<UIInput>().value;
            PanelManager.Instance.SavePlayerInfo();

            // 로그인창에 이메일과 비밀번호를 채움
            destoryWndAction(WND_LIST.WND_Login);
        }
    }
    //------------------------------------------------------------------------------------------
    public void onClickCancel()
    {
        SoundManager.ME.SND_PlayBtn();

        destoryWndAction(WND_LIST.WND_Login);
    }
    //------------------------------------------------------------------------------------------
    void Update()
    {
        // The Escape check only acts on Android.
        if (Input.GetKeyUp(KeyCode.Escape) && Application.platform == RuntimePlatform.Android)
        {
            onClickCancel();
        }
    }
    //------------------------------------------------------------------------------------------

} // class RegisterManager
