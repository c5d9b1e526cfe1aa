using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Library.Common;

/** @brief 팝업 관련 행위를 하는 클래스
  */
[AddComponentMenu("Scripts/Behaviour/Common/cPopup")]
public class cPopup : cActor
{
    private static readonly float DEFAULT_HEIGHT = 280; ///< 팝업 높이 (기본값)
    public static readonly float MIN_HEIGHT = 500; ///< 팝업 높이 (최소값)
    private static readonly float MAX_HEIGHT = 1000; ///< 팝업 높이 (최대값)
    private static readonly int MIN_COLSPAN = 8; ///< 팝업 행간 계산용 (최소값)
    private static readonly int MAX_COLSPAN = 24; ///< 팝업 행간 계산용 (최대값)
    private static readonly string LINE_END_ESCAPE_SEQUENCE = "\x0a"; ///< Line ending escape sequences in Unity

    /// 팝업 구성 요소 정보 기본 클래스
    [Serializable]
    private class cInfoBase
    {
        [SerializeField] GameObject m_Data = null; ///< 구성 요소 객체
        [SerializeField] bool m_Enabled = true; ///< 활성화 여부

        /// <summary>
        /// Setting Enabled immediately shows or hides the GameObject.
        /// </summary>
        public bool Enabled { get { return m_Enabled; } set { m_Enabled = value; SwitchEnabled(); } } ///< 활성화 여부 Get/Set 함수
        public GameObject Data { get { return m_Data; } } ///< 구성 요소 객체 Get 함수

        public T GetComponent<T>() where T : class
        {
            return m_Data ? m_Data.GetComponent<T>() : null;
        }

        public T GetComponentInChildren<T>() where T : class
        {
            return m_Data ? m_Data.GetComponentInChildren<T>() : null;
        }

        public T[] GetComponentsInChildren<T>() where T : class
        {
            return m_Data ? m_Data.GetComponentsInChildren<T>() : null;
        }

        /// 활성화 여부를 객체에 반영
        public void SwitchEnabled()
        {
            // SetActive is called only on a real change.
            if (m_Data && m_Data.activeSelf != m_Enabled)
            {
                m_Data.SetActive(m_Enabled);
            }
        }
    }

    /// 한 줄 텍스트 정보 클래스
    [Serializable]
    private class cSinglelineInfo : cInfoBase
    {
        [SerializeField] string m_Text = string.Empty; ///< 텍스트

        public string Text { get { return m_Text; } } ///< 텍스트 Get 함수
    }

    /// 여러 줄 텍스트 정보 클래스
    [Serializable]
    private sealed class cMultilineInfo : cInfoBase
    {
        [Multiline] [SerializeField] string m_Text = string.Empty; ///< 텍스트

        public string Text { get { return m_Text; } } ///< 텍스트 Get 함수
    }

    /// 버튼 정보 클래스
    [Serializable]
    private sealed class cButtonInfo : cSinglelineInfo
    {
        [SerializeField] cText m_ButtonObj = null; ///< 버튼 텍스트 객체
        [SerializeField] UnityEvent m_OnClick = null; ///< 버튼 클릭 이벤트

        public cText ButtonObj { get { return m_ButtonObj; } } ///< 버튼 텍스트 객체 Get 함수
        public UnityEvent OnClick { get { return m_OnClick; } } ///< 버튼 클릭 이벤트 Get 함수
    }
    
    /** @brief 팝업 액션 타입
      * @attention
      */
    public enum eActionEventType
    {
        Open,   ///< 팝업 생성 시 (open 애니메이션 처리 전)
        Opened, ///< 팝업 생성 시 (open 애니메이션 처리 후)
        Close,  ///< 팝업 종료 시 (close 애니메이션 처리 전)
        Closed  ///< 팝업 종료 시 (close 애니메이션 처리 후)
    }

    /** @brief 팝업 버튼 종류
      * @attention
      */
    private enum eLeftRight
    {
        Left,   ///< 왼쪽
        Right,   ///< 오른쪽
        Close,   ///< 닫기
    }

    /** @brief 팝업 레벨 종류
    * @attention
    */
    public enum eLevel
    {
        Normal,   ///< 일반 팝업
        Error,   ///< 에러 팝업
        Error_L2,
    }

    /** @brief 팝업 Pop 애니메이션 종류
    */
    public enum ePopType
    {
        [LabeledEnum("SCALE_FADE")] ScaleFade,
        [LabeledEnum("MOMENT")] Moment,
        [LabeledEnum("SCALE_TV")] ScaleTV,
        [LabeledEnum("SOFT_SCALE_FADE")] SoftScaleFade,
    }

    [SerializeField] RectTransform m_Frame = null; ///< 프레임 객체
    [SerializeField] [Space(20)] cSinglelineInfo m_Caption = null; ///< 캡션 정보
    [SerializeField] cMultilineInfo m_Message = null; ///< 본문 정보
    [SerializeField] cButtonInfo m_LeftButton = null; ///< 왼쪽 버튼 정보
    [SerializeField] cButtonInfo m_RightButton = null; ///< 오른쪽 버튼 정보
    [SerializeField] cButtonInfo m_CloseButton = null; ///< 닫기 버튼 정보
    
    [SerializeField] float m_FrameHeight = DEFAULT_HEIGHT; ///< 팝업 프레임 높이
    [SerializeField] bool m_AutoClose = true; ///< 버튼 클릭 시 자동으로 팝업이 닫힐지에 대한 여부 (true 면 자동으로 닫힘)
    [SerializeField] bool m_AutoDestroy = true; ///< 팝업이 닫힐 때 자동으로 객체 삭제할 것인지에 대한 여부 (true 면 자동으로 삭제됨)
    
    bool m_bOpen = false; ///< 팝업이 오픈된 상태인지에 대한 여부
    eLeftRight m_ClickType; ///< 팝업 버튼의 종류
    bool m_VisibleLeftButton = true; ///<  왼쪽 버튼의 유효성 여부
    bool m_VisibleRightButton = true; ///< 오른쪽 버튼의 유효성 여부
    bool m_VisibleCloseButton = true; ///< 닫기 버튼의 유효성 여부
    /// <summary>
    /// Indexed by (int)eActionEventType, so the enum values must stay contiguous from 0. The slots
    /// stay null until Awake fills them.
    /// </summary>
    UnityEvent[] m_ActionEvent = new UnityEvent[Enum.GetNames(typeof(eActionEventType)).Length]; ///< 팝업 액션 type에 대한 event vector 배열
    
    public bool IsAutoClose { get { return m_AutoClose; } set { m_AutoClose = value; } } ///< 버튼 클릭 시 팝업 자동 닫힘 여부 Get/Set 함수
    public bool IsAutoDestroy { set { m_AutoDestroy = value; } } ///< 팝업 시 팝업 자체 Destory 여부 Set 함수
    public bool IsOpen { get { return m_bOpen; } } //< 팝업 오픈 여부 Get 함수
    public ePopType PopType { private get; set; } ///< 팝업 Pop Animation Get/Set 함수
    public bool IsManualHeightChange { private get; set; } ///< 팝업 창 높이 수동 설정 여부
    public eLevel Level { get; set; }
    public bool AutoClickSound = true;
    public int UniqueID { private get; set; }
    public bool DisableClosedOfInit { get; set; }

#region Behaviour Functions
    protected override void Awake()
    {
        base.Awake();

        // Clears every listener on the three Button components, including ones set in the
        // inspector. Listeners added later through SetLeftButtonClickEvent and
        // SetRightButtonClickEvent survive.
        ResetClickEventListener();
            
        // 액션 타입 event vector 배열 정의
        if (m_ActionEvent != null)
        {
            // Before Awake runs, every slot is null, so AddActionEvent and SetActionEvent calls
            // made then are dropped without error.
            foreach (eActionEventType e in Enum.GetValues(typeof(eActionEventType)))
            {
                m_ActionEvent[(int)e] = new UnityEvent();
            }
        }

        // Any PopType set before Awake is overwritten here.
        PopType = ePopType.ScaleFade;
    }

    public void ResetClickEventListener()
    {
        // Left 버튼의 onClick listener 설정
        if (m_LeftButton != null)
        {
            Button buttonComponent = m_LeftButton.GetComponent<Button>();
            if (buttonComponent)
            {
                buttonComponent.onClick.RemoveAllListeners();
                buttonComponent.onClick.AddListener(OnClick_LeftButton);
            }
        }
        // Right 버튼의 onClick listener 설정
        if (m_RightButton != null)
        {
            Button buttonComponent = m_RightButton.GetComponent<Button>();
            if (buttonComponent)
            {
                buttonComponent.onClick.RemoveAllListeners();
                buttonComponent.onClick.AddListener((OnClick_RightButton));
            }
        }
        // Close 버튼의 onClick listener 설정
        if (m_CloseButton != null)
        {
            Button buttonComponent = m_CloseButton.GetComponent<Button>();
            if (buttonComponent)
            {
                buttonComponent.onClick.RemoveAllListeners();
                buttonComponent.onClick.AddListener(OnClick_CloseButton);
            }
        }
    }
#endregion

#region Open
    /// 팝업 열기
    public void Open()
    {
        if (IsOpen) return; // 이미 열려있다면 return
        
        // 높이 조정
        if (m_FrameHeight > 0 || !IsManualHeightChange)
        {
            // 팝업 높이 입력
            float height = MIN_HEIGHT;
            if (IsManualHeightChange)
            {
                height = m_FrameHeight;
            }
            else
            {
                // Sizing reads the text already on the first cText child, so SetBodyMessage has to
                // be called before Open for the height to fit the new message.
                string msg = m_Message.GetComponentInChildren<cText>().Data.text;
                // Counts lines as newline characters plus one. For example, "a\nb\nc" has 2
                // newlines, so count is 3.
                int count = msg.Length - msg.Replace(LINE_END_ESCAPE_SEQUENCE, string.Empty).Length + 1;
                if (count < MIN_COLSPAN)
                {
                    count = MIN_COLSPAN;
                }
                else if (count > MAX_COLSPAN)
                {
                    count = MAX_COLSPAN;
                }
                // Maps the clamped line count 8..24 linearly onto heights 500..1000, so each extra
                // line adds 31.25. For example, 16 lines gives (1 - 8/16) * 500 + 500 = 750. Up to
                // 8 lines gives 500, and 24 or more gives 1000.
                height = (1.0f - ((float)(MAX_COLSPAN - count) / (float)(MAX_COLSPAN - MIN_COLSPAN))) * (MAX_HEIGHT - MIN_HEIGHT) + MIN_HEIGHT;
            }

            // 입력된 높이 만큼 show 시킴
            if (m_Frame)
            {
                m_Frame.sizeDelta = new Vector2(m_Frame.sizeDelta.x, height);
            }
            if (m_Message != null)
            {
                var textRect = m_Message.GetComponent<RectTransform>();
                if (textRect)
                {
                    // The message area is the frame height minus 220 (MIN_HEIGHT -
                    // DEFAULT_HEIGHT). For example, a 750 frame gives a 530 message area.
                    textRect.sizeDelta = new Vector2(textRect.sizeDelta.x, height - (MIN_HEIGHT - DEFAULT_HEIGHT));
                }
            }
        }

        // The label string, for example "SCALE_FADE", is what gets passed as the transition name,
        // so renaming a label changes which transition is requested.
        TransitionFSM(LabeledEnumAttribute.GetLabel(this.PopType));

        // Defaults the outcome to Close, so closing without a button click runs the close button's
        // OnClick in OnClosed.
        m_ClickType = eLeftRight.Close;
        m_bOpen = true;
    }
#endregion
    
#region Close
    /// 팝업 닫기
    public void Close()
    {
        if (!IsOpen) return; // 닫힌 상태라면 return
        
        TransitionFSM("TRANSITION");
        // Only the transition is requested here. The Close, Closed and button callbacks run only
        // once OnClose and OnClosed are called.
        m_bOpen = false;
    }

    /// 팝업 바로 닫기
    public void CloseImmediate()
    {
        if (!IsOpen) return;

        // Overrides any recorded click, so only the close button's OnClick runs.
        m_ClickType = eLeftRight.Close;
        m_bOpen = false;
        // Both callbacks run at once with no transition. With m_AutoDestroy set, the object is
        // destroyed before this returns to the caller's next frame.
        OnClose();
        OnClosed();
    }
#endregion
    
#region FrameHeight Setter
    /**
       * @brief  팝업 창 높이 설정
       */
    public void SetFrameHeight(float height)
    {
        m_FrameHeight = height;
    }
#endregion

    
#region Caption Setter
    /**
       * @brief  팝업 캡션 내용 설정
       */
    public void SetCaptionMessage(string msg)
    {
        if (m_Caption != null)
        {
			cText[] texts = m_Caption.GetComponentsInChildren<cText>();
            if (texts != null)
            {
                foreach (var text in texts)
                {
                    if (text)
                    {
                        text.SetMessage(msg);
                    }
                }
            }
        }
    }

    /**
       * @brief  팝업 캡션의 활설화/비활성화 설정
       */
    public void ActivateCaption(bool flag)
    {
        if (m_Caption != null)
        {
            m_Caption.Enabled = flag;
        }
    }
#endregion

#region Message Setter
    /**
       * @brief  팝업 본문 내용 설정
       */
    public void SetBodyMessage(string msg)
    {
        if (m_Message != null)
        {
            cText text = m_Message.GetComponentInChildren<cText>();
            if (text)
            {
                text.SetMessage(msg);
            }
        }
    }

    /**
       * @brief  팝업 본문의 활설화/비활성화 설정
       */
    public void ActivateBody(bool flag)
    {
        if (m_Message != null)
        {
            m_Message.Enabled = flag;
        }
    }
    /**
      * @brief  팝업 본문의 폰트 크기 설정
      */
    public void SetBodyFontSize(int size)
    {
        if (m_Message != null)
        {
            Text text = m_Message.GetComponentInChildren<Text>();
            if (text)
            {
                text.fontSize = size;
            }
        }
    }
    /**
    * @brief  팝업 본문의 RichText 활성화/비활성화 설정
    */
    public void SetBodySupportRichText(bool s)
    {
        if (m_Message != null)
        {
            Text text = m_Message.GetComponentInChildren<Text>();
            if (text)
            {
                text.supportRichText = s;
            }
        }
    }
#endregion

#region Button Setter
    /**
       * @brief  왼쪽 버튼에 대한 텍스트 메시지 설정
       */
    public void SetLeftButtonMessage(string msg)
    {
        if (m_LeftButton != null && m_LeftButton.ButtonObj != null)
        {
            m_LeftButton.ButtonObj.SetMessage(msg);
        }
    }

    /**
       * @brief  오른쪽 버튼에 대한 텍스트 메시지 설정
       */
    public void SetRightButtonMessage(string msg)
    {
        if (m_RightButton != null && m_RightButton.ButtonObj != null)
        {
            m_RightButton.ButtonObj.SetMessage(msg);
        }
    }
#endregion

#region Visible Button Setter
    /**
       * @brief  팝업 왼쪽 버튼 Fixed 플래그 설정
       */
    public void SetVisibleLeftButton(bool flag)
    {
        m_VisibleLeftButton = flag;
    }

    /**
       * @brief  팝업 오른쪽 버튼 Fixed 플래그 설정
       */
    public void SetVisibleRightButton(bool flag)
    {
        m_VisibleRightButton = flag;
    }

    /**
       * @brief  팝업 닫기 버튼 Fixed 플래그 설정
       */
    public void SetVisibleCloseButton(bool flag)
    {
        m_VisibleCloseButton = flag;
    }
#endregion

#region Unity Editor
    /// 컴포넌트 변경에 대한 이벤트 함수
    void OnValidate()
    {
        // 높이 조정
        // 팝업 높이 입력
        if (m_FrameHeight > 0)
        {
            // Clamps a positive height to 500..1000, but only in the editor. SetFrameHeight and
            // the reset in OnClosed store values such as 280 unclamped. Zero or below is left as
            // is.
            if(m_FrameHeight < MIN_HEIGHT)
            {
                m_FrameHeight = MIN_HEIGHT;
            }
            else if(m_FrameHeight > MAX_HEIGHT)
            {
                m_FrameHeight = MAX_HEIGHT;
            }

            if (m_Frame)
            {
                m_Frame.sizeDelta = new Vector2(m_Frame.sizeDelta.x, m_FrameHeight);
            }
        }

        // 캡션 설정
        if (m_Caption != null)
        {
            m_Caption.SwitchEnabled();
            SetCaptionMessage(m_Caption.Text);
        }

        // 본문 설정
        if (m_Message != null)
        {
            m_Message.SwitchEnabled();
            // Only a cText on the message object itself is updated here, while SetBodyMessage also
            // searches the object's children.
            cText text = m_Message.GetComponent<cText>();
            if (text)
            {
                text.SetMessage(m_Message.Text);
            }
            var textRect = m_Message.GetComponent<RectTransform>();
            if (textRect)
            {
                textRect.sizeDelta = new Vector2(textRect.sizeDelta.x, m_FrameHeight - (MIN_HEIGHT - DEFAULT_HEIGHT));
            }
        }

        // 왼쪽 버튼 설정
        if (m_LeftButton != null)
        {
            m_LeftButton.SwitchEnabled();
            if (m_LeftButton.ButtonObj)
            {
                m_LeftButton.ButtonObj.SetMessage(m_LeftButton.Text);
            }
            
            Button button = m_LeftButton.GetComponent<Button>();
            if (button)
            {
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(OnClick_LeftButton);
            }
        }

        // 오른쪽 버튼 설정
        if (m_RightButton != null)
        {
            m_RightButton.SwitchEnabled();
            if (m_RightButton.ButtonObj)
            {
                m_RightButton.ButtonObj.SetMessage(m_RightButton.Text);
            }

            Button button = m_RightButton.GetComponent<Button>();
            if (button)
            {
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(OnClick_RightButton);
            }
        }

        // 닫기 버튼 설정
        if (m_CloseButton != null)
        {
            m_CloseButton.SwitchEnabled();

            Button button = m_CloseButton.GetComponent<Button>();
            if (button)
            {
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(OnClick_CloseButton);
            }
        }
    }
#endregion
    
#region Private Object Handling
    /// 팝업 객체를 삭제하기 직전에 호출되는 이벤트 함수
    protected override void OnDestroy()
    {
        // Reports UniqueID with the OnDestroy type. The shared data is cleared after sending so
        // the entry is not sent again.
        m_pSubjectData.Add(cnxDefine.eSendType.OnDestroy, new object[] { UniqueID });
        SendSubject();
        m_pSubjectData.Clear();

        base.OnDestroy();
    }

    /// 팝업 왼쪽 버튼을 클릭했을 때 호출되는 이벤트 함수
    public void OnClick_LeftButton()
    {
        if (AutoClickSound)
        {
            CommonResource.PlayClick();
        }
        // The button's OnClick runs only later in OnClosed, after the close transition. With
        // m_AutoClose off, the click is only recorded until something closes the popup.
        m_ClickType = eLeftRight.Left;
        if (m_AutoClose)
        {
            Close();
        }
    }

    /// 팝업 오른쪽 버튼을 클릭했을 때 호출되는 이벤트 함수
    public void OnClick_RightButton()
    {
        if (AutoClickSound)
        {
            CommonResource.PlayClick();
        }
        
        m_ClickType = eLeftRight.Right;
        if (m_AutoClose)
        {
            Close();
        }
    }

    /// 팝업 닫기 버튼을 클릭했을 때 호출되는 이벤트 함수
    public void OnClick_CloseButton()
    {
        if (AutoClickSound)
        {
            CommonResource.PlayClick();
        }
        m_ClickType = eLeftRight.Close;
        if (m_AutoClose)
        {
            Close();
        }
    }

#endregion

#region Pop-up Status Change
    /// 팝업이 열릴 시 호출되는 이벤트 함수
    public void OnOpen()
    {
        // 팝업 시 비고정 버튼들의 초기화
        if (m_LeftButton != null)
        {
            // Applies the visibility flags set before this opening. Line 604 then resets them, so
            // SetVisible* calls affect only one opening.
            m_LeftButton.Enabled = m_VisibleLeftButton;
        }
        if (m_RightButton != null)
        {
            m_RightButton.Enabled = m_VisibleRightButton;
        }
        if (m_CloseButton != null)
        {
            m_CloseButton.Enabled = m_VisibleCloseButton;
        }

        m_VisibleLeftButton = m_VisibleRightButton = m_VisibleCloseButton = true;

        UnityEvent action = GetActionEvent(eActionEventType.Open);
        if (action != null)
        {
            action.Invoke();
        }

        // Action listeners are one-shot. Each list is emptied after it runs, so they must be added
        // again for every opening or closing.
        ClearActionEvent(eActionEventType.Open);
    }

    /// 팝업이 닫힐 시 호출되는 이벤트 함수
    public void OnClose()
    {
        UnityEvent action = GetActionEvent(eActionEventType.Close);
        if (action != null)
        {
            action.Invoke();
        }

        ClearActionEvent(eActionEventType.Close);
    }

    /// 팝업이 닫힌 후 호출되는 이벤트 함수
    public void OnClosed()
    {
        // Exactly one button's OnClick runs, chosen by the last recorded click type.
        switch (m_ClickType)
        {
            case eLeftRight.Left:
                if (m_LeftButton != null && m_LeftButton.OnClick != null)
                {
                    m_LeftButton.OnClick.Invoke();
                }
                break;
            case eLeftRight.Right:
                if (m_RightButton != null && m_RightButton.OnClick != null)
                {
                    m_RightButton.OnClick.Invoke();
                }
                break;
            case eLeftRight.Close:
                if (m_CloseButton != null && m_CloseButton.OnClick != null)
                {
                    m_CloseButton.OnClick.Invoke();
                }
                break;
        }

        // Unless DisableClosedOfInit is set, these values return to defaults so a reused popup
        // starts fresh. Note that the height becomes 280, not MIN_HEIGHT.
        if (!DisableClosedOfInit)
        {
            m_RightButton.Enabled = true;
            this.PopType = ePopType.ScaleFade;
            m_FrameHeight = DEFAULT_HEIGHT;
        }

        UnityEvent action = GetActionEvent(eActionEventType.Closed);
        if (action != null)
        {
            action.Invoke();
        }

        ClearActionEvent(eActionEventType.Closed);
        
        // Destruction comes last, so every callback above runs on a live object.
        if (m_AutoDestroy)
        {
            Destroy(gameObject);
        }
    }

    /// 팝업이 열린 후 호출되는 이벤트 함수
    public void OnOpend()
    {
        UnityEvent action = GetActionEvent(eActionEventType.Opened);
        if (action != null)
        {
            action.Invoke();
        }

        ClearActionEvent(eActionEventType.Opened);
    }

    /**
       * @brief  팝업 액션 type 에 대한 event vector 획득
       */
    UnityEvent GetActionEvent(eActionEventType type)
    {
        if (m_ActionEvent == null) return null;
        return m_ActionEvent[(int)type];
    }

    /**
       * @brief  팝업 버튼에 대한 onClick event vector 리셋
       */
    public void ClearLeftButtonEvent()  { m_LeftButton.OnClick.RemoveAllListeners(); }
    public void ClearRightButtonEvent() { m_RightButton.OnClick.RemoveAllListeners(); }
    public void ClearCloseButtonEvent() { m_CloseButton.OnClick.RemoveAllListeners(); }
    /**
       * @brief  팝업 액션 type 에 대한 event vector 리셋
       */
    public void ClearActionEvent(eActionEventType type)
    {
        var e = GetActionEvent(type);
        if (e == null) return;

        
        e.RemoveAllListeners();
    }
    /**
       * @brief  팝업 버튼에 대한 event 동작 셋팅
       */
    public void SetLeftButtonEvent(UnityAction action) { m_LeftButton.OnClick.AddListener(action); }
    public void SetRightButtonEvent(UnityAction action) { m_RightButton.OnClick.AddListener(action); }
    public void SetCloseButtonEvent(UnityAction action) { m_CloseButton.OnClick.AddListener(action); }

    /**
       * @brief  팝업 액션 type 에 대한 event 동작 추가
       */
    public void AddActionEvent(eActionEventType type, UnityAction action)
    {
        UnityEvent e = GetActionEvent(type);
        if (e == null) return;
        
        e.AddListener(action);
    }
    /**
       * @brief  팝업 버튼에 대한 event 동작 추가
       */
    public void SetLeftButtonClickEvent(UnityAction action)
    {
        // Listeners added here to Button.onClick run on every click and are removed by the next
        // ResetClickEventListener or OnValidate.
        if (m_LeftButton != null)
        {
            Button button = m_LeftButton.GetComponent<Button>();
            if (button)
            {
                button.onClick.AddListener(action);
            }
        }
    }
    public void SetRightButtonClickEvent(UnityAction action)
    {
        if (m_RightButton != null)
        {
            Button button = m_RightButton.GetComponent<Button>();
            if (button)
            {
                button.onClick.AddListener(action);
            }
        }
    }

    /**
       * @brief  팝업 액션 type 에 대한 event 동작 설정
       */
    public void SetActionEvent(eActionEventType type, UnityAction action)
    {
        // Replaces all existing listeners of this type with the one given.
        ClearActionEvent(type);
        AddActionEvent(type, action);
    }
    /**
       * @brief  팝업 버튼에 대한 event 동작 제거
       */
    public void RemoveLeftButtonEvent(UnityAction action)   { m_LeftButton.OnClick.RemoveListener(action); }
    public void RemoveRightButtonEvent(UnityAction action)  { m_RightButton.OnClick.RemoveListener(action); }
    public void RemoveCloseButtonEvent(UnityAction action)  { m_CloseButton.OnClick.RemoveListener(action); }

    /**
       * @brief  팝업 액션 type 에 대한 event 동작 제거
       */
    public void RemoveActionEvent(eActionEventType type, UnityAction action)
    {
        UnityEvent e = GetActionEvent(type);
        if (e == null) return;

        e.RemoveListener(action);
    }
    /**
       * @brief  팝업 닫기 버튼의 출력 여부 확인
       */
    public bool IsVisibleCloseButton()
    {
        if (m_CloseButton != null && m_CloseButton.Data != null && m_CloseButton.Data.gameObject.activeSelf)
        {
            // While open, this reports the button's current state. While closed, it reports the
            // flag pending for the next opening.
            return m_bOpen ? m_CloseButton.Enabled : m_VisibleCloseButton;
        }

        return false;
    }
#endregion
}
