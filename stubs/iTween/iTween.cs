// Stand-in for the iTween plug-in (written fresh from iTween's documented behaviour): each call adds an iTween component that tweens a value, rotation or scale over frames and calls back by SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	// The shapes of the easing curve (Robert Penner's easing equations), in iTween's order.
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad,
		easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart,
		easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine,
		easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc,
		linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce,
		easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic,
		punch
	}

	// What a tween does when it reaches its end.
	public enum LoopType { none, loop, pingPong }

	// iTween's defaults for keys left out.
	const float DefaultTime = 1f;
	const EaseType DefaultEase = EaseType.easeOutExpo;

	// Every tween launched and not yet stopped (Stop() ends them all).
	static readonly List<iTween> s_Live = new List<iTween>();

	Hashtable m_Args;
	string m_Type;                 // "value", "rotate" or "scale"
	float m_Time, m_Delay, m_DelayLeft;
	EaseType m_Ease;
	LoopType m_Loop;
	bool m_IgnoreTimeScale, m_IsLocal;
	object m_From, m_To, m_Value;  // ValueTo: float, Vector2, Vector3, Color or Rect
	Vector3 m_VFrom, m_VTo;        // RotateTo / ScaleTo, taken from the transform when the tween begins
	bool m_Captured;
	double m_Elapsed;
	bool m_Waiting = true;         // counting the delay before a (re)start
	bool m_Reverse, m_Paused, m_Stopped;

	//------------------------------------------------------------
	// Public API
	//------------------------------------------------------------

	// Builds a Hashtable from key, value pairs.
	public static Hashtable Hash(params object[] args)
	{
		if (args == null || args.Length % 2 != 0)
		{
			Debug.LogError("iTween Error: Hash requires an even number of arguments!");
			return null;
		}
		var table = new Hashtable(args.Length / 2);
		for (int i = 0; i < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	// Sends "onupdate" the value between "from" and "to" each frame (both of one type).
	public static void ValueTo(GameObject target, Hashtable args)
	{
		args = Clean(args);
		object from = args["from"], to = args["to"];
		if (from == null || to == null)
		{
			Debug.LogError("iTween Error: ValueTo() requires a 'from' and 'to' value.");
			return;
		}
		if (from.GetType() != to.GetType())
		{
			Debug.LogError("iTween Error: ValueTo() 'from' and 'to' values must be of the same data type.");
			return;
		}
		if (!(from is float || from is Vector2 || from is Vector3 || from is Color || from is Rect))
		{
			Debug.LogError("iTween Error: ValueTo() does not support values of type " + from.GetType().Name + ".");
			return;
		}
		iTween t = Launch(target, args, "value");
		if (t != null) { t.m_From = from; t.m_To = to; t.m_Value = from; }
	}

	// Rotates to "rotation" (euler angles) or to the given "x"/"y"/"z" angles, the short way round.
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, Clean(args), "rotate"); }

	// Scales to "scale" or to the given "x"/"y"/"z" (local scale).
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Clean(args), "scale"); }

	// Stops and destroys every tween.
	public static void Stop()
	{
		foreach (iTween t in s_Live.ToArray()) t.Dispose();
		s_Live.Clear();
	}

	// Stops and destroys every tween on the object.
	public static void Stop(GameObject target) { foreach (iTween t in On(target)) t.Dispose(); }

	// Halts the clocks (delay included) of every tween on the object.
	public static void Pause(GameObject target) { foreach (iTween t in On(target)) t.m_Paused = true; }

	// Lets the paused tweens on the object go on from where they were.
	public static void Resume(GameObject target) { foreach (iTween t in On(target)) t.m_Paused = false; }

	// The number of tweens running (or paused) on the object.
	public static int Count(GameObject target) { return On(target).Count; }

	//------------------------------------------------------------
	// Setup
	//------------------------------------------------------------

	// A copy of the arguments with lower-case keys, and ints/doubles turned into floats.
	static Hashtable Clean(Hashtable args)
	{
		var clean = new Hashtable();
		if (args == null) return clean;
		foreach (DictionaryEntry e in args)
		{
			object v = e.Value;
			if (v is int || v is long || v is short || v is sbyte || v is byte || v is uint || v is ushort || v is ulong || v is double || v is decimal)
				v = Convert.ToSingle(v);
			clean[e.Key.ToString().ToLowerInvariant()] = v;
		}
		return clean;
	}

	static iTween Launch(GameObject target, Hashtable args, string type)
	{
		if (target == null) return null;
		iTween t = target.AddComponent<iTween>();
		t.Setup(args, type);
		s_Live.Add(t);
		return t;
	}

	void Setup(Hashtable args, string type)
	{
		m_Args = args;
		m_Type = type;
		m_Time = ReadFloat("time", DefaultTime);
		m_Delay = m_DelayLeft = ReadFloat("delay", 0f);
		m_Ease = ReadEase(args["easetype"]);
		m_Loop = ReadLoop(args["looptype"]);
		m_IgnoreTimeScale = ReadBool("ignoretimescale");
		m_IsLocal = ReadBool("islocal");
	}

	float ReadFloat(string key, float fallback) { return m_Args[key] is float f ? f : fallback; }

	bool ReadBool(string key)
	{
		object v = m_Args[key];
		if (v is bool b) return b;
		return v is string s && bool.TryParse(s, out b) && b;
	}

	static EaseType ReadEase(object v)
	{
		if (v == null) return DefaultEase;
		if (v is EaseType e) return e;
		if (v is string s) return Enum.TryParse(s, true, out e) && Enum.IsDefined(typeof(EaseType), e) ? e : EaseType.linear;
		if (v is float f && Enum.IsDefined(typeof(EaseType), (int)f)) return (EaseType)(int)f;
		return EaseType.linear;
	}

	static LoopType ReadLoop(object v)
	{
		if (v is LoopType l) return l;
		if (v is string s) return Enum.TryParse(s, true, out l) && Enum.IsDefined(typeof(LoopType), l) ? l : LoopType.none;
		if (v is float f && Enum.IsDefined(typeof(LoopType), (int)f)) return (LoopType)(int)f;
		return LoopType.none;
	}

	// The live tweens on one object.
	static List<iTween> On(GameObject target)
	{
		var list = new List<iTween>();
		if (target == null) return list;
		foreach (iTween t in target.GetComponents<iTween>()) if (!t.m_Stopped) list.Add(t);
		return list;
	}

	//------------------------------------------------------------
	// Running
	//------------------------------------------------------------

	void Update()
	{
		if (m_Stopped || m_Paused) return;
		float dt = m_IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (m_Waiting)
		{
			m_DelayLeft -= dt;
			if (m_DelayLeft > 0f) return;
			// The part of the frame past the delay already counts toward the tween.
			dt = -m_DelayLeft;
			m_Waiting = false;
			Begin();
			if (m_Stopped) return;
		}
		Step(dt);
	}

	// Start (and each loop restart): rotate/scale take their ends from the transform the first time.
	void Begin()
	{
		if (!m_Captured && m_Type != "value")
		{
			m_Captured = true;
			Capture();
			// A newer rotate or scale tween replaces a running one of the same kind on the object.
			foreach (iTween other in On(gameObject))
				if (other != this && other.m_Type == m_Type && other.m_Captured) other.Dispose();
		}
		Send("onstart", m_Args["onstartparams"]);
	}

	void Capture()
	{
		Transform tr = transform;
		if (m_Type == "rotate")
		{
			m_VFrom = m_IsLocal ? tr.localEulerAngles : tr.eulerAngles;
			object r = m_Args["rotation"];
			if (r is Vector3 v) m_VTo = v;
			else if (r is Transform rt) m_VTo = m_IsLocal ? rt.localEulerAngles : rt.eulerAngles;
			else m_VTo = WithAxes(m_VFrom);
			// Each angle goes the short way round.
			m_VTo = new Vector3(m_VFrom.x + DeltaAngle(m_VFrom.x, m_VTo.x), m_VFrom.y + DeltaAngle(m_VFrom.y, m_VTo.y), m_VFrom.z + DeltaAngle(m_VFrom.z, m_VTo.z));
		}
		else
		{
			m_VFrom = tr.localScale;
			object s = m_Args["scale"];
			if (s is Vector3 v) m_VTo = v;
			else if (s is Transform st) m_VTo = st.localScale;
			else m_VTo = WithAxes(m_VFrom);
		}
	}

	// The vector with the "x", "y", "z" arguments given put in.
	Vector3 WithAxes(Vector3 v)
	{
		return new Vector3(ReadFloat("x", v.x), ReadFloat("y", v.y), ReadFloat("z", v.z));
	}

	static float DeltaAngle(float from, float to)
	{
		double d = (to - from) % 360.0;
		if (d > 180.0) d -= 360.0;
		else if (d < -180.0) d += 360.0;
		return (float)d;
	}

	void Step(float dt)
	{
		m_Elapsed += dt;
		bool end = m_Time <= 0f || m_Elapsed >= m_Time - 1e-6;
		float p = end ? 1f : (float)(m_Elapsed / m_Time);
		Apply(m_Reverse ? 1f - p : p);
		if (m_Type == "value") Send("onupdate", m_Value);
		else Send("onupdate", m_Args["onupdateparams"]);
		if (m_Stopped || !end) return;
		Complete();
	}

	// Puts the tween at point p (0..1) of its course; the ends are exact.
	void Apply(float p)
	{
		float f = p >= 1f ? 1f : p <= 0f ? 0f : Ease(m_Ease, p);
		if (m_Type == "value")
		{
			m_Value = p >= 1f ? m_To : p <= 0f ? m_From : Blend(m_From, m_To, f);
			return;
		}
		Vector3 v = p >= 1f ? m_VTo : p <= 0f ? m_VFrom : Lerp(m_VFrom, m_VTo, f);
		if (m_Type == "rotate")
		{
			if (m_IsLocal) transform.localRotation = Quaternion.Euler(v);
			else transform.rotation = Quaternion.Euler(v);
		}
		else transform.localScale = v;
	}

	void Complete()
	{
		if (m_Loop == LoopType.none)
		{
			Dispose();
			Send("oncomplete", m_Args["oncompleteparams"]);
			return;
		}
		// loop starts over from the beginning; pingPong runs back the other way. The delay
		// and "onstart" come again before each new round.
		if (m_Loop == LoopType.loop) Apply(0f);
		else m_Reverse = !m_Reverse;
		m_Elapsed = 0;
		m_DelayLeft = m_Delay;
		m_Waiting = true;
		Send("oncomplete", m_Args["oncompleteparams"]);
	}

	// Calls the method named by the key on its "...target" object (the tweened object by default).
	void Send(string key, object value)
	{
		string method = m_Args[key] as string;
		if (string.IsNullOrEmpty(method)) return;
		GameObject to = m_Args.Contains(key + "target") ? m_Args[key + "target"] as GameObject : gameObject;
		if (to == null) return;
		to.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
	}

	void Dispose()
	{
		if (m_Stopped) return;
		m_Stopped = true;
		s_Live.Remove(this);
		if (this != null) Destroy(this);
	}

	void OnDestroy()
	{
		m_Stopped = true;
		s_Live.Remove(this);
	}

	//------------------------------------------------------------
	// Interpolation
	//------------------------------------------------------------

	static float L(float a, float b, float f) { return a + (b - a) * f; }
	static Vector3 Lerp(Vector3 a, Vector3 b, float f) { return new Vector3(L(a.x, b.x, f), L(a.y, b.y, f), L(a.z, b.z, f)); }

	// Each component follows the eased fraction f (which may leave 0..1 for back, elastic, spring).
	static object Blend(object from, object to, float f)
	{
		switch (from)
		{
			case float a: return L(a, (float)to, f);
			case Vector2 a: { var b = (Vector2)to; return new Vector2(L(a.x, b.x, f), L(a.y, b.y, f)); }
			case Vector3 a: return Lerp(a, (Vector3)to, f);
			case Color a: { var b = (Color)to; return new Color(L(a.r, b.r, f), L(a.g, b.g, f), L(a.b, b.b, f), L(a.a, b.a, f)); }
			case Rect a: { var b = (Rect)to; return new Rect(L(a.x, b.x, f), L(a.y, b.y, f), L(a.width, b.width, f), L(a.height, b.height, f)); }
		}
		return to;
	}

	// The eased fraction for t in 0..1 (0 at 0, 1 at 1).
	static float Ease(EaseType type, float t)
	{
		double x = t;
		const double Back = 1.70158, BackInOut = Back * 1.525;
		switch (type)
		{
			case EaseType.easeInQuad: return (float)(x * x);
			case EaseType.easeOutQuad: return (float)(x * (2 - x));
			case EaseType.easeInOutQuad: return (float)(x < 0.5 ? 2 * x * x : 1 - Math.Pow(-2 * x + 2, 2) / 2);
			case EaseType.easeInCubic: return (float)(x * x * x);
			case EaseType.easeOutCubic: return (float)(1 + Math.Pow(x - 1, 3));
			case EaseType.easeInOutCubic: return (float)(x < 0.5 ? 4 * x * x * x : 1 - Math.Pow(-2 * x + 2, 3) / 2);
			case EaseType.easeInQuart: return (float)Math.Pow(x, 4);
			case EaseType.easeOutQuart: return (float)(1 - Math.Pow(1 - x, 4));
			case EaseType.easeInOutQuart: return (float)(x < 0.5 ? 8 * Math.Pow(x, 4) : 1 - Math.Pow(-2 * x + 2, 4) / 2);
			case EaseType.easeInQuint: return (float)Math.Pow(x, 5);
			case EaseType.easeOutQuint: return (float)(1 - Math.Pow(1 - x, 5));
			case EaseType.easeInOutQuint: return (float)(x < 0.5 ? 16 * Math.Pow(x, 5) : 1 - Math.Pow(-2 * x + 2, 5) / 2);
			case EaseType.easeInSine: return (float)(1 - Math.Cos(x * Math.PI / 2));
			case EaseType.easeOutSine: return (float)Math.Sin(x * Math.PI / 2);
			case EaseType.easeInOutSine: return (float)(-(Math.Cos(Math.PI * x) - 1) / 2);
			case EaseType.easeInExpo: return (float)Math.Pow(2, 10 * (x - 1));
			case EaseType.easeOutExpo: return (float)(1 - Math.Pow(2, -10 * x));
			case EaseType.easeInOutExpo: return (float)(x < 0.5 ? Math.Pow(2, 20 * x - 10) / 2 : (2 - Math.Pow(2, -20 * x + 10)) / 2);
			case EaseType.easeInCirc: return (float)(1 - Math.Sqrt(1 - x * x));
			case EaseType.easeOutCirc: return (float)Math.Sqrt(1 - (x - 1) * (x - 1));
			case EaseType.easeInOutCirc: return (float)(x < 0.5 ? (1 - Math.Sqrt(1 - 4 * x * x)) / 2 : (Math.Sqrt(1 - Math.Pow(-2 * x + 2, 2)) + 1) / 2);
			case EaseType.spring:
				// Overshoots the end and settles on it with a damped swing.
				return (float)(1 - Math.Pow(1 - x, 2.2) * Math.Cos(x * Math.PI * (0.5 + 2.5 * x * x)));
			case EaseType.easeInBounce: return (float)(1 - BounceOut(1 - x));
			case EaseType.easeOutBounce: return (float)BounceOut(x);
			case EaseType.easeInOutBounce: return (float)(x < 0.5 ? (1 - BounceOut(1 - 2 * x)) / 2 : (1 + BounceOut(2 * x - 1)) / 2);
			case EaseType.easeInBack: return (float)(x * x * ((Back + 1) * x - Back));
			case EaseType.easeOutBack: { double y = x - 1; return (float)(1 + y * y * ((Back + 1) * y + Back)); }
			case EaseType.easeInOutBack:
				if (x < 0.5) { double y = 2 * x; return (float)(y * y * ((BackInOut + 1) * y - BackInOut) / 2); }
				else { double y = 2 * x - 2; return (float)((y * y * ((BackInOut + 1) * y + BackInOut) + 2) / 2); }
			case EaseType.easeInElastic: return (float)-Elastic(x - 1, 0.3);
			case EaseType.easeOutElastic: return (float)(1 + Math.Pow(2, -10 * x) * Math.Sin((x - 0.3 / 4) * 2 * Math.PI / 0.3));
			case EaseType.easeInOutElastic:
				if (x < 0.5) return (float)(-Elastic(2 * x - 1, 0.45) / 2);
				return (float)(1 + Math.Pow(2, -10 * (2 * x - 1)) * Math.Sin((2 * x - 1 - 0.45 / 4) * 2 * Math.PI / 0.45) / 2);
			default: return t;    // linear, and punch (no end-to-end curve)
		}
	}

	// 2^(10u) * sin((u - p/4) * 2pi / p), u <= 0: the growing swing of the elastic curves.
	static double Elastic(double u, double p) { return Math.Pow(2, 10 * u) * Math.Sin((u - p / 4) * 2 * Math.PI / p); }

	static double BounceOut(double x)
	{
		const double n = 7.5625, d = 2.75;
		if (x < 1 / d) return n * x * x;
		if (x < 2 / d) { x -= 1.5 / d; return n * x * x + 0.75; }
		if (x < 2.5 / d) { x -= 2.25 / d; return n * x * x + 0.9375; }
		x -= 2.625 / d;
		return n * x * x + 0.984375;
	}
}
