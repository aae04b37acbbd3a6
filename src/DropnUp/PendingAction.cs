/*
 * Holds an action and its delay for System's queue. executionTime stays -1 until the action
 * reaches the head of that queue.
 */
using UnityEngine;
using System;

namespace DropnUp
{
	public struct PendingAction
	{
		public float delay;
		public float executionTime;
		public Action action;

		public PendingAction(float delay, Action action)
		{
			this.delay = delay;
			this.executionTime = -1;
			this.action = action;
		}

	}
}
