// Stand-in for DOTween (DG.Tweening, with its UI and sprite modules): a tween moves its value over its duration on
// the frame loop, then runs OnComplete; sequences, delays, loops, eases and relative values as src calls them.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Stubs;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease { Linear, InSine, OutSine, OutQuad, InCubic, InQuart, OutQuart, OutQuint, OutCirc, InBack, OutBack, InOutBack, OutElastic, OutBounce }
	public enum LoopType { Restart, Yoyo }
	public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }

	public abstract class Tween
	{
		internal object target;
		internal float duration, delay, elapsed;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease;
		internal bool relative, started, completed, killed, paused, inSequence;
		internal TweenCallback onComplete, onStart;

		internal float Full => loops < 0 ? float.PositiveInfinity : duration * loops;

		// Captures the start values (when the tween first runs, after its delay).
		internal abstract void Begin();
		internal abstract void Render(float position);

		// The time inside one loop, as the loop type gives it.
		internal float InLoop(float position)
		{
			if (duration <= 0) return 1f;
			int loop = (int)Math.Floor(position / duration);
			float local = position - loop * duration;
			if (loops >= 0 && loop >= loops) { loop = loops - 1; local = duration; }
			float t = local / duration;
			return loopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - t : t;
		}

		internal void Start()
		{
			if (started) return;
			started = true;
			Begin();
			DOTween.Fire(onStart);
		}

		internal void Update(float dt)
		{
			if (killed || completed || paused) return;
			elapsed += dt;
			if (elapsed < delay) return;
			Start();
			float position = Math.Min(elapsed - delay, Full);
			Render(position);
			if (position >= Full) Finish();
		}

		internal void Finish()
		{
			if (completed) return;
			Start();
			if (loops >= 0) Render(Full);
			completed = true;
			DOTween.Fire(onComplete);
		}
	}

	public abstract class Tweener : Tween { }

	public sealed class Sequence : Tween
	{
		readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
		readonly List<(float at, TweenCallback callback)> callbacks = new List<(float, TweenCallback)>();
		readonly HashSet<int> fired = new HashSet<int>();
		float lastInsert;
		int loopDone;

		internal Sequence() { ease = Ease.Linear; }

		internal Sequence Insert(float at, Tween t)
		{
			at += t.delay;
			t.delay = 0;
			t.inSequence = true;
			DOTween.active.Remove(t);
			items.Add((at, t));
			lastInsert = at;
			duration = Math.Max(duration, at + t.Full);
			return this;
		}

		internal Sequence Append(Tween t) => Insert(duration, t);
		internal Sequence Join(Tween t) => Insert(lastInsert, t);

		internal Sequence InsertCallback(float at, TweenCallback callback)
		{
			callbacks.Add((at, callback));
			duration = Math.Max(duration, at);
			return this;
		}

		internal override void Begin() { }

		internal override void Render(float position)
		{
			int loop = duration <= 0 ? 0 : (int)Math.Min(Math.Floor(position / duration), loops < 0 ? int.MaxValue : loops - 1);
			if (loop != loopDone)
			{
				// A new loop starts the parts over from their start values.
				foreach (var (_, t) in items) { t.completed = false; if (t.started) t.Render(0); }
				fired.Clear();
				loopDone = loop;
			}
			float local = duration <= 0 ? 0 : DOTween.Eased(ease, InLoop(position)) * duration;
			foreach (var (at, t) in items.ToList())
			{
				if (local < at || t.killed) continue;
				t.Start();
				float p = Math.Min(local - at, t.Full);
				try { t.Render(p); }
				catch (Exception) { t.killed = true; continue; }
				if (p >= t.Full && !t.completed) { t.completed = true; DOTween.Fire(t.onComplete); }
			}
			for (int i = 0; i < callbacks.Count; i++)
				if (local >= callbacks[i].at && fired.Add(i)) DOTween.Fire(callbacks[i].callback);
		}
	}

	public static class DOTween
	{
		internal static readonly List<Tween> active = new List<Tween>();

		public static Sequence Sequence()
		{
			var s = new Sequence();
			active.Add(s);
			return s;
		}

		public static bool IsTweening(object targetOrId) => active.Any(t => Equals(t.target, targetOrId) && !t.killed && !t.completed);

		internal static void Fire(TweenCallback callback)
		{
			try { callback?.Invoke(); }
			catch (Exception e) { Engine.Report(e); }
		}

		// One frame of every running tween; a tween whose target is gone, or that fails, is killed (DOTween's safe mode).
		internal static void Tick(float dt)
		{
			foreach (Tween t in active.ToList())
			{
				if (t.target is UnityEngine.Object o && o == null) t.killed = true;
				if (!t.killed)
				{
					try { t.Update(dt); }
					catch (Exception) { t.killed = true; }
				}
				if (t.killed || t.completed) active.Remove(t);
			}
		}

		internal static void Clear() => active.Clear();

		internal static TweenerCore<T1, T2, TOptions> To<T1, T2, TOptions>(object target, float duration, Func<bool, Action<float>> prepare)
			where TOptions : struct
		{
			var t = new TweenerCore<T1, T2, TOptions>(prepare) { target = target, duration = duration, ease = Ease.OutQuad };
			active.Add(t);
			return t;
		}

		internal static int ForTarget(object target, Action<Tween> action)
		{
			List<Tween> found = active.Where(t => ReferenceEquals(t.target, target) && !t.killed).ToList();
			foreach (Tween t in found) action(t);
			return found.Count;
		}

		internal static float Eased(Ease ease, float t)
		{
			const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1f;
			float u = t - 1f;
			switch (ease)
			{
				case Ease.InSine: return 1f - MathF.Cos(t * MathF.PI / 2f);
				case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2f);
				case Ease.OutQuad: return 1f - u * u;
				case Ease.InCubic: return t * t * t;
				case Ease.InQuart: return t * t * t * t;
				case Ease.OutQuart: return 1f - u * u * u * u;
				case Ease.OutQuint: return 1f + u * u * u * u * u;
				case Ease.OutCirc: return MathF.Sqrt(1f - u * u);
				case Ease.InBack: return c3 * t * t * t - c1 * t * t;
				case Ease.OutBack: return 1f + c3 * u * u * u + c1 * u * u;
				case Ease.InOutBack:
					return t < 0.5f ? (4f * t * t * ((c2 + 1f) * 2f * t - c2)) / 2f
						: ((2f * t - 2f) * (2f * t - 2f) * ((c2 + 1f) * (t * 2f - 2f) + c2) + 2f) / 2f;
				case Ease.OutElastic:
					return t <= 0f ? 0f : t >= 1f ? 1f : MathF.Pow(2f, -10f * t) * MathF.Sin((t * 10f - 0.75f) * (2f * MathF.PI / 3f)) + 1f;
				case Ease.OutBounce:
					const float n1 = 7.5625f, d1 = 2.75f;
					if (t < 1f / d1) return n1 * t * t;
					if (t < 2f / d1) { t -= 1.5f / d1; return n1 * t * t + 0.75f; }
					if (t < 2.5f / d1) { t -= 2.25f / d1; return n1 * t * t + 0.9375f; }
					t -= 2.625f / d1;
					return n1 * t * t + 0.984375f;
				default: return t;
			}
		}
	}

	public static class TweenSettingsExtensions
	{
		public static Sequence Append(this Sequence s, Tween t) => s.Append(t);
		public static Sequence Join(this Sequence s, Tween t) => s.Join(t);
		public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) => s.InsertCallback(atPosition, callback);
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
		public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
	}

	public static class TweenExtensions
	{
		public static void Complete(this Tween t)
		{
			if (t is null || t.killed || t.inSequence || t.loops < 0) return;
			t.Finish();
			DOTween.active.Remove(t);
		}

		public static bool IsActive(this Tween t) => !t.killed && !t.completed;

		public static void Kill(this Tween t)
		{
			t.killed = true;
			DOTween.active.Remove(t);
		}
	}

	// The shortcuts: each reads its start value when the tween starts and writes the value between start and end.
	public static class ShortcutExtensions
	{
		internal static TweenerCore<Vector3, Vector3, VectorOptions> Move(object target, Func<Vector3> get, Action<Vector3> set, Func<Vector3, bool, Vector3> end, float duration) =>
			DOTween.To<Vector3, Vector3, VectorOptions>(target, duration, rel =>
			{
				Vector3 s = get(), e = end(s, rel);
				return t => set(Vector3.LerpUnclamped(s, e, t));
			});

		internal static TweenerCore<Color, Color, ColorOptions> Tint(object target, Func<Color> get, Action<Color> set, Func<Color, bool, Color> end, float duration) =>
			DOTween.To<Color, Color, ColorOptions>(target, duration, rel =>
			{
				Color s = get(), e = end(s, rel);
				return t => set(new Color(s.r + (e.r - s.r) * t, s.g + (e.g - s.g) * t, s.b + (e.b - s.b) * t, s.a + (e.a - s.a) * t));
			});

		static Vector3 With(Vector3 v, int axis, float value) { v[axis] = value; return v; }

		public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, float duration) =>
			Tint(target, () => target.color, c => target.color = c, (s, rel) => rel ? s + endValue : endValue, duration);

		public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
			DOTween.To<Quaternion, Vector3, QuaternionOptions>(target, duration, rel =>
			{
				Quaternion sq = target.rotation, sl = target.localRotation;
				Vector3 se = target.eulerAngles, e = rel ? se + endValue : endValue;
				if (mode == RotateMode.LocalAxisAdd) return t => target.localRotation = sl * Quaternion.Euler(endValue * t);
				if (mode == RotateMode.FastBeyond360 || rel) return t => target.eulerAngles = Vector3.LerpUnclamped(se, e, t);
				Quaternion eq = Quaternion.Euler(e);
				return t => target.rotation = Quaternion.Lerp(sq, eq, t);
			});

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration) =>
			Move(target, () => target.position, v => target.position = v, (s, rel) => rel ? s + endValue : endValue, duration);

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration) =>
			Move(target, () => target.position, v => target.position = v, (s, rel) => With(s, 0, rel ? s.x + endValue : endValue), duration);

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration) =>
			Move(target, () => target.position, v => target.position = v, (s, rel) => With(s, 1, rel ? s.y + endValue : endValue), duration);

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration) =>
			Move(target, () => target.localPosition, v => target.localPosition = v, (s, rel) => With(s, 0, rel ? s.x + endValue : endValue), duration);

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) =>
			Move(target, () => target.localScale, v => target.localScale = v, (s, rel) => rel ? s + endValue : endValue, duration);

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration) =>
			target.DOScale(new Vector3(endValue, endValue, endValue), duration);

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration) =>
			Move(target, () => target.localScale, v => target.localScale = v, (s, rel) => With(s, 0, rel ? s.x + endValue : endValue), duration);

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform target, float endValue, float duration) =>
			Move(target, () => target.localScale, v => target.localScale = v, (s, rel) => With(s, 1, rel ? s.y + endValue : endValue), duration);

		static readonly System.Random shake = new System.Random(0);

		// Random offsets around the start position that shrink to nothing; it ends where it began.
		public static Tweener DOShakePosition(this Transform target, float duration, float strength) =>
			DOTween.To<Vector3, Vector3, VectorOptions>(target, duration, rel =>
			{
				Vector3 s = target.localPosition;
				return t =>
				{
					float k = t >= 1f ? 0f : strength * (1f - t);
					target.localPosition = s + new Vector3((float)shake.NextDouble() * 2f - 1f, (float)shake.NextDouble() * 2f - 1f, 0f) * k;
				};
			});

		public static int DOComplete(this Component target) => DOTween.ForTarget(target, t => t.Complete());
		public static int DOComplete(this Material target) => DOTween.ForTarget(target, t => t.Complete());

		// Back to the start values, paused.
		public static int DORewind(this Component target) => DOTween.ForTarget(target, t =>
		{
			if (t.started) t.Render(0);
			t.elapsed = 0;
			t.paused = true;
		});
	}

	public static class DOTweenModuleUI
	{
		public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration) =>
			ShortcutExtensions.Tint(target, () => target.color, c => target.color = c, (s, rel) => rel ? s + endValue : endValue, duration);

		public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration) =>
			ShortcutExtensions.Tint(target, () => target.color, c => target.color = c, (s, rel) => new Color(s.r, s.g, s.b, rel ? s.a + endValue : endValue), duration);

		public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration) =>
			DOTween.To<float, float, FloatOptions>(target, duration, rel =>
			{
				float s = target.alpha, e = rel ? s + endValue : endValue;
				return t => target.alpha = s + (e - s) * t;
			});

		public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration) =>
			DOTween.To<float, float, FloatOptions>(target, duration, rel =>
			{
				float s = target.fillAmount, e = Mathf.Clamp01(rel ? s + endValue : endValue);
				return t => target.fillAmount = s + (e - s) * t;
			});

		/// <summary>
		/// Snapping is ignored in this stub, unlike DOTween, where true rounds the tweened values
		/// to whole numbers; DOAnchorPosY ignores it in the same way.
		/// </summary>
		public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
			Anchor(target, endValue, 0, duration);

		public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
			Anchor(target, endValue, 1, duration);

		static TweenerCore<Vector2, Vector2, VectorOptions> Anchor(RectTransform target, float endValue, int axis, float duration) =>
			DOTween.To<Vector2, Vector2, VectorOptions>(target, duration, rel =>
			{
				Vector2 s = target.anchoredPosition, e = s;
				if (axis == 0) e.x = rel ? s.x + endValue : endValue; else e.y = rel ? s.y + endValue : endValue;
				return t => target.anchoredPosition = s + (e - s) * t;
			});
	}

	public static class DOTweenModuleSprite
	{
		public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration) =>
			ShortcutExtensions.Tint(target, () => target.color, c => target.color = c, (s, rel) => rel ? s + endValue : endValue, duration);
	}
}

namespace DG.Tweening.Core
{
	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
	{
		readonly Func<bool, Action<float>> prepare;
		Action<float> apply;

		internal TweenerCore(Func<bool, Action<float>> prepare) { this.prepare = prepare; }

		internal override void Begin() => apply = prepare(relative);
		internal override void Render(float position) => apply(DOTween.Eased(ease, InLoop(position)));
	}
}

namespace DG.Tweening.Plugins.Options
{
	public struct ColorOptions { }
	public struct FloatOptions { }
	public struct VectorOptions { }
	public struct QuaternionOptions { }
}
