/*
 * Patches saved player data from older builds once at startup, then removes only this component.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;

namespace DropnUp
{
	[TypeInfoBox("Manages tasks that need to be performed on version updates.")]
	public class UpdateManager : MonoBehaviour
	{
        void Start()
        {
            //Account for missing achievements (from first Rare! update)
            if (Player.Instance.data.achievements.Get("Warming Up") == null)
            {
                Player.Instance.data.achievements.warmingUp = new Achievement("Warming Up", 30, 1);
            }

            //Account for missing tipsSeen list when upgrading to version with this feature
            if(Player.Instance.data.tipsSeen == null)
			{
                Player.Instance.data.tipsSeen = new List<GameTip.Tip>();

                //Apply if the player is eligible, that is, having purchased in-app products
                if (Player.Instance.data.hasPowerUps)
				{
                    Player.Instance.data.hasCompletedTutorial = true;

                    Player.Instance.data.tipsSeen.Add(GameTip.Tip.LifeLost);
                    Player.Instance.data.tipsSeen.Add(GameTip.Tip.ThemeUnlocked);
                }
            }

            // Overwritten on every launch, whatever goal the save held.
            Player.Instance.data.achievements.master.goal = 750;

            Destroy(this);
		}
	}
}
