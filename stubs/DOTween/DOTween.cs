// Stand-in for DOTween (DG.Tweening): transform tweens and sequences. Tweens advance on game time
// (Engine.Tick, by Time.deltaTime, so they hold while paused), end exactly on the end value and
// then call OnComplete. A tween whose target was destroyed is dropped.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum LogBehaviour { Default, Verbose, ErrorsOnly }

	public abstract class Tween
	{
		internal TweenCallback onComplete;

		protected Tween() { DOTween.Add(this); }

		// Runs dt seconds; returns the time left over once the tween has ended, or -1 while it runs.
		internal abstract float Run(float dt);
	}

	public class Tweener : Tween
	{
		readonly Transform target;
		readonly float duration;
		readonly Func<Action<float>> startup; // takes the start value; gives the setter for a progress 0..1
		Action<float> apply;
		float elapsed;

		internal Tweener(Transform target, float duration, Func<Action<float>> startup)
		{
			this.target = target;
			this.duration = duration;
			this.startup = startup;
		}

		internal override float Run(float dt)
		{
			if (!target || !target.gameObject)
				return 0;
			if (apply == null)
				apply = startup();
			elapsed += dt;
			if (elapsed < duration)
			{
				float k = elapsed / duration;
				apply(1 - (1 - k) * (1 - k)); // DOTween's default ease, OutQuad
				return -1;
			}
			apply(1);
			if (onComplete != null)
				onComplete();
			return elapsed - duration;
		}
	}

	public class Sequence : Tween
	{
		readonly List<Tween> tweens = new List<Tween>();
		int index;

		// The tween then runs only inside the sequence, after the ones appended before it.
		public Sequence Append(Tween t)
		{
			DOTween.Remove(t);
			tweens.Add(t);
			return this;
		}

		internal override float Run(float dt)
		{
			for (; index < tweens.Count; index++)
			{
				dt = tweens[index].Run(dt);
				if (dt < 0)
					return -1;
			}
			if (onComplete != null)
				onComplete();
			return dt;
		}
	}

	public static class DOTween
	{
		static readonly List<Tween> running = new List<Tween>();

		static DOTween()
		{
			Engine.Tick += Update;
			Engine.OnReset += running.Clear;
		}

		public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour) { }

		public static Sequence Sequence() { return new Sequence(); }

		internal static void Add(Tween t) { running.Add(t); }
		internal static void Remove(Tween t) { running.Remove(t); }

		static void Update()
		{
			float dt = Time.deltaTime;
			foreach (Tween t in running.ToArray())
				if (running.Contains(t) && t.Run(dt) >= 0)
					running.Remove(t);
		}
	}

	public static class ShortcutExtensions
	{
		static Vector3 To(Vector3 a, Vector3 b, float k) { return k >= 1 ? b : a + (b - a) * k; }
		static float To(float a, float b, float k) { return k >= 1 ? b : a + (b - a) * k; }

		public static Tweener DOMove(this Transform t, Vector3 end, float duration)
		{
			return new Tweener(t, duration, () => { Vector3 a = t.position; return k => t.position = To(a, end, k); });
		}

		public static Tweener DOMoveX(this Transform t, float end, float duration)
		{
			return new Tweener(t, duration, () => {
				float a = t.position.x;
				return k => { Vector3 p = t.position; p.x = To(a, end, k); t.position = p; };
			});
		}

		public static Tweener DOMoveY(this Transform t, float end, float duration)
		{
			return new Tweener(t, duration, () => {
				float a = t.position.y;
				return k => { Vector3 p = t.position; p.y = To(a, end, k); t.position = p; };
			});
		}

		public static Tweener DOScale(this Transform t, Vector3 end, float duration)
		{
			return new Tweener(t, duration, () => { Vector3 a = t.localScale; return k => t.localScale = To(a, end, k); });
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}
}
