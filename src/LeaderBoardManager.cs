/*
 * Runs the leaderboard window over a Socket.IO connection: it sends score and winner requests and
 * fills NGUI labels from the replies. Listeners for the four reply events are added in Start and
 * removed in OnDestroy. Scores are fetched three at a time as a range from nStartNum to nEndNum.
 * The tab choice in nScoreType decides whether the total or the weekly request is sent, and the
 * score reply handlers store c_total in nTotal so the next button knows when to stop. Replies
 * arrive asynchronously, so labels change whenever the server answers, not when a button is
 * pressed.
 */
using System;
using System.Collections.Generic;
using Tool.TransformUtil;
using UnityEngine;
using SocketIO;

public class LeaderBoardManager : MonoBehaviour
{
    public GameObject UIManager;
    public SocketIOComponent socketIO;
    public GameObject FirstPhotoObj;
    public GameObject[] TotalWiners;
    public GameObject[] WeekWiners;
    public GameObject[] TotalItems;
    public GameObject[] WeekItems;

    /// <summary>
    /// 0 asks for total scores, 1 for weekly scores; any other value sends no score request at all.
    /// </summary>
    private int nScoreType = 0;
    /// <summary>
    /// nStartNum and nEndNum bound the current page of three entries; the reply handlers also use
    /// nStartNum to number the rows.
    /// </summary>
    private int nStartNum = 0;
    private int nEndNum = 3;
    /// <summary>
    /// Total entry count from the last score reply; until one arrives it is 0 and the next button
    /// does nothing.
    /// </summary>
    private int nTotal = 0;

    WND_LIST prevWnd;
    bool isBack;

    //------------------------------------------------------------------------------------------
    void OnDestroy()
    {
        socketIO.Off("B_GET_TOTAL_RESULT", OnTotalScoreResult);
        socketIO.Off("B_GET_WEEK_RESULT", OnWeekScoreResult);
        socketIO.Off("B_GET_TOTAL_WINNERS", OnTotalWinnersResult);
        socketIO.Off("B_GET_WEEK_WINNERS", OnWeekWinnersResult);
    }
    //------------------------------------------------------------------------------------------	
    // Use this for initialization
    void Start()
    {
        socketIO.On("B_GET_TOTAL_RESULT", OnTotalScoreResult);
        socketIO.On("B_GET_WEEK_RESULT", OnWeekScoreResult);
        socketIO.On("B_GET_TOTAL_WINNERS", OnTotalWinnersResult);
        socketIO.On("B_GET_WEEK_WINNERS", OnWeekWinnersResult);
    }
    //------------------------------------------------------------------------------------------
    public void showWindow(WND_LIST prevWndID, bool isBackReq = false)
    {
        // Remembered so the back button and the Android escape key return to the window that
        // opened this one.
        prevWnd = prevWndID;
        isBack = isBackReq;

        gameObject.SetActive(true);

        // Opening always restarts at the first page, entries 0 to 3, for whichever tab was last
        // selected.
        nStartNum = 0;
        nEndNum = 3;

        onSendScoreRequest(nStartNum, nEndNum);     // 점수 요청
        onSendWinnerRequest();                      // 1등 사진 요청
    }
    //------------------------------------------------------------------------------------------	
    void destoryWndAction(WND_LIST nextWnd, bool isBackReq = false)
    {
        // PanelManager is told before this object is disabled, passing WND_LeaderBoard as the
        // window being left.
        UIManager.GetComponent<PanelManager>().SwitchWindow(WND_LIST.WND_LeaderBoard, nextWnd, isBackReq);
        gameObject.SetActive(false);
    }
    //------------------------------------------------------------------------------------------
    public void onClickBackBtn()
    {
        SoundManager.ME.SND_PlayBtn();

        destoryWndAction(prevWnd);
    }
    //------------------------------------------------------------------------------------------
    public void onChangeTab(GameObject obj)
    {
        SoundManager.ME.SND_PlayBtn();
        Debug.Log(obj.name + ":" + obj.GetComponent<UIToggle>().value);

        // A toggle whose value is true selects total scores, false selects weekly ones; the page
        // resets, but winner photos are not asked for again.
        nScoreType = obj.GetComponent<UIToggle>().value ? 0 : 1;
        nStartNum = 0;
        nEndNum = 3;
        onSendScoreRequest(nStartNum, nEndNum);
    }
    //---------------------------------------------------------------------------------------------
    // 1, 2 등 사진 요청
    void onSendWinnerRequest()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        // Total and weekly winners are requested together; their replies fill TotalWiners and
        // WeekWiners separately.
        data["c_type"] = "0";                               // 0: total & 1: week
        socketIO.Emit("USER_GET_TOTAL_WINNERS", new JSONObject(data));

        data["c_type"] = "1";                               // 0: total & 1: week
        socketIO.Emit("USER_GET_WEEK_WINNERS", new JSONObject(data));
    }
    //---------------------------------------------------------------------------------------------
    // 서버에 점수를 요청하는 함수
    void onSendScoreRequest(int start, int end)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        // Both bounds are sent as strings; for the first page c_from is "0" and c_to is "3".
        data["c_from"] = string.Empty + start;                               
        data["c_to"] = string.Empty + end;                               

        if (nScoreType == 0)
        {
            socketIO.Emit("USER_GET_TOTAL", new JSONObject(data));
        }
        else if (nScoreType == 1)
        {
            socketIO.Emit("USER_GET_WEEK", new JSONObject(data));
        }
    }
    //---------------------------------------------------------------------------------------------
    public void onClickNextBtn()
    {
        SoundManager.ME.SND_PlayBtn();
        // Moves forward one page of three while the current end is below the total. With nTotal 7
        // the pages go 0-3, 3-6, 6-9, and then 9 is not below 7 so it stops.
        if (nEndNum < nTotal)
        {
            nStartNum = nEndNum;
            nEndNum += 3;

            onSendScoreRequest(nStartNum, nEndNum);
        }
    }
    //---------------------------------------------------------------------------------------------
    public void onClickPrevBtn()
    {
        SoundManager.ME.SND_PlayBtn();
        // Moves back one page only if that keeps the start at zero or above; from start 6 the
        // range becomes 3 to 6, while from start 0 nothing is sent.
        if (nStartNum - 3 >= 0)
        {
            nEndNum = nStartNum;
            nStartNum -= 3;
            onSendScoreRequest(nStartNum, nEndNum);
        }
    }
    //---------------------------------------------------------------------------------------------
    // 1,2,3 등 사진들 별명 표시
    void OnTotalWinnersResult(SocketIOEvent evt)
    {
        Debug.Log("OnTotalWinnersResult result received: " + evt.name + " " + evt.data);

        // JsonToString splits the raw field text at double quotes and keeps the second piece, so a
        // field printed as "success" yields success.
        string result = Global.JsonToString(evt.data.GetField("result").ToString(), "\"");
        // A failed reply changes nothing on screen.
        if (result.Equals(Global.SERVER_RESULT_FAILED))
        {
        }
        else if (result.Equals(Global.SERVER_RESULT_SUCCESS))
        {
            // c_cnt sets how many entries of c_scores are read, and each one fills the winner slot
            // with the same index.
            int cnt = int.Parse(Global.JsonToString(evt.data.GetField("c_cnt").ToString(), "\""));

            JSONObject jscores = evt.data.GetField("c_scores");
            for (int i = 0; i < cnt; i++)
            {
                JSONObject jscore = jscores[i];
                string name = Global.JsonToString(jscore.GetField("u_name").ToString(), "\"");
                string score = Global.JsonToString(jscore.GetField("score").ToString(), "\"");

                TransformUtils.GetChild<UILabel>(TotalWiners[i].transform, "name/nameLB").text = name;
                TransformUtils.GetChild<UILabel>(TotalWiners[i].transform, "name/scoreLB").text = score + "   pts";
                // Only the first entry's name is also copied onto the winner photo's label.
                if (i == 0) //first place photo
                    TransformUtils.GetChild<UILabel>(FirstPhotoObj.transform, "WinnerMark/NameLB").text = name;
            }
        }
    }
    /// <summary>
    /// Same as the total winners handler, but fills WeekWiners and never touches the photo label.
    /// </summary>
    void OnWeekWinnersResult(SocketIOEvent evt)
    {
        Debug.Log("leaderboard OnWeekWinnersResult result received: " + evt.name + " " + evt.data);

        string result = Global.JsonToString(evt.data.GetField("result").ToString(), "\"");
        if (result.Equals(Global.SERVER_RESULT_FAILED))
        {
        }
        else if (result.Equals(Global.SERVER_RESULT_SUCCESS))
        {
            int cnt = int.Parse(Global.JsonToString(evt.data.GetField("c_cnt").ToString(), "\""));

            JSONObject jscores = evt.data.GetField("c_scores");
            for (int i = 0; i < cnt; i++)
            {
                JSONObject jscore = jscores[i];
                string name = Global.JsonToString(jscore.GetField("u_name").ToString(), "\"");
                string score = Global.JsonToString(jscore.GetField("score").ToString(), "\"");

                TransformUtils.GetChild<UILabel>(WeekWiners[i].transform, "name/nameLB").text = name;
                TransformUtils.GetChild<UILabel>(WeekWiners[i].transform, "name/scoreLB").text = score + "   pts";
            }
        }
    }
    //---------------------------------------------------------------------------------------------
    // 일반 리더보드 점수 표시
    void OnTotalScoreResult(SocketIOEvent evt)
    {
        Debug.Log("OnTotalScoreResult result received: " + evt.name + " " + evt.data);

        string result = Global.JsonToString(evt.data.GetField("result").ToString(), "\"");
        if (result.Equals(Global.SERVER_RESULT_FAILED))
        {
        }
        else if (result.Equals(Global.SERVER_RESULT_SUCCESS))
        {
            int cnt = int.Parse(Global.JsonToString(evt.data.GetField("c_cnt").ToString(), "\""));
            // nTotal is refreshed on every score reply, so the next button's limit follows
            // whichever tab answered last.
            nTotal = int.Parse(Global.JsonToString(evt.data.GetField("c_total").ToString(), "\""));

            // All three rows are blanked first so that a short last page, say one entry, does not
            // leave names from the previous page in rows two and three.
            for (int i = 0; i < 3; i++)
            {
                TransformUtils.GetChild<UILabel>(TotalItems[i].transform, "NameLB").text = string.Empty;
                TransformUtils.GetChild<UILabel>(TotalItems[i].transform, "ScoreLB").text = string.Empty;
                TransformUtils.GetChild<UILabel>(TotalItems[i].transform, "No").text = string.Empty;
            }

            JSONObject jscores = evt.data.GetField("c_scores");
            for (int i = 0; i < cnt; i++)
            {
                JSONObject jscore = jscores[i];
                string name = Global.JsonToString(jscore.GetField("u_name").ToString(), "\"");
                string score = Global.JsonToString(jscore.GetField("score").ToString(), "\"");

                TransformUtils.GetChild<UILabel>(TotalItems[i].transform, "NameLB").text = name;
                TransformUtils.GetChild<UILabel>(TotalItems[i].transform, "ScoreLB").text = score;
                // Rank numbers are counted from nStartNum at the time the reply arrives; with
                // nStartNum 3 the rows show 4, 5 and 6.
                TransformUtils.GetChild<UILabel>(TotalItems[i].transform, "No").text = string.Empty + (nStartNum + 1 + i);
            }
        }
    }
    //---------------------------------------------------------------------------------------------
    // 주간 리더보드 점수 표시
    void OnWeekScoreResult(SocketIOEvent evt)
    {
        // Mirrors the total scores handler for WeekItems, including the blanking of all three rows
        // and the nTotal update.
        Debug.Log("OnWeekScoreResult result received: " + evt.name + " " + evt.data);

        string result = Global.JsonToString(evt.data.GetField("result").ToString(), "\"");
        if (result.Equals(Global.SERVER_RESULT_FAILED))
        {
        }
        else if (result.Equals(Global.SERVER_RESULT_SUCCESS))
        {
            int cnt = int.Parse(Global.JsonToString(evt.data.GetField("c_cnt").ToString(), "\""));
            nTotal = int.Parse(Global.JsonToString(evt.data.GetField("c_total").ToString(), "\""));

            for (int i = 0; i < 3; i++)
            {
                TransformUtils.GetChild<UILabel>(WeekItems[i].transform, "NameLB").text = string.Empty;
                TransformUtils.GetChild<UILabel>(WeekItems[i].transform, "ScoreLB").text = string.Empty;
                TransformUtils.GetChild<UILabel>(WeekItems[i].transform, "No").text = string.Empty;
            }

            JSONObject jscores = evt.data.GetField("c_scores");
            for (int i = 0; i < cnt; i++)
            {
                JSONObject jscore = jscores[i];
                string name = Global.JsonToString(jscore.GetField("u_name").ToString(), "\"");
                string score = Global.JsonToString(jscore.GetField("score").ToString(), "\"");

                TransformUtils.GetChild<UILabel>(WeekItems[i].transform, "NameLB").text = name;
                TransformUtils.GetChild<UILabel>(WeekItems[i].transform, "ScoreLB").text = score;
                TransformUtils.GetChild<UILabel>(WeekItems[i].transform, "No").text = string.Empty + (nStartNum + 1 + i);
            }
        }
    }
    //---------------------------------------------------------------------------------------------
    // Update is called once per frame
    void Update()
    {
        // On Android the hardware back key, reported as Escape, acts like the back button.
        if (Input.GetKeyUp(KeyCode.Escape) && Application.platform == RuntimePlatform.Android)
        {
            onClickBackBtn();
        }
    }
    //---------------------------------------------------------------------------------------------
} // class LeaderBoardManager
