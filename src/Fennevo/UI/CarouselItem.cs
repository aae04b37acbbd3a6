/*
 * Scales a carousel item by its horizontal distance from its CarouselView's visual center and
 * reports it to the view as the current item when it is the nearest one. Update recomputes only
 * when the item's world x has changed: distance divided by transitionDistance drives a Lerp from
 * maxScale down to minScale, and the nearest-item test calls Select or Deselect. A short press
 * counts as a click, which waits one frame and then asks the view to focus this item's index. With
 * selectiveAnimation, the Animator runs only while the item is selected.
 */
namespace Fennevo.UI
{
    using Data;
    using DigitalRubyShared;
    using MEC;
    using Sirenix.OdinInspector;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class CarouselItem : MonoBehaviour
    {
        #region Attributes
        #region References
        [FoldoutGroup("References")]
        [Required]
        public Canvas canvas;

        /// <summary>
        /// Captured in Start; the computed scale multiplies this, so repeated updates never
        /// compound.
        /// </summary>
        Vector3 originalScale;
        Quaternion originalRotation;
        #endregion

        #region Settings
        /// <summary>
        /// The index of this item in the view
        /// </summary>
        public int index = -1;

        [Tooltip("If set, only the selected item is animated")]
        [LabelText("Animate only on Focus")]
        public bool selectiveAnimation = false;
        #endregion

        #region Scale
        [FoldoutGroup("References")]
        [Required]
        public CarouselView carousel;
        [FoldoutGroup("References")]
        [Required]
        public MeshRenderer Renderer;
        [FoldoutGroup("References")]
        public Animator animator;
        [FoldoutGroup("Scale")]
        [LabelText("Min")]
        public float minScale = .7f;
        [FoldoutGroup("Scale")]
        [LabelText("Max")]
        public float maxScale = 1;
        [FoldoutGroup("Scale")]
        [Range(.1f, 15)][SuffixLabel("World Units")]
        public float transitionDistance = 1;
        #endregion
        #endregion

        protected float mouseDownX;
        protected float lastX = float.NaN;
        protected float centerDistance;
        
        protected void Start() 
        {
            originalScale = transform.localScale;
            originalRotation = transform.rotation;
            if (animator)
            {
                // With selectiveAnimation, only the item whose index matches the view's
                // focusedItem starts animating; index stays -1 until it is set or filled in by
                // Update.
                animator.enabled = selectiveAnimation ? carousel.focusedItem == index : true;
            }
        }

        protected void Update()
        {   
            // Scale and selection are only recomputed on the first frame and when the item has
            // moved horizontally since the last frame; lastX starts as NaN, which equals no x.
            if (lastX == transform.position.x) {
                return;
            }
            centerDistance = CalculateCenterDistance();
            float factor = centerDistance / transitionDistance;
            // Mathf.Lerp clamps the factor to 0..1; with the defaults and transitionDistance 1, a
            // distance of 0.5 gives 0.85, and any distance of 1 or more gives 0.7.
            float s = Mathf.Lerp(maxScale, minScale, factor);
            
            transform.localScale = Vector3.Scale(originalScale, new Vector3(s, s, s));
            
            if (IsNearestItem(centerDistance)) {
                // An unassigned index is filled from sibling order the first time the item is
                // nearest.
                if (index == -1) index = transform.GetSiblingIndex();

                Select();
            } else {
                Deselect();
            }

            lastX = transform.position.x;
        }

        protected bool IsNearestItem(float distanceFromCenter)
        {
            // Nearest means within half a slot; for example, world width 2 and margin 0.5 give a
            // limit of 1.25.
            return distanceFromCenter < (carousel.itemWidth.world + carousel.itemMargin.world) / 2f;
        }

        protected float CalculateCenterDistance()
        {
            return Mathf.Abs(transform.position.x - carousel.visualCenterX);
        }
        
        public void OnMouseDown()
        {
            mouseDownX = Input.mousePosition.x;
            carousel.isScrollingByClick = false;
        }

        public void OnMouseUp()
        {
            // Both positions are screen pixels and are compared to clickThreshold without scale
            // conversion.
            float dragDistance = Mathf.Abs(mouseDownX - Input.mousePosition.x);
            if (dragDistance < carousel.clickThreshold)
            {
                // The view clears this flag again when its slide to the target finishes.
                carousel.isScrollingByClick = true;
                PerformClick();
            }
        }

        public virtual void PerformClick()
        {
            // Setting the elapsed time to the full duration makes the view's next snap step reach
            // its end point at once and reset its slide state.
            carousel.timeElapsedInSlide = carousel.overtimeSlideDuration;
            Timing.RunCoroutine(_FocusItem().CancelWith(gameObject));
        }

        IEnumerator<float> _FocusItem()
        {
            // Waits one frame before focusing; CancelWith ties the coroutine to this item's
            // GameObject.
            yield return 0;
            carousel.FocusItem(index);
        }

        public virtual void Select() {
            // The view ignores repeated calls with the same item, so calling this on every moved
            // frame does not restart its snap.
            carousel.SetCurrentItem(this);
            if (selectiveAnimation && animator)
            {
                animator.enabled = true;
            }
        }

        public virtual void Deselect() {
            if (selectiveAnimation && animator)
            {
                animator.enabled = false;
                // Restores the rotation captured in Start, so the stopped animation leaves no pose
                // behind.
                transform.rotation = originalRotation;
            }
        }

    }
}
