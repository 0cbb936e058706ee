using System.Collections;
using UnityEngine;
using ObvaTro;
using System.IO;
using System;

/// <summary>
/// Debug helper: Backspace saves a screenshot, and an optional flag keeps the time scale at least
/// mMaxTimeScale.
/// </summary>
public class mrSc : MonoBehaviour
{
    private string mName;

    public string mSC_Folder = "_sc";

    public float mMaxTimeScale = 3.0f;

    public bool mIsTimeScale;

    //google forms form 주소
    string m_GoogleFormURL = "https://docs.google.com/forms/u/0/d/e/FORM_ID/formResponse";

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        //백스페이스 키를 누르면
        if (Input.GetKeyDown(KeyCode.Backspace))
        {
            DebugEmpty.Log("key was pressed.");
            Screenshot();
        }

        // This only raises Time.timeScale; a scale already above mMaxTimeScale is left alone. It
        // is checked every frame, so other code lowering it is overridden on the next frame.
        if (mIsTimeScale == true && Time.timeScale < mMaxTimeScale)
        {
            Time.timeScale = mMaxTimeScale;
        }
    }

    public void Screenshot()
    {
        // The folder is relative to the process working directory and is created on first capture.
        string sDir = Directory.GetCurrentDirectory() + "/" + mSC_Folder + "/";

        if (Directory.Exists(sDir) == false)
        {
            Directory.CreateDirectory(sDir);
        }

        // Year-first fields make the file names sort in capture order.
        string sDateformat = "yyyy_MM_dd_HH_mm_ss";

        mName = DateTime.Now.ToString(sDateformat);

        DebugEmpty.Log(mName);

        ScreenCapture.CaptureScreenshot(sDir + mName + "_Screenshot.png");
        DebugEmpty.Log("시작");
    }

    // 구글 폼 -----------------------------------------------------------
    //try로도 시도 해봤지만 안해도 오류가 잡히질 않아서 IEnumerator를 사용
    IEnumerator Post()
    {
        DebugEmpty.Log("Post ----------------Start");

        //Form에서 미리 지정해 놓은 field명과 필드에 보낼 입력값(Post)들을 WWWForm을 이용해 지정해 줍니다.
        WWWForm form = new WWWForm();

        //UTF-8을 지원합니다.
        form.AddField("entry." + 1331619570, "여기에 아이디");
        form.AddField("entry." + 1748977358, "여기에 닉네임");
        form.AddField("entry." + 1175907614, "여기에 영웅명");
        form.AddField("entry." + 1398221047, 10);

        //위에서 설정한 form형태에 맞게 Data를 저장해 줍니다.
        byte[] rawData = form.data;

        //설정해놓은 주소(m_GoogleFormURL)로 WWW를 통해서 접속하며, 동시에 Post(저장된 rawData)합니다.
        WWW WWW = new WWW(m_GoogleFormURL, rawData);

        //답변을 기다립니다.
        yield return WWW;

        //답변에 이상이 없다면
        if (WWW.error == null)
        {
            //설공했어요
            //success
            DebugEmpty.Log("Success");

        }
        else
        {
            //문제가 있어요
            //Problem
            DebugEmpty.Log("Error");

        }
    }

    /// <summary>
    /// Posts the fixed test entries; the result is only logged.
    /// </summary>
    public void btnGoogleForm()
    {
        //전송(Post)
        StartCoroutine(Post());
    }
}
