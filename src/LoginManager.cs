/*
 * Handles the email login window and the Facebook login callback for a Socket.IO backend.
 * onClickLoginBtn sends USER_LOGIN, and the reply arrives in OnLoginResult. On success it stores
 * the credentials and a one-time gold and silver reward in PanelManager and shows a popup; closing
 * that popup returns to prevWnd. The static ME, set in Awake, lets other code reach the active
 * instance.
 */
using System;
using UnityEngine;
using SocketIO;

public class LoginManager : MonoBehaviour, MessageControlEvent
{
    public static LoginManager ME;
    public static string IDM_LOGIN_FAILED = "Login Failed";

    public GameObject UIManager;
    public GameObject loginSuccessPopup;
    public SocketIOComponent socketIO;
    public GameObject emailInput;
    public GameObject passwordInput;

    /// <summary>
    /// The window to return to on cancel, on escape, or after a successful login.
    /// </summary>
    WND_LIST prevWnd;
    bool isBack;

    //------------------------------------------------------------------------------------------	
    void Awake()
    {
        ME = this;
    }
    //------------------------------------------------------------------------------------------
    void OnDestroy()
    {
        socketIO.Off("B_LOGIN_RESULT", OnLoginResult);
    }

    //------------------------------------------------------------------------------------------	
    // Use this for initialization
    void Start()
    {
        socketIO.On("B_LOGIN_RESULT", OnLoginResult);       // 로그인 결과를 받는 리턴 메소드    
    }
    //------------------------------------------------------------------------------------------
    public void showWindow(WND_LIST prevWndID, bool isBackReq = false)
    {
        // After showing, the email and password fields are prefilled from the stored values, so a
        // previous login can be resent with a single press.
        gameObject.SetActive(true);

        //자동로그인
        emailInput.GetComponentInChildren<UIInput>().value = PanelManager.Instance.myEmail;
        // The prevWnd update below skips WND_Register, so cancel returns to the window that opened
        // login before registration, not to registration.
        passwordInput.GetComponentInChildren<UIInput>().value = PanelManager.Instance.myPassword;

        //회원가입창에서 넘어온 경우 이전창을 이전 이전창으로 셋팅함
        if (prevWndID != WND_LIST.WND_Register)
            prevWnd = prevWndID;
    }
    //------------------------------------------------------------------------------------------	
    void destoryWndAction(WND_LIST nextWnd, bool isBackReq = false)
    {
        UIManager.GetComponent<PanelManager>().SwitchWindow(WND_LIST.WND_Login, nextWnd, isBackReq);
        gameObject.SetActive(false);
    }
    //------------------------------------------------------------------------------------------
    public void onClickRegister()
    {
        SoundManager.ME.SND_PlayBtn();
        destoryWndAction(WND_LIST.WND_Register);
    }
    //------------------------------------------------------------------------------------------
    void OnLoginResult(SocketIOEvent evt)
    {
        // 1레벨을 이후 새로 로그인하는 유저는 1레벨 보상 결과를 누적되면 안됨으로 막음
        int nReward = 20;
        // nReward is 20 only while isUserLogin is not 1; after a first login it is 0, so logging
        // in again adds nothing. For example, a new user with 100 gold has 120 after success.
        if (PanelManager.Instance.isUserLogin == 1)
            nReward = 0;

        Debug.Log("OnLoginResult result received: " + evt.name + " " + evt.data);
        string result = Global.JsonToString(evt.data.GetField("result").ToString(), "\"");
        if (result.Equals(Global.SERVER_RESULT_FAILED))
        {
            // A failure shows an OK message box with callback ID 1002, which
            // OnClick_MessageControl receives.
            MessageControl.OnShowWindow(IDM_LOGIN_FAILED, MESSAGE_TYPE.MSG_TYPE_OK, 1002, this);
        }
        else if (result.Equals(Global.SERVER_RESULT_SUCCESS))
        {
            // Credentials are read from the input fields at reply time, not taken from the values
            // that were sent.
            PanelManager.Instance.myEmail = emailInput.GetComponentInChildren<UIInput>().value;
            PanelManager.Instance.myPassword = passwordInput.GetComponentInChildren<UIInput>().value;
            PanelManager.Instance.nGold += nReward;
            PanelManager.Instance.nSilver += nReward;
            PanelManager.Instance.isUserLogin = 1;
            // isUserLogin is set before saving so the stored player info records the login and the
            // reward together.
            PanelManager.Instance.SavePlayerInfo();

            // 로그인 성공시 보상 보여주는 팝업 띄우기
            loginSuccessPopup.SetActive(true);
        }
    }

    //------------------------------------------------------------------------------------------
    public void onClickClose_LoginSuccessPopup()
    {
        loginSuccessPopup.SetActive(false);
        destoryWndAction(prevWnd);
    }
    //------------------------------------------------------------------------------------------
    public void onClickCancel()
    {
        SoundManager.ME.SND_PlayBtn();
        
        // 취소를 누르면 이전 화면으로 돌아감                                     
        destoryWndAction(prevWnd);
    }
    //------------------------------------------------------------------------------------------
    public void onClickLoginBtn()
    {
        SoundManager.ME.SND_PlayBtn();
        
        // An empty email or password sends nothing and gives no message.
        if (emailInput.GetComponentInChildren<UIInput>().value == string.Empty)
        {
            return;
        }
        if (passwordInput.GetComponentInChildren<UIInput>().value == string.Empty)
        {
            return;
        }

        //인터페이스 설계서의 로그인 
        // 서버에 로그인 메시지를 보냄
        var data = new System.Collections.Generic.Dictionary<string, string>();
        data["u_email"] = emailInput.GetComponentInChildren<UIInput>().value;
        data["u_password"] = passwordInput.GetComponentInChildren<UIInput>().value;
        socketIO.Emit("USER_LOGIN", new JSONObject(data));
    }
    //------------------------------------------------------------------------------------------
    // 메시지 컨트롤 결과 처리 함수
    public void OnClick_MessageControl(int callbackID, int btnIndex)
    {
        // Both IDs end without further action, whichever button was pressed.
        switch (callbackID)
        {
            case 1001: // 회원가입 결과
                if (btnIndex == 0)
                {
                } else {
                }
                break;

            case 1002: // 로그인 결과
                if (btnIndex == 0)
                {
                } else {
                }
                break;
                                        
        } //  switch (callbackID)
        
    }

    //------------------------------------------------------------------------------------------
    // 페북 로그인 결과 리턴
    public void onFaceBookLoginCallback(string fbName)
    {
        // The Facebook name serves as both name and email, with an empty password and u_type 1; no
        // reply to this register request is awaited.
        var data = new System.Collections.Generic.Dictionary<string, string>();
        data["u_name"] = fbName;
        data["u_email"] = fbName;
        data["u_password"] = string.Empty;
        data["u_phonenumber"] = string.Empty;
        data["u_type"] = "1";       // 페북
        socketIO.Emit("USER_REGISTER", new JSONObject(data));

        PanelManager.Instance.myEmail = fbName;
        PanelManager.Instance.myPassword = string.Empty;
        // The 20 gold and silver bonus is granted here only when no login has been recorded yet,
        // matching the rule in OnLoginResult.
        if (PanelManager.Instance.isUserLogin == 0)
        {
            PanelManager.Instance.nGold += 20;
            PanelManager.Instance.nSilver += 20;
        }
        PanelManager.Instance.isUserLogin = 1;
        PanelManager.Instance.SavePlayerInfo();

        // Leaves the window right away, without the success popup used by email login.
        destoryWndAction(prevWnd);
    }

    //------------------------------------------------------------------------------------------
    void Update()
    {
        // The Android back key works like the cancel button.
        if (Input.GetKeyUp(KeyCode.Escape) && Application.platform == RuntimePlatform.Android)
        {
            onClickCancel();
        }
    }
    //------------------------------------------------------------------------------------------

} // class LoginManager
