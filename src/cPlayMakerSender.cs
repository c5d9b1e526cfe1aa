/*
 * Writes values into one named variable of a PlayMaker FSM. Every Send method looks up the
 * variable by m_VariableName on m_Target at call time. It returns quietly when the target is unset
 * or the lookup gives null. Otherwise it casts the variable to the PlayMaker type that matches the
 * argument and assigns its Value. SendSliderValue does the same with the value of a Slider on this
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using HutongGames.PlayMaker;

//=====================================================================
// PlayMakerSender
//=====================================================================
[AddComponentMenu("Scripts/Behaviour/PlayMakerHelper/PlayMakerSender")]
public sealed class cPlayMakerSender : cMonoBehaviourEx
{
    //=====================================================================
    // 外部設定パラメータ
    //=====================================================================
    [SerializeField][Tooltip("変数操作対象")] 
    private PlayMakerFSM m_Target = null;

    [SerializeField][Tooltip("変数名")] 
    private string m_VariableName;

    // 対象の変数を返してくれる。
    // 変数フィールドからリテラルで指定するのだ！(´･ω･)
    private NamedVariable Variable
    {
        get
        {
            // Unity's object truth test also treats a destroyed FSM as missing.
            if( !m_Target ) return null;
            // The lookup runs on each call, so changing the target or name at runtime takes effect
            // on the next send.
            return m_Target.FsmVariables.GetVariable( m_VariableName );
        }
    }

    // float専用
    public void SendFloat( float value )
    {
        var variable = Variable;
        // The null check covers only a missing target or variable; the variable must actually be
        // an FsmFloat for the assignment to succeed, and the same holds for each typed method
        // below.
        if( variable == null ) return;

        (variable as FsmFloat).Value = value;
    }

    // int専用
    public void SendInteger( int value )
    {
        var variable = Variable;
        if( variable == null ) return;

        (variable as FsmInt).Value = value;
    }

    // bool専用
    public void SendBoolean( bool value )
    {
        var variable = Variable;
        if( variable == null ) return;

        (variable as FsmBool).Value = value;
    }

    // GameObject専用
    public void SendGameObject( GameObject value )
    {
        var variable = Variable;
        if( variable == null ) return;

        (variable as FsmGameObject).Value = value;
    }

    // string専用
    public void SendString( string value )
    {
        var variable = Variable;
        if( variable == null ) return;

        (variable as FsmString).Value = value;
    }

    // Vector2専用
    public void SendVector2( Vector2 value )
    {
        var variable = Variable;
        if( variable == null ) return;

        (variable as FsmVector2).Value = value;
    }

    // Vector3専用
    public void SendVector3( Vector3 value )
    {
        var variable = Variable;
        if( variable == null ) return;

        (variable as FsmVector3).Value = value;
    }

    // Color専用
    public void SendColor( Color value )
    {
        var variable = Variable;
        if( variable == null ) return;

        (variable as FsmColor).Value = value;
    }

    // Rect専用
    public void SendRect( Rect value )
    {
        var variable = Variable;
        if( variable == null ) return;

        (variable as FsmRect).Value = value;
    }

    // Material専用
    public void SendMaterial( Material value )
    {
        var variable = Variable;
        if( variable == null ) return;

        (variable as FsmMaterial).Value = value;
    }

    // Texture
    public void SendTexture( Texture value )
    {
        var variable = Variable;
        if( variable == null ) return;

        (variable as FsmTexture).Value = value;
    }

    // Quaternion
    public void SendQuaternion( Quaternion value )
    {
        var variable = Variable;
        if( variable == null ) return;

        (variable as FsmQuaternion).Value = value;
    }
    
    // Object
    public void SendObject( Object value )
    {
        var variable = Variable;
        if( variable == null ) return;

        (variable as FsmObject).Value = value;
    }

    // Sliderの値
    public void SendSliderValue()
    {
        var variable = Variable;
        if( variable == null ) return;

        Slider slider = GetComponent<Slider>();
        // Nothing is sent when this GameObject has no Slider, and the target variable must be an
        // FsmFloat.
        if( slider == null ) return;


        (variable as FsmFloat).Value = slider.value;
    }
}
