/// <summary>
/// Value type holding one string identifier in googlePlay, set through the constructor.
/// </summary>
public struct AchievementSocialIDs
{
    public string googlePlay;

    public AchievementSocialIDs(string googlePlay)
    {
        this.googlePlay = googlePlay;
    }
}
