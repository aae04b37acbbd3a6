/*
 * Logs a leaderboard screen visit and opens the all-time leaderboard UI with a null global ID,
 * ignoring any error.
 */
using VoxelBusters.NativePlugins;
using UnityEngine.Analytics;

namespace DropnUp 
{
    public class LeaderboardsButton : SocialButton
    {
        protected override void PerformClick()
        {
            AnalyticsEvent.ScreenVisit(ScreenName.Leaderboard);
            NPBinding.GameServices.ShowLeaderboardUIWithGlobalID(null, eLeaderboardTimeScope.ALL_TIME, (error) => { });
        }
    }
}
