// Stand-in for Fingers' gesture recognizers (DigitalRubyShared): taps and pans recognized from the touches that FingersScript reads each frame.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRubyShared
{
	public enum GestureRecognizerState
	{
		/// <summary>Waiting for touches, or a touch is down but the gesture is not recognized yet.</summary>
		Possible,
		Began,
		Executing,
		Ended,
		Failed
	}

	public delegate void GestureRecognizerStateUpdatedDelegate(GestureRecognizer gesture);

	/// <summary>One touch as the recognizers see it, in screen pixels.</summary>
	internal struct GestureTouch
	{
		public int id;
		public float x, y;
		public bool ended;
	}

	public abstract class GestureRecognizer
	{
		// How far a touch moves, in pixels, before it stops being a tap and a pan may begin: about 0.2 inch on a phone.
		internal const float MovementThresholdPixels = 32f;

		private readonly List<int> _tracked = new List<int>();
		private float _lastTime;

		/// <summary>Called with the gesture each time its state is set (also Possible when a touch comes down).</summary>
		public event GestureRecognizerStateUpdatedDelegate StateUpdated;

		public GestureRecognizerState State { get; private set; } = GestureRecognizerState.Possible;

		/// <summary>The centre of the tracked touches, in screen pixels.</summary>
		public float FocusX { get; private set; }
		public float FocusY { get; private set; }

		/// <summary>How far the focus moved since the last update, in pixels.</summary>
		public float DeltaX { get; private set; }
		public float DeltaY { get; private set; }

		/// <summary>How fast the focus moves, in pixels a second.</summary>
		public float VelocityX { get; private set; }
		public float VelocityY { get; private set; }

		/// <summary>How many touches at most the gesture follows at once.</summary>
		public int MaximumNumberOfTouchesToTrack { get; set; } = 1;

		/// <summary>Where the focus was when the first touch came down.</summary>
		protected float StartFocusX { get; private set; }
		protected float StartFocusY { get; private set; }

		/// <summary>The real time at which the first touch came down.</summary>
		protected float StartTime { get; private set; }

		protected float Distance => Mathf.Sqrt((FocusX - StartFocusX) * (FocusX - StartFocusX) + (FocusY - StartFocusY) * (FocusY - StartFocusY));

		/// <summary>Feeds one frame's touches: new ones are tracked up to the maximum, then the gesture moves on.</summary>
		internal void Process(List<GestureTouch> touches)
		{
			bool first = _tracked.Count == 0, ended = false;
			float sumX = 0f, sumY = 0f;
			int count = 0;
			foreach (GestureTouch touch in touches)
			{
				if (!_tracked.Contains(touch.id))
				{
					if (touch.ended || _tracked.Count >= MaximumNumberOfTouchesToTrack)
					{
						continue;
					}
					_tracked.Add(touch.id);
				}
				sumX += touch.x;
				sumY += touch.y;
				count++;
				if (touch.ended)
				{
					_tracked.Remove(touch.id);
					ended = true;
				}
			}
			if (count == 0)
			{
				return;
			}

			float now = Time.realtimeSinceStartup;
			float x = sumX / count, y = sumY / count;
			if (first)
			{
				// The first touch down: the gesture starts from here.
				FocusX = StartFocusX = x;
				FocusY = StartFocusY = y;
				DeltaX = DeltaY = VelocityX = VelocityY = 0f;
				StartTime = _lastTime = now;
				TouchesBegan();
			}
			else
			{
				DeltaX = x - FocusX;
				DeltaY = y - FocusY;
				FocusX = x;
				FocusY = y;
				float elapsed = now - _lastTime;
				_lastTime = now;
				if (DeltaX != 0f || DeltaY != 0f)
				{
					if (elapsed > 0f)
					{
						VelocityX = DeltaX / elapsed;
						VelocityY = DeltaY / elapsed;
					}
					TouchesMoved();
				}
			}

			if (ended && _tracked.Count == 0)
			{
				TouchesEnded();
				// Ready for the next touch, quietly.
				State = GestureRecognizerState.Possible;
			}
		}

		protected abstract void TouchesBegan();
		protected abstract void TouchesMoved();
		protected abstract void TouchesEnded();

		/// <summary>Sets the state and tells StateUpdated.</summary>
		protected void SetState(GestureRecognizerState state)
		{
			State = state;
			StateUpdated?.Invoke(this);
		}
	}

	/// <summary>A touch that comes down and lifts again soon without moving far.</summary>
	public class TapGestureRecognizer : GestureRecognizer
	{
		// A tap lifts within this many seconds.
		private const float ThresholdSeconds = 0.5f;

		private bool _failed;

		protected override void TouchesBegan()
		{
			_failed = false;
			SetState(GestureRecognizerState.Possible);
		}

		protected override void TouchesMoved()
		{
			if (!_failed && Distance > MovementThresholdPixels)
			{
				_failed = true;
				SetState(GestureRecognizerState.Failed);
			}
		}

		protected override void TouchesEnded()
		{
			if (_failed)
			{
				return;
			}
			if (Distance > MovementThresholdPixels || Time.realtimeSinceStartup - StartTime > ThresholdSeconds)
			{
				SetState(GestureRecognizerState.Failed);
			}
			else
			{
				SetState(GestureRecognizerState.Ended);
			}
		}
	}

	/// <summary>A touch that moves: it begins past a small threshold, executes while it moves and ends when it lifts.</summary>
	public class PanGestureRecognizer : GestureRecognizer
	{
		protected override void TouchesBegan()
		{
			SetState(GestureRecognizerState.Possible);
		}

		protected override void TouchesMoved()
		{
			if (State == GestureRecognizerState.Possible)
			{
				if (Distance > MovementThresholdPixels)
				{
					SetState(GestureRecognizerState.Began);
				}
			}
			else if (State == GestureRecognizerState.Began || State == GestureRecognizerState.Executing)
			{
				SetState(GestureRecognizerState.Executing);
			}
		}

		protected override void TouchesEnded()
		{
			if (State == GestureRecognizerState.Began || State == GestureRecognizerState.Executing)
			{
				SetState(GestureRecognizerState.Ended);
			}
		}
	}
}
