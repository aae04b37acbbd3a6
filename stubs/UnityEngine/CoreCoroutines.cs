// Stand-in for Unity's coroutines and yield instructions: routines of a MonoBehaviour resumed by the player loop as their yields ask.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	/// <summary>A running routine; yielding it waits until it ends.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal bool m_Done;
		// What the routine yielded last, and when it may go on.
		internal object m_Wait;
		internal int m_ReadyFrame;
		internal double m_ResumeTime;

		internal Coroutine()
		{
		}
	}

	/// <summary>Waits the given seconds of scaled game time.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	/// <summary>Waits until the end of the frame, after LateUpdate.</summary>
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>A yield that keeps the routine waiting while keepWaiting is true (checked once a frame).</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset()
		{
		}
	}

	/// <summary>Waits the given seconds of unscaled time (Time.realtimeSinceStartup), counted from when it is made.</summary>
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private readonly double m_Until;

		public WaitForSecondsRealtime(float time)
		{
			m_Until = CoreTime.RealTime + time;
		}

		public override bool keepWaiting => CoreTime.RealTime < m_Until - 1e-6;
	}

	/// <summary>Waits while the predicate is true.</summary>
	public sealed class WaitWhile : CustomYieldInstruction
	{
		private readonly Func<bool> m_Predicate;

		public WaitWhile(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting => m_Predicate();
	}

	/// <summary>A scene load or unload that the player loop finishes on a later frame.</summary>
	public class AsyncOperation : YieldInstruction
	{
		private Action<AsyncOperation> m_Completed;

		public bool isDone { get; internal set; }
		public float progress => isDone ? 1f : 0f;

		/// <summary>Raised when the operation is done; a handler added after that is called at once, as in Unity.</summary>
		public event Action<AsyncOperation> completed
		{
			add
			{
				if (isDone)
				{
					value?.Invoke(this);
				}
				else
				{
					m_Completed += value;
				}
			}
			remove => m_Completed -= value;
		}

		internal void Internal_Complete()
		{
			isDone = true;
			Action<AsyncOperation> handlers = m_Completed;
			m_Completed = null;
			handlers?.Invoke(this);
		}
	}

	internal static class CoreCoroutines
	{
		private static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				Debug.LogError("StartCoroutine: the routine is null");
				return null;
			}
			if (!owner || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the the game object '{owner?.name}' is inactive!");
				return null;
			}
			var coroutine = new Coroutine { m_Owner = owner, m_Routine = routine };
			s_Running.Add(coroutine);
			Advance(coroutine);
			return coroutine;
		}

		internal static void Stop(Coroutine coroutine)
		{
			if (coroutine != null)
			{
				Finish(coroutine);
			}
		}

		internal static void StopAllOf(MonoBehaviour owner)
		{
			foreach (Coroutine coroutine in s_Running.ToArray())
			{
				if (ReferenceEquals(coroutine.m_Owner, owner))
				{
					Finish(coroutine);
				}
			}
		}

		internal static void StopAllOn(GameObject go)
		{
			foreach (Coroutine coroutine in s_Running.ToArray())
			{
				if (ReferenceEquals(coroutine.m_Owner.m_GameObject, go))
				{
					Finish(coroutine);
				}
			}
		}

		private static void Finish(Coroutine coroutine)
		{
			coroutine.m_Done = true;
			s_Running.Remove(coroutine);
		}

		// Runs the routine to its next yield and notes what it waits for.
		private static void Advance(Coroutine coroutine)
		{
			bool more;
			try
			{
				more = coroutine.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e, coroutine.m_Owner);
				more = false;
			}
			if (!more || coroutine.m_Done)
			{
				Finish(coroutine);
				// The routines that waited for this one go on at once.
				foreach (Coroutine waiter in s_Running.ToArray())
				{
					if (ReferenceEquals(waiter.m_Wait, coroutine) && !waiter.m_Done && waiter.m_Owner && waiter.m_Owner.m_GameObject.activeInHierarchy)
					{
						Advance(waiter);
					}
				}
				return;
			}
			object wait = coroutine.m_Routine.Current;
			coroutine.m_ReadyFrame = CoreTime.FrameCount + 1;
			switch (wait)
			{
				case WaitForSeconds seconds:
					coroutine.m_ResumeTime = CoreTime.Time + seconds.m_Seconds;
					break;
				case CustomYieldInstruction _:
					break;
				case IEnumerator nested:
					// A nested routine runs as a routine of the same owner, and this one waits for it.
					wait = Start(coroutine.m_Owner, nested);
					break;
			}
			coroutine.m_Wait = wait;
		}

		private static bool IsReady(Coroutine coroutine, bool endOfFrame)
		{
			object wait = coroutine.m_Wait;
			if (wait is WaitForEndOfFrame)
			{
				return endOfFrame;
			}
			if (endOfFrame || CoreTime.FrameCount < coroutine.m_ReadyFrame)
			{
				return false;
			}
			switch (wait)
			{
				case WaitForSeconds _:
					return CoreTime.Time >= coroutine.m_ResumeTime - 1e-6;
				case CustomYieldInstruction custom:
					return !custom.keepWaiting;
				case Coroutine other:
					return other.m_Done;
				case AsyncOperation operation:
					return operation.isDone;
				default:
					return true;
			}
		}

		/// <summary>The coroutine step of the loop: after Update, or at the end of the frame for WaitForEndOfFrame.</summary>
		internal static void Run(bool endOfFrame)
		{
			foreach (Coroutine coroutine in s_Running.ToArray())
			{
				if (coroutine.m_Done)
				{
					continue;
				}
				if (!coroutine.m_Owner || !coroutine.m_Owner.m_GameObject.activeInHierarchy)
				{
					Finish(coroutine);
					continue;
				}
				if (IsReady(coroutine, endOfFrame))
				{
					Advance(coroutine);
				}
			}
		}
	}
}
