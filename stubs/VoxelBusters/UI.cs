// Stand-in for VoxelBusters' native UI: an alert dialog prints itself and waits until StandIn_Answer presses one of its buttons.
using System;

namespace VoxelBusters.NativePlugins
{
	public class UI
	{
		public delegate void AlertDialogCompletion(string buttonPressed);

		private static string[] pendingButtons;
		private static AlertDialogCompletion pendingCompletion;

		internal UI()
		{
		}

		public void ShowAlertDialogWithMultipleButtons(string title, string message, string[] buttons, AlertDialogCompletion onCompletion)
		{
			string buttonList = string.Concat(Array.ConvertAll(buttons ?? new string[0], button => $" [{button}]"));
			Console.WriteLine($"[Dialog] {title}: {message}{buttonList}");
			pendingButtons = buttons ?? new string[0];
			pendingCompletion = onCompletion;
		}

		/// <summary>
		/// Popovers only matter on tablets; there is no popover here.
		/// </summary>
		public void SetPopoverPointAtLastTouchPosition()
		{
		}

		/// <summary>
		/// Stand-in for the player pressing the button with that text on the open dialog (the
		/// host's click command calls it). Returns false when no open dialog has such a button.
		/// </summary>
		public static bool StandIn_Answer(string buttonText)
		{
			if (pendingCompletion == null || Array.IndexOf(pendingButtons, buttonText) < 0)
			{
				return false;
			}
			AlertDialogCompletion completion = pendingCompletion;
			pendingCompletion = null;
			pendingButtons = null;
			completion(buttonText);
			return true;
		}
	}
}
