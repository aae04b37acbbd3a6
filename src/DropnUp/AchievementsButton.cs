/*
 * Logs an achievements screen visit, then opens the native achievements UI once SocialButton
 * permits the click.
 */
using UnityEngine.Analytics;

namespace DropnUp 
{
    public class AchievementsButton : SocialButton
    {
        protected override void PerformClick()
        {
            AnalyticsEvent.ScreenVisit(ScreenName.Achievements);
            NPBinding.GameServices.ShowAchievementsUI((error) => { });
        }
    }
}
