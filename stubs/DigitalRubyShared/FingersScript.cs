// Stand-in for Fingers' FingersScript (DigitalRubyShared): the one object that reads UnityEngine.Input's touches each Update and drives the gestures added to it.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRubyShared
{
	public class FingersScript : MonoBehaviour
	{
		private static FingersScript s_Instance;

		private readonly List<GestureRecognizer> _gestures = new List<GestureRecognizer>();
		private readonly List<GestureTouch> _touches = new List<GestureTouch>();

		/// <summary>The scene's FingersScript; one is made (and kept across scene loads) the first time it is asked for.</summary>
		public static FingersScript Instance
		{
			get
			{
				if (s_Instance == null)
				{
					GameObject go = new GameObject("FingersScript");
					DontDestroyOnLoad(go);
					s_Instance = go.AddComponent<FingersScript>();
				}
				return s_Instance;
			}
		}

		/// <summary>Adds the gesture so that it sees the touches from the next frame on; false if it was there already.</summary>
		public bool AddGesture(GestureRecognizer gesture)
		{
			if (gesture == null || _gestures.Contains(gesture))
			{
				return false;
			}
			_gestures.Add(gesture);
			return true;
		}

		private void Awake()
		{
			if (s_Instance == null)
			{
				s_Instance = this;
			}
		}

		private void Update()
		{
			_touches.Clear();
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				_touches.Add(new GestureTouch
				{
					id = touch.fingerId,
					x = touch.position.x,
					y = touch.position.y,
					ended = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled
				});
			}
			if (_touches.Count == 0)
			{
				return;
			}
			// A copy, so that a handler may add gestures while they run.
			foreach (GestureRecognizer gesture in _gestures.ToArray())
			{
				gesture.Process(_touches);
			}
		}
	}
}
