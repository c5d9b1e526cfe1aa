// Stand-in for PlayMaker's actions (written fresh from PlayMaker's documented behaviour): the base
// of an action (OnEnter, OnUpdate each frame until Finish, OnExit), ComponentAction<T> and
// EaseFsmAction, which eases fromFloats to toFloats over time.
using System;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public abstract class FsmStateAction
	{
		public Fsm Fsm { get; private set; }
		public GameObject Owner { get; private set; }
		public bool Finished { get; private set; }

		public virtual void Reset() { }
		public virtual void OnEnter() { }
		public virtual void OnUpdate() { }
		public virtual void OnExit() { }
		// An editor check of the fields: the error text, or null when they are fine.
		public virtual string ErrorCheck() { return null; }

		// Stops OnUpdate; the running FSM then calls OnExit.
		public void Finish() { Finished = true; }

		public void LogWarning(string text) { Debug.LogWarning("[PlayMaker] " + PlayMakerFSM.PathOf(Owner) + ": " + GetType().Name + ": " + text); }

		internal void Init(Fsm fsm)
		{
			Fsm = fsm;
			Owner = fsm.GameObject;
			Finished = false;
		}
	}
}

namespace HutongGames.PlayMaker.Actions
{
	// An action on a component of type T.
	public abstract class ComponentAction<T> : FsmStateAction where T : Component { }

	// Eases each of fromFloats to toFloats into resultFloats over `time` seconds (or at `speed`
	// units a second) after `delay`, calling UpdateCallback each frame. At the end it sets
	// finishAction; a derived action writes its final value and sets `finished`, and on the next
	// update the action finishes and sends finishEvent.
	public abstract class EaseFsmAction : FsmStateAction
	{
		public enum EaseType
		{
			easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
			easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
			easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
			easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, bounce,
			easeInBack, easeOutBack, easeInOutBack, elastic, punch
		}

		public FsmFloat time = 1f;
		public FsmFloat speed = new FsmFloat { UseVariable = true };
		public FsmFloat delay = new FsmFloat { UseVariable = true };
		public EaseType easeType = EaseType.linear;
		public FsmBool reverse = new FsmBool { UseVariable = true };
		public FsmEvent finishEvent;
		public bool realTime;

		protected Action UpdateCallback;
		protected float[] fromFloats = new float[0];
		protected float[] toFloats = new float[0];
		protected float[] resultFloats = new float[0];
		protected bool finishAction;
		protected bool finished;
		protected bool isRunning;

		float m_Waited, m_RunningTime;

		public override void Reset()
		{
			time = 1f;
			speed = new FsmFloat { UseVariable = true };
			delay = new FsmFloat { UseVariable = true };
			easeType = EaseType.linear;
			reverse = new FsmBool { UseVariable = true };
			finishEvent = null;
			realTime = false;
		}

		public override void OnEnter()
		{
			finishAction = finished = isRunning = false;
			m_Waited = m_RunningTime = 0f;
		}

		public override void OnUpdate()
		{
			if (finished)
			{
				Finish();
				if (finishEvent != null) Fsm.Event(finishEvent);
				return;
			}
			float dt = realTime ? Time.unscaledDeltaTime : Time.deltaTime;
			if (!isRunning && !finishAction)
			{
				float wait = delay == null || delay.IsNone ? 0f : delay.Value;
				m_Waited += dt;
				if (m_Waited < wait) return;
				isRunning = true;
				dt = m_Waited - wait;
			}
			if (!isRunning) return;

			m_RunningTime += dt;
			float duration = Duration();
			float percentage = duration > 0f ? Mathf.Clamp01(m_RunningTime / duration) : 1f;
			float t = reverse != null && !reverse.IsNone && reverse.Value ? 1f - percentage : percentage;
			int n = Math.Min(resultFloats.Length, Math.Min(fromFloats.Length, toFloats.Length));
			for (int i = 0; i < n; i++) resultFloats[i] = Ease(easeType, fromFloats[i], toFloats[i], t);
			if (UpdateCallback != null) UpdateCallback();
			if (percentage >= 1f)
			{
				isRunning = false;
				finishAction = true;
			}
		}

		public override void OnExit() { isRunning = false; }

		// `time`, or with `speed` set the time the largest change takes at that speed.
		float Duration()
		{
			if (speed != null && !speed.IsNone && speed.Value > 0f)
			{
				float distance = 0f;
				for (int i = 0; i < Math.Min(fromFloats.Length, toFloats.Length); i++) distance = Math.Max(distance, Math.Abs(toFloats[i] - fromFloats[i]));
				return distance / speed.Value;
			}
			return time == null ? 1f : time.Value;
		}

		static float Ease(EaseType type, float start, float end, float t)
		{
			return type == EaseType.punch ? start + end * Punch(t) : start + (end - start) * Curve(type, t);
		}

		// 0 at t = 0 and 1 at t = 1; the in/out/in-out families share an "in" curve.
		static float Curve(EaseType type, float t)
		{
			switch (type)
			{
				case EaseType.linear: return t;
				case EaseType.spring: return 1f - (float)Math.Cos(t * Math.PI * 4.5) * (float)Math.Pow(1f - t, 2.2);
				case EaseType.bounce: return Bounce(t);
				case EaseType.elastic: return t <= 0f || t >= 1f ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * 2 * Math.PI / 0.3) + 1);
				case EaseType.easeInBack: case EaseType.easeOutBack: case EaseType.easeInOutBack:
					return Family(type - EaseType.easeInBack, t, x => x * x * (2.70158f * x - 1.70158f));
			}
			int family = (int)type / 3, mode = (int)type % 3;
			switch (family)
			{
				case 0: case 1: case 2: case 3: return Family(mode, t, x => (float)Math.Pow(x, family + 2));
				case 4: return Family(mode, t, x => 1f - (float)Math.Cos(x * Math.PI / 2));
				case 5: return Family(mode, t, x => x <= 0f ? 0f : (float)Math.Pow(2, 10 * (x - 1)));
				default: return Family(mode, t, x => 1f - (float)Math.Sqrt(Math.Max(0f, 1f - x * x)));
			}
		}

		// mode 0: in; 1: out (the in curve mirrored); 2: in for the first half, out for the second.
		static float Family(int mode, float t, Func<float, float> curveIn)
		{
			if (mode == 0) return curveIn(t);
			if (mode == 1) return 1f - curveIn(1f - t);
			return t < 0.5f ? curveIn(2f * t) / 2f : 1f - curveIn(2f - 2f * t) / 2f;
		}

		static float Bounce(float t)
		{
			const float k = 7.5625f;
			if (t < 1f / 2.75f) return k * t * t;
			if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return k * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return k * t * t + 0.9375f; }
			t -= 2.625f / 2.75f; return k * t * t + 0.984375f;
		}

		// A shake that dies away: 0 at both ends.
		static float Punch(float t)
		{
			return t <= 0f || t >= 1f ? 0f : (float)(Math.Pow(2, -10 * t) * Math.Sin(t * 2 * Math.PI / 0.3));
		}
	}
}
