// Stand-in for UnityEngine.Events: UnityEvent with the listeners that the scene (the host) or code adds, called in order by Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>
	/// Listeners are kept in a serialized list, so that a copy made by Instantiate keeps them, as Unity keeps the calls that a scene set.
	/// </summary>
	[Serializable]
	public class UnityEvent
	{
		[SerializeField] private List<UnityAction> m_Calls = new List<UnityAction>();

		public void AddListener(UnityAction call) => m_Calls.Add(call);
		public void RemoveListener(UnityAction call) => m_Calls.Remove(call);
		public void RemoveAllListeners() => m_Calls.Clear();

		public void Invoke()
		{
			foreach (UnityAction call in m_Calls.ToArray())
			{
				call();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		[SerializeField] private List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
		public void RemoveListener(UnityAction<T0> call) => m_Calls.Remove(call);
		public void RemoveAllListeners() => m_Calls.Clear();

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in m_Calls.ToArray())
			{
				call(arg0);
			}
		}
	}
}
