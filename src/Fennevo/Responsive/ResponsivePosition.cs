/*
 * Moves an object according to the match value that ResponsiveManager.Instance reports. Awake
 * records the starting position, OnEnable applies the shift and OnDisable writes the recorded
 * position back. Scalable mode moves localPosition in proportion to how far the value falls below
 * 1. Toggle mode snaps the anchored position to a fixed point.
 */
using System;
using Fennevo.Responsive;
using Sirenix.OdinInspector;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Fennevo.Responsive
{
    public class ResponsivePosition : MonoBehaviour
    {
        public enum Mode { Scalable, Toggle}
        [EnumToggleButtons, OnValueChanged("__OnModeChanged")]
        public Mode mode;
        [ShowIf("IsScalableMode"), SuffixLabel("$__positionMode")]
        [Tooltip("The local position change applied for each ratio difference of 0.01.")]
        public Vector3 adjustmentRatio;
        [ShowIf("IsToggleMode"), SuffixLabel("$__positionMode")]
        [Tooltip("The position to apply when in responsive mode.")]
        public Vector3 responsivePosition;

        [SerializeField, HideInInspector] bool isRectTransform;
        [SerializeField, HideInInspector] RectTransform rectTransform;

        Vector3 basePosition;

        public bool IsScalableMode
        {
            get
            {
                return mode == Mode.Scalable;
            }
        }

        public bool IsToggleMode
        {
            get
            {
                return mode == Mode.Toggle;
            }
        }

        private void Awake()
        {
            // A RectTransform records its anchored position with z set to 0; any other transform
            // records its local position.
            basePosition = !isRectTransform ? transform.localPosition : new Vector3(rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y, 0);
        }

        void OnEnable()
        {
            Apply();
        }

        void OnDisable()
        {
            Reset();
        }

        void Apply()
        {
            if (IsScalableMode)
            {
                // Each 0.01 that the match value falls below 1 adds one adjustmentRatio. At 0.95
                // with adjustmentRatio (0,10,0), y moves by 5 * 10 = 50.
                transform.localPosition = new Vector3(
                    basePosition.x + adjustmentRatio.x * ((1f - ResponsiveManager.Instance.ResponsiveRatio) / .01f),
                    basePosition.y + adjustmentRatio.y * ((1f - ResponsiveManager.Instance.ResponsiveRatio) / .01f),
                    basePosition.z + adjustmentRatio.z * ((1f - ResponsiveManager.Instance.ResponsiveRatio) / .01f)
                );
            }
            else if (IsToggleMode)
            {
                // Values above 0.98 keep the recorded position, and anything else uses
                // responsivePosition. Both are written as an anchored position, so this branch
                // needs rectTransform assigned.
                rectTransform.anchoredPosition = ResponsiveManager.Instance.ResponsiveRatio > .98f ? basePosition : responsivePosition;
            }
        }

        void Reset()
        {
            // Written back the way Awake read it: as an anchored position on a RectTransform.
            if (isRectTransform)
            {
                rectTransform.anchoredPosition = basePosition;
            }
            else
            {
                transform.localPosition = basePosition;
            }
        }
    }
}
