/*
 * Calls a handler for each child of a GameObject, optionally descending through the whole
 * hierarchy.
 */
using UnityEngine;

namespace GalreNor.Unity.Utils
{
    // Static methods dealing with any Unity's GameObject
    public class GameObjectUtil
    {
        public delegate void ChildHandler(GameObject child);

        public static void IterateChildren(GameObject gameObject, ChildHandler childHandler, bool recursive)
        {
            DoIterate(gameObject, childHandler, recursive);
        }

        static void DoIterate(GameObject gameObject, ChildHandler childHandler, bool recursive)
        {
            // Depth-first: the handler runs on each child before its own children, since
            // enumerating a Transform yields direct children only.
            foreach (Transform child in gameObject.transform)
            {
                childHandler(child.gameObject);
                if (recursive)
                {
                    DoIterate(child.gameObject, childHandler, recursive);
                }
            }
        }
    }
}
