/*
 * Scrolls a horizontal strip of CarouselItems from mouse or touch input and snaps the selected
 * item to visualCenterX. Each frame Update records speed, decays the release velocity, slides
 * toward slideTarget when snapping is on, starts and ends presses that hit touchArea, and drags
 * the strip while pressed, clamped to the scroll limits. Items call SetCurrentItem as they near
 * the center, which sets slideTarget and enables snapping. FocusItem moves by index, either at
 * once or through a self-rescheduling coroutine that suspends Update while isScrollingToItem is
 * set. UpdateViewBounds must run before Update, because the scroll limits come from it.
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
    using UnityEngine.EventSystems;

    [RequireComponent(typeof(BoxCollider))]
    public class CarouselView : MonoBehaviour
    {
        #region Attributes
        #region References
        [FoldoutGroup("References")]
        [Required]
        public Canvas canvas;
        [FoldoutGroup("References")]
        [Required]
        public BoxCollider touchArea;
        /// <summary>
        /// Fetched in Start by UpdateReferences; sizing, dragging and FocusItem all read it.
        /// </summary>
        protected RectTransform rectTransform;
        #endregion

        #region Items
        [Tooltip("The list of items of this view")]
        public CarouselItem[] items;
        [FoldoutGroup("Items")]
        [Tooltip("The X coordinate where the carousel is functioning towards. This is where the selected items will slide to.")]
        public float visualCenterX;
        [FoldoutGroup("Items")]
        [Tooltip("The width of the item, in canvas units")]
        [LabelText("Width")]
        public MultiContextSize itemWidth;
        [FoldoutGroup("Items")]
        [Tooltip("The distance between each item")]
        public MultiContextSize itemMargin;
        #endregion

        #region Scroll
        [FoldoutGroup("Scrolling")]
        [Range(0.0f, 2)]
        public float sensitivity = 1.1f;
        [FoldoutGroup("Scrolling")]
        [Range(0, 3f)]
        public float overtimeSlideDuration = .2f;
        [FoldoutGroup("Scrolling")]
        [Range(0, 10000)]
        public int maxSpeed = 3500;
        [FoldoutGroup("Scrolling")]
        [Range(0, 300f)]
        [SuffixLabel("Canvas Units")]
        public float padding = 50;
        [FoldoutGroup("Scrolling")]
        [Range(100f, 1000f)]
        [Tooltip("The units per second to scroll when adjusting the scroll to perfectly center the selected piece")]
        public int adjustSpeed = 800;
        [FoldoutGroup("Scrolling")]
        [Range(0, 1000)]
        public float friction = 200;

        protected float startX;
        protected float scrollLimitLeft;
        /// <summary>
        /// The right limit mirrors the left one about zero, so MinScrollX stays below MaxScrollX
        /// only while scrollLimitLeft is not negative.
        /// </summary>
        protected float scrollLimitRight;
        #endregion

        #region States
        [HideInInspector]
        public bool pressed = false;

        /// <summary>
        /// Press anchors: screen x at press time and strip local x at press time; a drag places the
        /// strip relative to both.
        /// </summary>
        float mouseStartX;
        float localStartX;

        bool pullback;
        float pullbackStartX;
        float pullbackTargetX;
        #endregion

        #region Overtime Scroll
        [HideInInspector]
        public float timeElapsedInSlide;
        
        float timeStart;
        float timeEnd;
        float interactionStartX;
        float interactionEndX;
        float currentPosition;
        /// <summary>
        /// Release velocity in screen pixels per second; it is divided by canvas.scaleFactor when
        /// applied.
        /// </summary>
        protected float overtimeScrollSpeed;
        protected float distance;
        protected float interactionDuration;
        float scrollStartPosition;

        /// <summary>
        /// Previous x minus current x, so it is positive when the strip moved left this frame.
        /// </summary>
        public float speed { get; protected set; }
        #endregion

        #region Items Management
        [HideInInspector]
        public int focusedItem;
        [HideInInspector]
        public bool slideToCurrentItem;
        [HideInInspector]
        public CarouselItem slideTarget;

        float targetDiff;
        float selectionX;
        /// <summary>
        /// Keeps the slide's start and end fixed once computed, until the slide completes or a new
        /// press begins.
        /// </summary>
        bool targetAdquired;
        float slideStartX;

        [FoldoutGroup("Click Detection")]
        [Tooltip("The maximum X allowed to move since start to end of touch, to count as click instead of drag")]
        [SuffixLabel("Canvas Units")]
        public int clickThreshold = 40;
        [HideInInspector]
        public bool isScrollingByClick = false;
        bool isScrollingToItem = false;

        public bool IsScrollingToItem 
        {
            get 
            {
                return isScrollingToItem;
            }
        }

        /// <summary>
        /// Gets a referral attribute of the childs count of the view
        /// </summary>
        /// <value>The count of the items</value>
        public virtual int ItemCount
        {
            get
            {
                // Counts direct children, not the items array, so the two can differ.
                return this.transform.childCount;
            }
        }
        #endregion
        #endregion

        #region Updating
        protected void Start()
        {
            UpdateReferences();
            UpdateViewBounds();
            // After one second, slideToCurrentItem is set so the view snaps to its current item
            // once at start.
            Timing.CallDelayed(1, () => slideToCurrentItem = true);
        }

        protected void UpdateReferences()
        {
            rectTransform = GetComponent<RectTransform>();
        }

        public void UpdateViewBounds()
        {
            Vector2 size = rectTransform.sizeDelta;
            // Example: width 200, margin 20 and 5 items give 220 * 5 - 20 = 1080.
            size.x = (itemWidth.canvas + itemMargin.canvas) * ItemCount - itemMargin.canvas;
            rectTransform.sizeDelta = size;
            // Same example: 220 * 5 / 2 - 20 * 1.5 = 520.
            transform.localPosition = new Vector2((itemWidth.canvas + itemMargin.canvas) * ItemCount / 2f - itemMargin.canvas * 1.5f, transform.localPosition.y);

            // The collider spans the full strip width and 90% of its height.
            touchArea.size = new Vector3(size.x, size.y * .9f, 1);

            startX = transform.localPosition.x;
            scrollLimitLeft = startX + padding;
            // Example: startX 520 and padding 50 give limits of 570 and -570.
            scrollLimitRight = -scrollLimitLeft;
        }

        protected void Update()
        {
            // Read before currentPosition is overwritten, so it reflects last frame's movement.
            speed = currentPosition - transform.localPosition.x;
            currentPosition = transform.localPosition.x;

            // While FocusItem's coroutine moves the strip, fling, snapping and input are all
            // skipped.
            if (isScrollingToItem) return;
            if (ItemCount == 0) return;
            OvertimeScroll();

            if (IsScrollingToCurrentTarget)
            {
                ScrollToCurrentTarget();
            }
            
            if (IsInteractionStarting())
            {
                // A press outside touchArea ends this frame's update, skipping the end check and
                // the drag too.
                if (!IsInteractingWithinView()) return;
                OnInteractionStart();
            }

            if (IsInteractionEnding())
            {
                OnInteractionEnd();
            }

            // When out of bounds, OutOfBounds has already started a snap back, so the drag is not
            // applied this frame.
            if (!IsScrollingToCurrentTarget && OutOfBounds()) return;
            ScrollFromInput();
        }

        private void OvertimeScroll()
        {
            // Friction is subtracted once per frame, not per second; 1000 with friction 200
            // reaches 0 after five frames, and Mathf.Min keeps it from crossing zero.
            if (overtimeScrollSpeed == 0 || pressed)
            {
                return;
            }

            if (overtimeScrollSpeed > 0)
            {
                overtimeScrollSpeed -= Mathf.Min(overtimeScrollSpeed, friction);
            }
            else
            {
                overtimeScrollSpeed += Mathf.Min(-overtimeScrollSpeed, friction);
            }

            // Converted from screen pixels to canvas units, then scaled by frame time and clamped
            // to the limits.
            float targetPosition = transform.localPosition.x + (overtimeScrollSpeed / canvas.scaleFactor) * Time.deltaTime;
            targetPosition = Mathf.Clamp(targetPosition, MinScrollX, MaxScrollX);

            // Keeps a NaN result from being written into localPosition.
            if (float.IsNaN(targetPosition)) return;

            transform.localPosition = new Vector3(targetPosition, transform.localPosition.y, transform.localPosition.z);
        }

        public bool IsScrollingToCurrentTarget
        {
            get
            {
                // Snapping waits until no fling speed is left and nothing is pressed.
                return overtimeScrollSpeed == 0 && slideToCurrentItem && !pressed;
            }
        }

        private bool ScrollToCurrentTarget()
        {
            if (!targetAdquired && slideTarget)
            {
                // Captured once per slide: the world offset that brings slideTarget to
                // visualCenterX; center 0, target at 1.5 and strip at 3 give selectionX 1.5.
                targetDiff = visualCenterX - slideTarget.transform.position.x;
                slideStartX = transform.position.x;
                selectionX = transform.position.x + targetDiff;

                targetAdquired = true;
            }

            timeElapsedInSlide += Time.deltaTime;
            // The Lerp clamps at 1; with a duration of 0.2, the strip is halfway after 0.1
            // seconds.
            float newX = Mathf.Lerp(slideStartX, selectionX, timeElapsedInSlide / overtimeSlideDuration);

            transform.position = new Vector3(newX, transform.position.y, transform.position.z);

            if (timeElapsedInSlide >= overtimeSlideDuration)
            {
                // Resetting the flags lets the next slide capture a fresh target.
                timeElapsedInSlide = 0;
                slideToCurrentItem = false;
                isScrollingByClick = false;
                targetAdquired = false;
            }

            return true;
        }

        private bool ScrollFromInput()
        {
            if (pressed)
            {   
                float posXDiff = Input.mousePosition.x - mouseStartX;
                posXDiff /= canvas.scaleFactor;
                // Example: a 100 pixel drag with scaleFactor 2 and sensitivity 1.1 moves the strip
                // 55 units from its press-time x.
                transform.localPosition = new Vector3(Mathf.Clamp(localStartX + posXDiff * sensitivity, MinScrollX, MaxScrollX), transform.localPosition.y, transform.localPosition.z);
                // IsScrolling compares against this position, recorded while dragging.
                scrollStartPosition = rectTransform.localPosition.x;

                return true;
            }

            return false;
        }

        protected float MinScrollX
        {
            get
            {
                // The minimum is the right limit, since moving the content left lowers its x.
                return scrollLimitRight;
            }
        }

        protected float MaxScrollX
        {
            get
            {
                return scrollLimitLeft;
            }
        }

        public bool IsOutOfBounds
        {
            get
            {
                return transform.localPosition.x > MaxScrollX || transform.localPosition.x < MinScrollX;
            }
        }

        bool OutOfBounds()
        {
            if (!IsOutOfBounds)
            {
                return false;
            }
            
            timeElapsedInSlide = 0;
            overtimeScrollSpeed = 0;
            // Past the right limit the strip is showing its end, so the last item becomes the
            // target; past the left limit, the first.
            int targetIndex = transform.localPosition.x < scrollLimitRight ? items.Length - 1 : 0;

            slideTarget = items[targetIndex];
            // Starts the snap back in the same frame.
            ScrollToCurrentTarget();

            return true;
        }
        #endregion

        #region Interactions
        private bool IsInteractionStarting()
        {
            if (Input.GetMouseButtonDown(0)) return true;
            // Only the first touch is considered.
            return Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began;
        }

        private bool IsInteractionEnding()
        {
            if (Input.GetMouseButtonUp(0) && pressed) return true;
            // The end is only accepted while pressed, so a press that began outside the view does
            // not trigger an end.
            return Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended && pressed;
        }

        public bool IsInteractingWithinView()
        {
            Ray cursorRay = DropnUp.System.MainCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit cursorHit;
            // 20 is the maximum ray length in world units.
            return touchArea.Raycast(cursorRay, out cursorHit, 20);
        }

        #region Interaction Event Handling
        void OnInteractionStart()
        {
            pressed = true;
            mouseStartX = Input.mousePosition.x;
            localStartX = transform.localPosition.x;
            timeStart = Time.time;
            interactionStartX = mouseStartX;

            // A new press cancels snapping and discards any captured slide target.
            slideToCurrentItem = false;
            targetAdquired = false;
        }

        void OnInteractionEnd()
        {
            pressed = false;
            slideToCurrentItem = true;

            timeEnd = Time.time;
            interactionEndX = Input.mousePosition.x;
            interactionDuration = timeEnd - timeStart;
            // The 0.01 second floor keeps the velocity finite for instant taps.
            interactionDuration = Mathf.Max(interactionDuration, 0.01f);

            distance = interactionEndX - interactionStartX;

            // Average swipe velocity; 300 pixels in 0.1 seconds gives 3000, while 600 pixels would
            // be clamped to 3500.
            overtimeScrollSpeed = Mathf.Clamp(distance / interactionDuration, -maxSpeed, maxSpeed);
        }
        #endregion
        #endregion

        #region Item Management
        public void SetCurrentItem(CarouselItem target)
        {
            // Prevents the snap from restarting every frame while the same item stays nearest.
            if (slideTarget == target)
            {
                return;
            }

            slideTarget = target;
            slideToCurrentItem = true;
            focusedItem = target.index;
        }

        public void FocusItem(int index, bool animate = true, bool force = false)
        {
            if (focusedItem == index && !force)
            {
                return;
            }
            
            // Local x that centers slot index; width 1080, item width 200, margin 20 and index 2
            // give 540 - (440 + 100) = 0.
            float localSelectTargetX = rectTransform.rect.width / 2f - (index * (itemWidth.canvas + itemMargin.canvas) + itemWidth.canvas / 2);
            if (animate)
            {
                // Stays set until the coroutine reaches the target, blocking Update and the Slide
                // methods meanwhile.
                isScrollingToItem = true;
                Timing.RunCoroutine(_MoveToSelectedPosition(localSelectTargetX).CancelWith(gameObject));
            }
            else
            {
                focusedItem = index;
                rectTransform.localPosition = new Vector3(localSelectTargetX, rectTransform.localPosition.y, rectTransform.localPosition.z);
                // items[index] must exist, and it is taken from the items array, not from the
                // children.
                SetCurrentItem(items[index]);
            }
        }

        IEnumerator<float> _MoveToSelectedPosition(float targetLocalX)
        {
            yield return 0;
            // Each step waits one frame and stops if the view has been destroyed.
            if (this == null) yield break;

            var currentPosition = rectTransform.localPosition;
            // Within 40 / scaleFactor units it lands exactly; with scaleFactor 2 that is 20 units.
            if (Mathf.Abs(targetLocalX - currentPosition.x) <= 40 / canvas.scaleFactor)
            {
                isScrollingToItem = false;
                rectTransform.localPosition = new Vector3(targetLocalX, currentPosition.y, currentPosition.z);
                yield break;
            }

            if (targetLocalX > currentPosition.x)
            {
                // Moves adjustSpeed units per second toward the target, then schedules a fresh
                // coroutine for the next step instead of looping.
                rectTransform.localPosition = new Vector3(currentPosition.x + Timing.DeltaTime * adjustSpeed, currentPosition.y, currentPosition.z);
                Timing.RunCoroutine(_MoveToSelectedPosition(targetLocalX).CancelWith(gameObject));
            }
            else if (targetLocalX < currentPosition.x)
            {
                rectTransform.localPosition = new Vector3(currentPosition.x - Timing.DeltaTime * adjustSpeed, currentPosition.y, currentPosition.z);
                Timing.RunCoroutine(_MoveToSelectedPosition(targetLocalX).CancelWith(gameObject));
            }
        }

        public void SlideLeft()
        {
            if (isScrollingToItem) return;
            // Stops at the first item; SlideRight likewise stops at ItemCount - 1.
            if (focusedItem - 1 >= 0)
            {
                FocusItem(focusedItem - 1, true);
            }
        }

        public void SlideRight()
        {
            if (isScrollingToItem) return;
            if (focusedItem + 1 < ItemCount)
            {
                FocusItem(focusedItem + 1, true);
            }
        }
        #endregion

        #region Utilities
        public bool IsScrolling()
        {
            // True if the strip has moved at least 0.1 from the last drag position, the fling
            // speed is positive, or a snap is pending.
            return Mathf.Abs(rectTransform.localPosition.x - scrollStartPosition) >= .1f || overtimeScrollSpeed > 0 || slideToCurrentItem;
        }

        public float ViewWidth
        {
            get
            {
                return (itemWidth.canvas + itemMargin.canvas) * ItemCount - itemMargin.canvas;
            }
        }

        public float ViewStartCenterX
        {
            get
            {
                // Starting x plus half the strip width; ViewCenterChangeX gives the current offset
                // from it.
                return startX + (ViewWidth / 2);
            }
        }

        public float ViewCenterChangeX
        {
            get
            {
                return transform.localPosition.x - ViewStartCenterX;
            }
        }
        #endregion
    }
}
