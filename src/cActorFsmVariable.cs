using HutongGames.PlayMaker;

public partial class cActor
{
	/// <summary>
	/// The FSM variable of that name and type, looked up once and then kept; null without an FSM
	/// or when no such variable exists.
	/// </summary>
	protected T GetFsmVariable<T>(string name) where T : NamedVariable
	{
		NamedVariable variable;
		if (!m_RegisterFsmVariable.TryGetValue(name, out variable) || variable == null)
		{
			if (!m_PmFsm) return null;
			variable = m_PmFsm.FsmVariables.GetVariable(name);
			if (variable == null) return null;
			m_RegisterFsmVariable[name] = variable;
		}
		return variable as T;
	}
}
