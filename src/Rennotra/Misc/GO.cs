/*
 * Clones a GameObject or component so a callback can configure the copy before its Awake runs. The
 * source is briefly deactivated so the clone is created inactive, the callback receives the clone,
 * and then both source and clone take the source's earlier activeSelf state.
 */
using UnityEngine;
using System;

namespace Rennotra.Misc
{
    public static class GO
    {
        public static T Instantiate<T>(T unityObject, System.Action<T> beforeAwake = null) where T : UnityEngine.Object
        {
            GameObject original = unityObject as GameObject;
            Component componentAsObj = unityObject as Component;

            if (original == null && componentAsObj != null)
                original = componentAsObj.gameObject;

            bool wasActive = false;

            if (original != null)
            {
                wasActive = original.activeSelf;
                original.SetActive(false);
            }

            T newObj = UnityEngine.Object.Instantiate<T>(unityObject);

            if (newObj == null)
                throw new System.Exception("Failed to instantiate Object " + unityObject);

            if (beforeAwake != null)
                beforeAwake.Invoke(newObj);

            if (original != null)
                original.SetActive(wasActive);

            original = newObj as GameObject;
            componentAsObj = newObj as Component;

            if (original == null && componentAsObj != null)
                original = componentAsObj.gameObject;

            // An inactive source leaves the clone inactive too; objects that are neither
            // GameObject nor Component skip all activation changes.
            if (original != null)
                original.SetActive(wasActive);

            return newObj;
        }
    }
}
