using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using HutongGames.PlayMaker;

/// <summary>
/// アクタ
/// （汎用的なメソッドを観点にしてシーン単位(厳密にはオブジェクト単位)で処理を用意するクラス）
/// </summary>
[AddComponentMenu("Scripts/Behaviour/Base/Actor")]
public partial class cActor : cMonoBehaviourEx {

    /// コルーチンID：ID指定無し
    protected const int COROUTINE_ID_NONE = -1;


    /// PlayMakerのFSM
    protected PlayMakerFSM m_PmFsm;

    /// コルーチンID順序番号
    private int m_nCoIdCounter;

    /// コルーチン
    private Coroutine m_Coroutine;

    /// コルーチンリスト
    private List<cCoObject> m_CoObjectList = new List<cCoObject>();

    /// FSM変数マップ
    private Dictionary<string,NamedVariable> m_RegisterFsmVariable = new Dictionary<string, NamedVariable>();

    /// <summary>
    /// Awake関数
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        m_PmFsm = gameObject.GetComponent<PlayMakerFSM>();
    }


    /// <summary>
    /// Start関数
    /// </summary>
    protected override void Start()
    {
        base.Start();

        //コルーチン処理
        m_Coroutine = StartCoroutine(Scheduler());
    }


    /// <summary>
    /// Update関数
    /// </summary>
    protected override void Update()
    {
        base.Update();
    }


    /// <summary>
    /// LateUpdate関数
    /// </summary>
    protected override void LateUpdate()
    {
        base.LateUpdate();
    }


    /// <summary>
    /// FixedUpdate関数
    /// </summary>
    protected override void FixedUpdate()
    {
        base.FixedUpdate();
    }
    

    /// <summary>
    /// コルーチン
    /// ※MonoBehaviour内臓のコルーチンではデバッグがしにくいので独自に提供する
    /// </summary>
    /// <param name="function">遅延させたいラムダ式</param>
    /// <returns>コルーチンID</returns>
	public int PlayCoroutine(Func<bool> function)
	{
        // The ID is handed out before the counter advances, so IDs start at 0 and rise by one per
        // call; they are never reused, and the list is only stepped by Scheduler, so work added
        // before Start runs waits for it.
        m_CoObjectList.Add(new cCoObject(m_nCoIdCounter, function));
        // Post-increment returns the ID just stored in the new entry; COROUTINE_ID_NONE (-1) is
        // never produced unless the counter wraps past int.MaxValue.
        return m_nCoIdCounter++;
	}


    /// <summary>
    /// コルーチンの中断
    /// </summary>
    /// <param name="id">コルーチンID</param>
    public void StopCoroutine(int id)
    {
        // -1 doubles as "no index", so the guard below covers an unknown ID as well as
        // COROUTINE_ID_NONE itself.
        int nIndex = COROUTINE_ID_NONE;
        cCoObject obj = GetCoroutineInfo(id, out nIndex);
        if (obj == null || nIndex == COROUTINE_ID_NONE)
        {
            return;
        }

        // Removal drops the entry for good; Scheduler steps the list backwards, so removing one
        // entry does not shift the entries it has yet to visit.
        m_CoObjectList.RemoveAt(nIndex);
    }


    /// <summary>
    /// コルーチンの停止
    /// ※実行を止めるだけで破壊は行わないのでResumeCoroutineで再開出来る
    /// </summary>
    /// <param name="id">コルーチンID</param>
    public void PauseCoroutine(int id)
    {
        cCoObject obj = GetCoroutineInfo(id);
        if (obj == null)
        {
            return;
        }

        // The entry stays in the list, so Scheduler skips it and its IsFirstAct is left unchanged
        // until it is resumed.
        obj.IsWait = true;
    }


    /// <summary>
    /// コルーチンの再開
    /// </summary>
    /// <param name="id">コルーチンID</param>
    public void ResumeCoroutine(int id)
    {
        cCoObject obj = GetCoroutineInfo(id);
        if (obj == null)
        {
            return;
        }

        obj.IsWait = false;
    }


    /// <summary>
    /// 最初のフレームか否か
    /// </summary>
    /// <returns>trueで最初のフレーム</returns>
    public bool IsFirstActionCoroutine(int id)
    {
        cCoObject obj = GetCoroutineInfo(id);
        if (obj == null)
        {
            return false;
        }

        // Stays true until the function has run once and returned false; an unknown ID reads as
        // false.
        return obj.IsFirstAct;
    }


    /// <summary>
    /// FSMの変移
    /// </summary>
    public void TransitionFSM(string name)
    {
        // Without a PlayMakerFSM on this object, events are silently dropped.
        if (m_PmFsm)
        {
            m_PmFsm.SendEvent(name);
        }
    }


    /// <summary>
    /// FSMの変数の値を設定する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <param name="value">設定検証データ</param>
    public void SetValueFSM(string name, int value)
    {
        if (m_PmFsm)
        {
            // The variable is looked up by name on each call; none of the setters check the lookup
            // result before assigning Value.
            m_PmFsm.FsmVariables.GetFsmInt( name ).Value = value;
        }
    }


    /// <summary>
    /// FSMの変数の値を設定する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <param name="value">設定検証データ</param>
    public void SetValueFSM(string name, float value)
    {
        if (m_PmFsm)
        {
            m_PmFsm.FsmVariables.GetFsmFloat( name ).Value = value;
        }
    }


    /// <summary>
    /// FSMの変数の値を設定する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <param name="value">設定検証データ</param>
    public void SetValueFSM(string name, bool value)
    {
        if (m_PmFsm)
        {
            m_PmFsm.FsmVariables.GetFsmBool( name ).Value = value;
        }
    }


    /// <summary>
    /// FSMの変数の値を設定する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <param name="value">設定検証データ</param>
    public void SetValueFSM(string name, GameObject value)
    {
        if (m_PmFsm)
        {
            m_PmFsm.FsmVariables.GetFsmGameObject( name ).Value = value;
        }
    }


    /// <summary>
    /// FSMの変数の値を設定する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <param name="value">設定検証データ</param>
    public void SetValueFSM(string name, string value)
    {
        if (m_PmFsm)
        {
            m_PmFsm.FsmVariables.GetFsmString( name ).Value = value;
        }
    }


    /// <summary>
    /// FSMの変数の値を設定する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <param name="value">設定検証データ</param>
    public void SetValueFSM(string name, Vector2 value)
    {
        if (m_PmFsm)
        {
            m_PmFsm.FsmVariables.GetFsmVector2( name ).Value = value;
        }
    }


    /// <summary>
    /// FSMの変数の値を設定する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <param name="value">設定検証データ</param>
    public void SetValueFSM(string name, Vector3 value)
    {
        if (m_PmFsm)
        {
            m_PmFsm.FsmVariables.GetFsmVector3( name ).Value = value;
        }
    }


    /// <summary>
    /// FSMの変数の値を設定する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <param name="value">設定検証データ</param>
    public void SetValueFSM(string name, Color value)
    {
        if (m_PmFsm)
        {
            m_PmFsm.FsmVariables.GetFsmColor( name ).Value = value;
        }
    }


    /// <summary>
    /// FSMの変数の値を設定する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <param name="value">設定検証データ</param>
    public void SetValueFSM(string name, Rect value)
    {
        if (m_PmFsm)
        {
            m_PmFsm.FsmVariables.GetFsmRect( name ).Value = value;
        }
    }


    /// <summary>
    /// FSMの変数の値を設定する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <param name="value">設定検証データ</param>
    public void SetValueFSM(string name, Material value)
    {
        if (m_PmFsm)
        {
            m_PmFsm.FsmVariables.GetFsmMaterial( name ).Value = value;
        }
    }


    /// <summary>
    /// FSMの変数の値を設定する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <param name="value">設定検証データ</param>
    public void SetValueFSM(string name, Texture value)
    {
        if (m_PmFsm)
        {
            m_PmFsm.FsmVariables.GetFsmTexture( name ).Value = value;
        }
    }


    /// <summary>
    /// FSMの変数の値を設定する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <param name="value">設定検証データ</param>
    public void SetValueFSM(string name, Quaternion value)
    {
        if (m_PmFsm)
        {
            m_PmFsm.FsmVariables.GetFsmQuaternion( name ).Value = value;
        }
    }


    /// <summary>
    /// FSMの変数の値を設定する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <param name="value">設定検証データ</param>
    public void SetValueFSM(string name, UnityEngine.Object value)
    {
        if (m_PmFsm)
        {
            m_PmFsm.FsmVariables.GetFsmObject( name ).Value = value;
        }
    }


    /// <summary>
    /// FSMの変数の値を取得する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <returns>FSMの値</returns>
    public int GetIntFSM(string name)
    {
        FsmInt data = GetFsmVariable<FsmInt>(name);
        // Each getter returns a type default (0, false, null, zero vector, white, identity) when
        // no variable of that name and type is found.
        return (data != null) ? data.Value : 0;
    }


    /// <summary>
    /// FSMの変数の値を取得する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <returns>FSMの値</returns>
    public float GetFloatFSM(string name)
    {
        FsmFloat data = GetFsmVariable<FsmFloat>(name);
        return (data != null) ? data.Value : 0.0f;
    }


    /// <summary>
    /// FSMの変数の値を取得する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <returns>FSMの値</returns>
    public bool GetBoolFSM(string name)
    {
        FsmBool data = GetFsmVariable<FsmBool>(name);
        return (data != null) ? data.Value : false;
    }


    /// <summary>
    /// FSMの変数の値を取得する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <returns>FSMの値</returns>
    public GameObject GetGameObjectFSM(string name)
    {
        FsmGameObject data = GetFsmVariable<FsmGameObject>(name);
        return (data != null) ? data.Value : null;
    }


    /// <summary>
    /// FSMの変数の値を取得する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <returns>FSMの値</returns>
    public string GetStringFSM(string name)
    {
        FsmString data = GetFsmVariable<FsmString>(name);
        return (data != null) ? data.Value : null;
    }


    /// <summary>
    /// FSMの変数の値を取得する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <returns>FSMの値</returns>
    public Vector2 GetVector2SM(string name)
    {
        FsmVector2 data = GetFsmVariable<FsmVector2>(name);
        return (data != null) ? data.Value : Vector2.zero;
    }


    /// <summary>
    /// FSMの変数の値を取得する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <returns>FSMの値</returns>
    public Vector3 GetVector3FSM(string name)
    {
        FsmVector3 data = GetFsmVariable<FsmVector3>(name);
        return (data != null) ? data.Value : Vector3.zero;
    }


    /// <summary>
    /// FSMの変数の値を取得する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <returns>FSMの値</returns>
    public Color GetColorFSM(string name)
    {
        FsmColor data = GetFsmVariable<FsmColor>(name);
        return (data != null) ? data.Value : Color.white;
    }


    /// <summary>
    /// FSMの変数の値を取得する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <returns>FSMの値</returns>
    public Rect GetRectFSM(string name)
    {
        FsmRect data = GetFsmVariable<FsmRect>(name);
        return (data != null) ? data.Value : new Rect();
    }


    /// <summary>
    /// FSMの変数の値を取得する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <returns>FSMの値</returns>
    public Material GetMaterialFSM(string name)
    {
        FsmMaterial data = GetFsmVariable<FsmMaterial>(name);
        return (data != null) ? data.Value : null;
    }


    /// <summary>
    /// FSMの変数の値を取得する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <returns>FSMの値</returns>
    public Texture GetTextureFSM(string name)
    {
        FsmTexture data = GetFsmVariable<FsmTexture>(name);
        return (data != null) ? data.Value : null;
    }


    /// <summary>
    /// FSMの変数の値を取得する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <returns>FSMの値</returns>
    public Quaternion GetQueaternionFSM(string name)
    {
        FsmQuaternion data = GetFsmVariable<FsmQuaternion>(name);
        return (data != null) ? data.Value : Quaternion.identity;
    }


    /// <summary>
    /// FSMの変数の値を取得する
    /// ※FSMで定義されている変数名が対象
    /// </summary>
    /// <param name="name">変数名</param>
    /// <returns>FSMの値</returns>
    public UnityEngine.Object GetObjectFSM(string name)
    {
        FsmObject data = GetFsmVariable<FsmObject>(name);
        return (data != null) ? data.Value : null;
    }


    /// <summary>
    /// 指定ID情報を取得する
    /// </summary>
    /// <param name="id">UniqueID</param>
    /// <returns>指定IDのobject情報</returns>
    private cCoObject GetCoroutineInfo(int id)
    {
        int nIndex;
        return GetCoroutineInfo(id, out nIndex);
    }


    /// <summary>
    /// 指定ID情報を取得する
    /// </summary>
    /// <param name="id">ID</param>
    /// <param name="nIndex">リスト序列番号</param>
    /// <returns>指定IDのobject情報</returns>
    private cCoObject GetCoroutineInfo(int id, out int nIndex)
    {
        // Set before any return so callers can test it even when null is returned.
        nIndex = COROUTINE_ID_NONE;
        if (id == COROUTINE_ID_NONE)
        {
            return null;
        }

        // Searching from the end matches Scheduler's order; with unique IDs only one entry can
        // match.
        for (int i = m_CoObjectList.Count - 1; 0 <= i; --i)
        {
            if (m_CoObjectList[i].UniqueID != id)
                continue;

            nIndex = i;
            return m_CoObjectList[i];
        }

        return null;
    }


    /// <summary>
    /// コルーチン処理管理
    /// （現時点では考慮していないが、キューのような概念を導入してスケジュールさせるのもあり）
    /// </summary>
	IEnumerator Scheduler()
	{
		// Runs once per frame for the life of the component; m_Coroutine is the only handle to
		// this loop.
		while (true)
		{
			// Walking backwards lets RemoveAt drop the current entry without skipping the next
			// one.
			for (int i = m_CoObjectList.Count-1; 0 <= i; --i)
			{
                if (m_CoObjectList[i] == null)
                {
                    m_CoObjectList.RemoveAt(i);
                }

                // IsWait entries are left untouched, so a paused function neither runs nor loses
                // its first-frame flag.
                if (m_CoObjectList[i].IsWait) { continue; }

				if (m_CoObjectList[i].Function != null)
				{
                    // A function returns true when it is finished; it is then removed and never
                    // called again.
                    cCoObject obj = m_CoObjectList[i];
                    bool bFinished = obj.Function();
                    int nIndex = m_CoObjectList.IndexOf(obj);
                    if (nIndex < 0)
                    {
                        i = Math.Min(i, m_CoObjectList.Count);
                        continue;
                    }
                    i = nIndex;
                    if (bFinished)
                    {
						m_CoObjectList.RemoveAt(i);
                    }
                    else
                    {
                        // Cleared only after a run that returned false, so IsFirstActionCoroutine
                        // is true during the first call and false from the second call on.
                        m_CoObjectList[i].IsFirstAct = false;
                    }
				}
			}

			yield return null;
		}
	}


    /// <summary>
    /// コルーチンオブジェクト
    /// </summary>
    private sealed class cCoObject
    {
        /// <summary>
        /// 生成
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="function">登録処理</param>
        public cCoObject(int id, Func<bool> function)
        {
            // New entries start active and flagged as on their first run.
            UniqueID = id;
            Function = function;
            IsWait = false;
            IsFirstAct = true;
        }

        /// ユニークID
        public int UniqueID { get; private set; }

        /// 実際の処理をするための関数
        public Func<bool> Function { get; private set; }

        /// 待ち状態にする
        public bool IsWait { get; set; }

        /// 最初の処理か否か
        public bool IsFirstAct { get; set; }
    }
}
