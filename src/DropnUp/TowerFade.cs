/*
 * Static access to one scene object that can be shown at a given height, hidden, or moved back to
 * the height it had at Start. Awake records the latest instance, and every static call goes
 * through RunWithInstance, which does nothing when no live instance exists.
 */
using UnityEngine;

namespace DropnUp
{
    public class TowerFade : Fennevo.BaseBehaviour
    {
        public static TowerFade Instance { get; private set; }
        float defaultY;

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            defaultY = transform.localPosition.y;
        }

        public static void Show(float y = -1)
        {
            RunWithInstance(() =>
            {
                // -1 is the sentinel from the default parameter: Show() and Show(-1) both restore
                // the local Y recorded in Start.
                Instance.SetY(y == -1 ? Instance.defaultY : y);
                Instance.gameObject.SetActive(true);
            });
        }

        public static void Hide()
        {
            SetVisible(false);
        }

        public static void SetVisible(bool visible)
        {
            RunWithInstance(() =>
            {
                Instance.gameObject.SetActive(visible);
            });
        }

        public static void ResetPosition()
        {
            RunWithInstance(() =>
            {
                Instance.SetY(Instance.defaultY);
            });
        }

        static void RunWithInstance(global::System.Action action)
        {
            if (Instance && Instance.gameObject)
                action();
        }
    }
}
