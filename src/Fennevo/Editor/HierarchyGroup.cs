/*
 * Lifts every child of this object up to its parent, which leaves the object itself in place and
 * empty.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Fennevo.Editor
{
    public class HierarchyGroup : MonoBehaviour
    {
        public void RemoveParenting()
        {
            int c = 0;
            while (gameObject.transform.childCount > 0)
            {
                Transform child = gameObject.transform.GetChild(0).transform;
                child.parent = gameObject.transform.parent;
                // Trace with this object at index 3: the first child takes index 3 and pushes this
                // object to 4, the next child goes to 5, then 6.
                child.SetSiblingIndex(gameObject.transform.GetSiblingIndex() + c);
                c++;
            }
        }
    }
}
