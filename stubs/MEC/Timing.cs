// Stand-in for MEC (More Effective Coroutines): a small scheduler of IEnumerator<float> coroutines that the player loop drives segment by segment.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
	/// <summary>The part of the frame in which a coroutine runs.</summary>
	public enum Segment
	{
		Update,
		FixedUpdate,
		LateUpdate,
		SlowUpdate
	}

	/// <summary>Names one started coroutine. The default handle names none.</summary>
	public struct CoroutineHandle : IEquatable<CoroutineHandle>
	{
		private readonly int _key;

		internal CoroutineHandle(int key)
		{
			_key = key;
		}

		internal int Key => _key;

		/// <summary>True for a handle that RunCoroutine gave out, also after its coroutine ended.</summary>
		public bool IsValid => _key != 0;

		public bool Equals(CoroutineHandle other) => _key == other._key;
		public override bool Equals(object other) => other is CoroutineHandle handle && Equals(handle);
		public override int GetHashCode() => _key;
		public static bool operator ==(CoroutineHandle a, CoroutineHandle b) => a._key == b._key;
		public static bool operator !=(CoroutineHandle a, CoroutineHandle b) => a._key != b._key;
	}

	public static class Timing
	{
		/// <summary>How often SlowUpdate runs, in real seconds: about 7 times a second.</summary>
		private const float TimeBetweenSlowUpdateCalls = 1f / 7f;

		private sealed class Routine
		{
			public int key;
			public IEnumerator<float> enumerator;
			public Segment segment;
			public float resumeAt;
			public int scheduledTick;
			public bool done;
		}

		private static readonly List<Routine>[] s_Routines =
		{
			new List<Routine>(), new List<Routine>(), new List<Routine>(), new List<Routine>()
		};
		private static readonly Dictionary<int, Routine> s_ByKey = new Dictionary<int, Routine>();
		private static int s_NextKey;
		private static int s_FixedRuns, s_SlowRuns;
		private static float s_LastSlowUpdate = float.NegativeInfinity;
		private static float s_SlowDeltaTime = TimeBetweenSlowUpdateCalls;

		// The segment whose time LocalTime and DeltaTime report; null between segments.
		private static Segment? s_Current;

		/// <summary>The time of the running segment: scaled game time, or real time in SlowUpdate.</summary>
		public static float LocalTime => LocalTimeOf(s_Current ?? Segment.Update);

		/// <summary>The time since the running segment last ran.</summary>
		public static float DeltaTime => DeltaTimeOf(s_Current ?? Segment.Update);

		private static float LocalTimeOf(Segment segment) => segment == Segment.SlowUpdate ? Time.realtimeSinceStartup : Time.time;

		private static float DeltaTimeOf(Segment segment) => segment == Segment.SlowUpdate ? s_SlowDeltaTime : Time.deltaTime;

		/// <summary>A count that moves on each time the segment gets a new chance to run its coroutines.</summary>
		private static int TickOf(Segment segment)
		{
			switch (segment)
			{
				case Segment.FixedUpdate:
					return s_FixedRuns;
				case Segment.SlowUpdate:
					return s_SlowRuns;
				default:
					return Time.frameCount;
			}
		}

		public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine) => RunCoroutine(coroutine, Segment.Update);

		/// <summary>Runs the coroutine at once up to its first yield, then in <paramref name="segment"/> from a later frame on.</summary>
		public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment)
		{
			if (coroutine == null)
			{
				return new CoroutineHandle();
			}
			Routine routine = new Routine { key = ++s_NextKey, enumerator = coroutine, segment = segment };
			s_ByKey.Add(routine.key, routine);
			s_Routines[(int)segment].Add(routine);

			Segment? previous = s_Current;
			s_Current = segment;
			try
			{
				Step(routine);
			}
			finally
			{
				s_Current = previous;
			}
			return new CoroutineHandle(routine.key);
		}

		/// <summary>A yield value that resumes the coroutine <paramref name="waitTime"/> seconds from now.</summary>
		public static float WaitForSeconds(float waitTime) => LocalTime + waitTime;

		/// <summary>Calls <paramref name="action"/> after <paramref name="delay"/> seconds.</summary>
		public static CoroutineHandle CallDelayed(float delay, Action action)
		{
			return action == null ? new CoroutineHandle() : RunCoroutine(_CallDelayed(delay, action));
		}

		/// <summary>Calls <paramref name="action"/> after <paramref name="delay"/> seconds unless <paramref name="cancelWith"/> is gone by then.</summary>
		public static CoroutineHandle CallDelayed(float delay, Action action, GameObject cancelWith)
		{
			return action == null ? new CoroutineHandle() : RunCoroutine(_CallDelayed(delay, action).CancelWith(cancelWith));
		}

		/// <summary>Calls <paramref name="onUpdate"/> every frame for <paramref name="timeframe"/> seconds, then <paramref name="onDone"/>.</summary>
		public static CoroutineHandle CallContinuously(float timeframe, Action onUpdate, Action onDone = null)
		{
			return onUpdate == null ? new CoroutineHandle() : RunCoroutine(_CallPeriodically(timeframe, 0f, onUpdate, onDone));
		}

		/// <summary>Calls <paramref name="action"/> every <paramref name="period"/> seconds (0: every frame) for <paramref name="timeframe"/> seconds, then <paramref name="onDone"/>.</summary>
		public static CoroutineHandle CallPeriodically(float timeframe, float period, Action action, Action onDone = null)
		{
			return CallPeriodically(timeframe, period, action, Segment.Update, onDone);
		}

		public static CoroutineHandle CallPeriodically(float timeframe, float period, Action action, Segment segment, Action onDone = null)
		{
			return action == null ? new CoroutineHandle() : RunCoroutine(_CallPeriodically(timeframe, period, action, onDone), segment);
		}

		/// <summary>Ends the coroutine of the handle; returns how many ended (0 or 1).</summary>
		public static int KillCoroutines(CoroutineHandle handle)
		{
			if (!s_ByKey.TryGetValue(handle.Key, out Routine routine))
			{
				return 0;
			}
			End(routine);
			return 1;
		}

		private static IEnumerator<float> _CallDelayed(float delay, Action action)
		{
			yield return WaitForSeconds(delay);
			action();
		}

		private static IEnumerator<float> _CallPeriodically(float timeframe, float period, Action action, Action onDone)
		{
			float end = LocalTime + timeframe;
			while (LocalTime <= end)
			{
				yield return WaitForSeconds(period);
				if (LocalTime > end)
				{
					break;
				}
				action();
			}
			onDone?.Invoke();
		}

		/// <summary>
		/// The player loop's entry: runs every coroutine of the segment whose time has come.
		/// Update also runs SlowUpdate when its interval has passed.
		/// </summary>
		internal static void Internal_RunSegment(Segment segment)
		{
			switch (segment)
			{
				case Segment.FixedUpdate:
					s_FixedRuns++;
					break;
				case Segment.SlowUpdate:
					s_SlowRuns++;
					break;
			}
			Run(segment);

			if (segment == Segment.Update && Time.realtimeSinceStartup - s_LastSlowUpdate >= TimeBetweenSlowUpdateCalls)
			{
				float now = Time.realtimeSinceStartup;
				s_SlowDeltaTime = float.IsNegativeInfinity(s_LastSlowUpdate) ? TimeBetweenSlowUpdateCalls : now - s_LastSlowUpdate;
				s_LastSlowUpdate = now;
				Internal_RunSegment(Segment.SlowUpdate);
			}
		}

		private static void Run(Segment segment)
		{
			List<Routine> routines = s_Routines[(int)segment];
			Segment? previous = s_Current;
			s_Current = segment;
			try
			{
				int tick = TickOf(segment);
				float now = LocalTimeOf(segment);
				// Coroutines started while this runs were already stepped once and wait for a later run.
				int count = routines.Count;
				for (int i = 0; i < count; i++)
				{
					Routine routine = routines[i];
					if (!routine.done && tick > routine.scheduledTick && now >= routine.resumeAt)
					{
						Step(routine);
					}
				}
				routines.RemoveAll(r => r.done);
			}
			finally
			{
				s_Current = previous;
			}
		}

		/// <summary>Moves the coroutine on to its next yield; it ends when it finishes or throws.</summary>
		private static void Step(Routine routine)
		{
			bool more;
			try
			{
				more = routine.enumerator.MoveNext();
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
				more = false;
			}
			if (routine.done)
			{
				// Killed from inside its own step.
				return;
			}
			if (!more)
			{
				End(routine);
				return;
			}
			routine.resumeAt = routine.enumerator.Current;
			routine.scheduledTick = TickOf(routine.segment);
		}

		private static void End(Routine routine)
		{
			if (routine.done)
			{
				return;
			}
			// Run drops it from its segment's list.
			routine.done = true;
			s_ByKey.Remove(routine.key);
		}
	}
}

/// <summary>MEC's extension, in the global namespace as MEC has it.</summary>
public static class MECExtensionMethods
{
	/// <summary>Ends the coroutine at its next step once <paramref name="gameObject"/> is destroyed or null.</summary>
	public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
	{
		while (gameObject != null && coroutine.MoveNext())
		{
			yield return coroutine.Current;
		}
	}
}
