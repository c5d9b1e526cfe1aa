/*
 * Snapshots, at Awake, the value of every named variable in every PlayMakerFSM on this GameObject,
 * and writes those values back when Exec is called. With m_ResetOnDisable set, as it is by
 * default, disabling the component resets the variables, so each activation starts from the
 * Awake-time values. cInfo pairs one variable with its captured value and recognises thirteen
 * variable types. For any other type it captures nothing, and its Reset leaves the variable as it
 * is.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PlayMakerの変数を初期化する
/// </summary>
[AddComponentMenu("Script/Unique/Lobby/PlayMaker VariableResetter")]
[RequireComponent(typeof(PlayMakerFSM))]
public class cPlayMakerVariableResetter : cMonoBehaviourEx
{
    private sealed class cInfo
    {
        public HutongGames.PlayMaker.NamedVariable Variables { get; private set; }
        /// <summary>
        /// A boxed copy taken in the constructor. For GameObject, Material, Texture and Object
        /// variables it holds only the reference, so a reset restores which object is assigned, not
        /// that object's state.
        /// </summary>
        public object DefaultValue { get; private set; }

        public cInfo(HutongGames.PlayMaker.NamedVariable @var)
        {
            Variables = @var;
            // Checks run in order and the first match wins; an unlisted type leaves DefaultValue
            // null.
            if (@var is HutongGames.PlayMaker.FsmFloat)
            {
                DefaultValue = (@var as HutongGames.PlayMaker.FsmFloat).Value;
            }
            else if (@var is HutongGames.PlayMaker.FsmInt)
            {
                DefaultValue = (@var as HutongGames.PlayMaker.FsmInt).Value;
            }
            else if (@var is HutongGames.PlayMaker.FsmBool)
            {
                DefaultValue = (@var as HutongGames.PlayMaker.FsmBool).Value;
            }
            else if (@var is HutongGames.PlayMaker.FsmGameObject)
            {
                DefaultValue = (@var as HutongGames.PlayMaker.FsmGameObject).Value;
            }
            else if (@var is HutongGames.PlayMaker.FsmString)
            {
                DefaultValue = (@var as HutongGames.PlayMaker.FsmString).Value;
            }
            else if (@var is HutongGames.PlayMaker.FsmVector2)
            {
                DefaultValue = (@var as HutongGames.PlayMaker.FsmVector2).Value;
            }
            else if (@var is HutongGames.PlayMaker.FsmVector3)
            {
                DefaultValue = (@var as HutongGames.PlayMaker.FsmVector3).Value;
            }
            else if (@var is HutongGames.PlayMaker.FsmColor)
            {
                DefaultValue = (@var as HutongGames.PlayMaker.FsmColor).Value;
            }
            else if (@var is HutongGames.PlayMaker.FsmRect)
            {
                DefaultValue = (@var as HutongGames.PlayMaker.FsmRect).Value;
            }
            else if (@var is HutongGames.PlayMaker.FsmMaterial)
            {
                DefaultValue = (@var as HutongGames.PlayMaker.FsmMaterial).Value;
            }
            else if (@var is HutongGames.PlayMaker.FsmTexture)
            {
                DefaultValue = (@var as HutongGames.PlayMaker.FsmTexture).Value;
            }
            else if (@var is HutongGames.PlayMaker.FsmQuaternion)
            {
                DefaultValue = (@var as HutongGames.PlayMaker.FsmQuaternion).Value;
            }
            else if (@var is HutongGames.PlayMaker.FsmObject)
            {
                DefaultValue = (@var as HutongGames.PlayMaker.FsmObject).Value;
            }
        }

        public void Reset()
        {
            // Each cast matches the type the constructor boxed for the same variable, so the
            // unboxing succeeds.
            if (Variables is HutongGames.PlayMaker.FsmFloat)
            {
                (Variables as HutongGames.PlayMaker.FsmFloat).Value = (float)DefaultValue;
            }
            // These are separate ifs rather than else-ifs, so every test runs; a variable matching
            // none of them is left untouched.
            if (Variables is HutongGames.PlayMaker.FsmInt)
            {
                (Variables as HutongGames.PlayMaker.FsmInt).Value = (int)DefaultValue;
            }
            if (Variables is HutongGames.PlayMaker.FsmBool)
            {
                (Variables as HutongGames.PlayMaker.FsmBool).Value = (bool)DefaultValue;
            }
            if (Variables is HutongGames.PlayMaker.FsmGameObject)
            {
                (Variables as HutongGames.PlayMaker.FsmGameObject).Value = (UnityEngine.GameObject)DefaultValue;
            }
            if (Variables is HutongGames.PlayMaker.FsmString)
            {
                (Variables as HutongGames.PlayMaker.FsmString).Value = (string)DefaultValue;
            }
            if (Variables is HutongGames.PlayMaker.FsmVector2)
            {
                (Variables as HutongGames.PlayMaker.FsmVector2).Value = (UnityEngine.Vector2)DefaultValue;
            }
            if (Variables is HutongGames.PlayMaker.FsmVector3)
            {
                (Variables as HutongGames.PlayMaker.FsmVector3).Value = (UnityEngine.Vector3)DefaultValue;
            }
            if (Variables is HutongGames.PlayMaker.FsmColor)
            {
                (Variables as HutongGames.PlayMaker.FsmColor).Value = (UnityEngine.Color)DefaultValue;
            }
            if (Variables is HutongGames.PlayMaker.FsmRect)
            {
                (Variables as HutongGames.PlayMaker.FsmRect).Value = (UnityEngine.Rect)DefaultValue;
            }
            if (Variables is HutongGames.PlayMaker.FsmMaterial)
            {
                (Variables as HutongGames.PlayMaker.FsmMaterial).Value = (UnityEngine.Material)DefaultValue;
            }
            if (Variables is HutongGames.PlayMaker.FsmTexture)
            {
                (Variables as HutongGames.PlayMaker.FsmTexture).Value = (UnityEngine.Texture)DefaultValue;
            }
            if (Variables is HutongGames.PlayMaker.FsmQuaternion)
            {
                (Variables as HutongGames.PlayMaker.FsmQuaternion).Value = (UnityEngine.Quaternion)DefaultValue;
            }
            if (Variables is HutongGames.PlayMaker.FsmObject)
            {
                (Variables as HutongGames.PlayMaker.FsmObject).Value = (UnityEngine.Object)DefaultValue;
            }
        }
    }

    /// <summary>
    /// Decides whether OnDisable calls Exec; turning it off leaves resets to explicit Exec calls.
    /// </summary>
    [SerializeField]
    private bool m_ResetOnDisable = true;

    /// <summary>
    /// Filled once in Awake, so FSMs or variables added later are never reset, and the values
    /// present at Awake are what Exec restores.
    /// </summary>
    private List<cInfo> m_Variables = new List<cInfo>();

    protected override void Awake()
    {
        base.Awake();
        // GetComponents returns every PlayMakerFSM on this GameObject, so the variables of all of
        // them are captured.
        PlayMakerFSM[] fsmArray = GetComponents<PlayMakerFSM>();
        if (fsmArray != null)
        {
            foreach (PlayMakerFSM fsm in fsmArray)
            {
                // Null FSMs and FSMs without a variable set are skipped rather than making Awake
                // fail.
                if (fsm == null)
                {
                    continue;
                }

                var vars = fsm.FsmVariables;
                if (vars == null)
                {
                    continue;
                }

                // GetAllNamedVariables covers every variable of the FSM, whatever its type;
                // unrecognised types still get an entry that resets nothing.
                foreach (var v in vars.GetAllNamedVariables())
                {
                    m_Variables.Add(new cInfo(v));
                }
            }
        }
    }

    /// <summary>
    /// Public, so it can also be called directly; entries are restored in capture order, FSM by
    /// FSM.
    /// </summary>
    public void Exec()
    {
        foreach (var v in m_Variables)
        {
            if (v == null)
            {
                continue;
            }
            v.Reset();
        }
    }

    private void OnDisable()
    {
        // OnDisable also runs when the GameObject is deactivated or destroyed, so a reactivated
        // object's FSMs start from their captured values.
        if (m_ResetOnDisable)
        {
            Exec();
        }
    }
}
