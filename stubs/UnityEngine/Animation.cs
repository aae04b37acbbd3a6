// Stand-in for UnityEngine.Animator and RuntimeAnimatorController: parameters, speed and controller are kept; nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
	}

	public sealed class Animator : Behaviour
	{
		private Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		private HashSet<string> m_Triggers = new HashSet<string>();

		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public void SetBool(string name, bool value) => m_Bools[name] = value;

		/// <summary>The trigger stays set until a transition would use it; there are no transitions here.</summary>
		public void SetTrigger(string name) => m_Triggers.Add(name);

		internal override void Internal_OnCloned(Component original)
		{
			RenderCommon.CopyEngineFields(original, this);
			m_Bools = new Dictionary<string, bool>(m_Bools);
			m_Triggers = new HashSet<string>(m_Triggers);
		}
	}
}
