/*
 * Raycasts every registered event-system raycaster at the current mouse position and returns true
 * on any hit; EventSystem.current must be set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class TouchControls : MonoBehaviour {

    public static bool IsPointerBlocked()
    {
        var eventData = new PointerEventData(EventSystem.current);
        eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        var results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);
        return results.Count > 0;
    }
}
