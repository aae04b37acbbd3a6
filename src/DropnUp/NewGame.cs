using UnityEngine;

namespace DropnUp 
{
    public class NewGame : MonoBehaviour
    {
        /// <summary>
        /// The animation is disabled when the last score equals or beats the best score.
        /// </summary>
        public bool onlyAnimateIfLowScore = true;   // Only plays the animation if best score is higher than last score
        
        private Animator animator;
        
        private void Start()
        {
            animator = GetComponent<Animator>();
            Score score = Player.Instance.data.score;
            if (onlyAnimateIfLowScore && score.last >= score.best)
                animator.enabled = false;
        }
    }
}
