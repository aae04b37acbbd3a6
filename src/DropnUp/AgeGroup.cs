namespace DropnUp
{
	/// <summary>
	/// The player's age bracket.
	/// </summary>
	public enum AgeGroup
	{
		Unknown
	}
}
