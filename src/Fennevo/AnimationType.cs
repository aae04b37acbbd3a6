namespace Fennevo
{
	/// <summary>
	/// The InAnimator transitions that an InAnimatorElement can play.
	/// </summary>
	public enum AnimationType
	{
		FadeIn,
		FadeOut,
		FadeInOut,
		Scale,
		CloseUp
	}
}
