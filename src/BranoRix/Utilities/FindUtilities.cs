using UnityEngine;

namespace BranoRix.Utilities
{
    /// <summary>
    /// Finds objects by name in a hierarchy, inactive ones included.
    /// </summary>
    public static class FindUtilities
    {
        /// <summary>
        /// The T on the first object named exactly name, searching root and its descendants depth
        /// first; null when that object is missing or has no T.
        /// </summary>
        public static T SearchHierarchyForComponent<T>(Transform root, string name) where T : Component
        {
            Transform found = SearchHierarchyForTransform(root, name);

            if (null == found)
            {
                return null;
            }

            return found.GetComponent<T>();
        }

        /// <summary>
        /// The first Transform named exactly name, searching root and its descendants depth first;
        /// null when there is none.
        /// </summary>
        public static Transform SearchHierarchyForTransform(Transform root, string name)
        {
            if (root.name == name)
            {
                return root;
            }

            for (int i = 0; i < root.childCount; i++)
            {
                Transform found = SearchHierarchyForTransform(root.GetChild(i), name);

                if (null != found)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
