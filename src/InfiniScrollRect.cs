/*
 * Lays out this object's RectTransform children along one axis as an endless looping list, where
 * an element that passes half the list's length is moved to the other end. Each LateUpdate first
 * places every element from scrollValue, then updates scrollValue from the pointer drag or from
 * decaying scrollSpeed, then finds the element nearest the center and decides whether the list is
 * resting. The order of listElements sets each element's slot. Wrapping rotates that list and
 * shifts scrollValue by one spacing, so no element visibly jumps. ScrollToElement runs a coroutine
 * that jumps to a target and animates an offset back to zero, and dragging and inertia are
 * suspended while it runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Collections;

using Rennotra.Math;

[RequireComponent(typeof(RectTransform))]
public class InfiniScrollRect : MonoBehaviour, IPointerDownHandler{
	
	[Header("Scrolling")]
	public ScrollType scrollType;
	public bool scrollingAnimation;
	/// <summary>
	/// Added to every element's position in AdjustElements. ScrollToElementCoroutine animates it
	/// from spinDistance down to 0.
	/// </summary>
	public float scrollingAnimOffset;
	
	public enum ScrollType{
		Horizontal,
		Vertical
	}
	
	[Header("Feedback")]
	public bool mute;
	[Range(0f,1f)]public float audioSpatialBlend;
	
	public bool interactable = true;
	
	public float scrollDamping = 2f;
	public float spacing = 100f;
	/// <summary>
	/// Speed below which the list counts as resting. With moveToClosestElement on, the closest
	/// element must also be within half a spacing of the center.
	/// </summary>
	public float restingThereshold = 50f;
	public float scrollingSensitivity = 1f;
	/// <summary>
	/// Scales the frame's mouse axis delta into scrollSpeed while dragging, so the list keeps that
	/// momentum after release.
	/// </summary>
	public float slidingFactor = 100f;
	
	[Header("Features")]
	public bool moveToClosestElement = true;
	/// <summary>
	/// Strength of the spring toward the center: factor = max(0, spacing - |pos|) * power. With
	/// spacing 100, pos 30 and power 0.02, factor is 1.4 and speed drops by 30 * 1.4 = 42 per
	/// second.
	/// </summary>
	[Range(0.01f,0.5f)]public float moveToClosestPower = 0.02f;
	public float moveToClosestDamping = 1f;
	/// <summary>
	/// Added per second to scrollSpeed when the list already moves away from the closest element
	/// past 20% of a spacing, which carries it on to the next element.
	/// </summary>
	public float moveToNextPower = 1000f;
	/// <summary>
	/// Width of the window mapped onto curve time 0..1 around the center. With 300, position -150
	/// maps to 0, position 0 to 0.5 and position 150 to 1.
	/// </summary>
	public float transformationDistance = 300f;
	
	public TransformFeatures transforming = new TransformFeatures();
	[System.Serializable]
	public class TransformFeatures{
		
		[Header("Position")]
		public bool usePosition = false;
		public AnimationCurve positionCurve;
		public float positionCurveHeight = 100;
		
		[Header("Rotation")]
		public bool useRotation = false;
		public AnimationCurve rotationCurve;
		public float rotationCurveHeight = 90;
		
		[Header("Scaling")]
		public bool useScaling = false;
		public AnimationCurve scalingCurve;
		public float scalingCurveHeight = 1;
	}
	
	public ColoringFeatures coloring = new ColoringFeatures();
	[System.Serializable]
	public class ColoringFeatures{
		
		public ColorType coloringType = ColorType.Image;
		public enum ColorType{
			Image,
			CanvasGroup
		}
		
		public bool colorElements;
		public AnimationCurve curve;
		public Color centerColor = Color.white;
		public Color farColor = new Color(1,1,1,0);
	}
	
	[Header("Animation")]
	public AnimationCurve scrollingAnimCurve = Curves.CreateSmoothCurve();
	
	[Header("Sound & Vibration")]
	public Sounds sounds = new Sounds();
	[System.Serializable]
	public class Sounds{
		public AudioClip scroll;
		public AudioClip start;
		public AudioClip stop;
		public AudioClip grab;
		public AudioClip release;
	}
	
	public ScrollVibrations vibration = new ScrollVibrations();
	[System.Serializable]
	public class ScrollVibrations{
		[Range(0,3)]
		public int onScroll = 0;
	}
	
	/// <summary>
	/// Index order is slot order: the element at index i is placed at i * spacing + scrollValue.
	/// LoopForwards and LoopBackwards rotate this list.
	/// </summary>
	internal List<ListElement> listElements = new List<ListElement>();
	
	internal float scrollValue = 0;
	internal float scrollSpeed = 0;
	internal bool resting = false;
	
	internal float listWidth;
	internal RectTransform rectTransform;
	
	internal bool grabbed;
	internal Vector2 origGrabPos;
	/// <summary>
	/// The drag adds the pointer offset to this value. Loops shift it as well, so a drag stays
	/// continuous across a wrap.
	/// </summary>
	float preGrabScrollValue;
	
	internal ListElement closestElement;
	
	public class ListElement{
		public GameObject gameObject;
		public RectTransform rectTransform;
		public Vector2 position;
		/// <summary>
		/// The list count at the time the element was added. Wrapping does not change it, so
		/// JumpToElement(int) can find the element by it.
		/// </summary>
		public int baseIndex;
		
		public Image image;
		public CanvasGroup canvasGroup;
	}
	
	
	
	void Awake(){
		rectTransform = GetComponent<RectTransform>();
	}
	
	void Start(){
		// Children are collected only if nothing has been registered yet, so elements passed to
		// AddElement before Start are kept.
		if(listElements.Count == 0)
			BuildList();
	}
	
	
	void LateUpdate(){
		
		// Runs before scrollValue is updated, so elements are placed from last frame's value and
		// snap with last frame's closestElement.
		AdjustElements();
		
		if(!scrollingAnimation){
		
			if(grabbed && interactable){
				
				Vector2 grabPos = Input.mousePosition;
				
				switch(scrollType){
					case ScrollType.Horizontal:
						// Sets scrollValue from the total offset since the grab instead of adding
						// it up per frame. This keeps the list locked to the pointer.
						scrollValue = preGrabScrollValue + (grabPos.x - origGrabPos.x) * scrollingSensitivity;
						scrollSpeed = Input.GetAxis("Mouse X") * slidingFactor;
						break;
					case ScrollType.Vertical:
						scrollValue = preGrabScrollValue + (grabPos.y - origGrabPos.y) * scrollingSensitivity;
						scrollSpeed = Input.GetAxis("Mouse Y") * slidingFactor;
						break;
				}
				
				// Release is detected by polling mouse button 0, because only pointer down arrives
				// through the event interface.
				if(Input.GetMouseButtonUp(0))
					Release();
				
			} else {
				
				// Inertia runs on unscaled time, so it keeps working when timeScale is 0. With
				// scrollDamping 2 at 60 fps, speed is multiplied by about 1 - 2/60 ≈ 0.967 each
				// frame.
				scrollValue += scrollSpeed * Time.unscaledDeltaTime;
				scrollSpeed -= scrollSpeed * scrollDamping * Time.unscaledDeltaTime;
				
			}
			
		}
		
		closestElement = GetClosestElement();
		
		if(moveToClosestElement)
			resting = closestElement != null && Mathf.Abs(scrollType == ScrollType.Vertical ? closestElement.rectTransform.anchoredPosition.y : closestElement.rectTransform.anchoredPosition.x) < spacing * 0.5f && Mathf.Abs(scrollSpeed) < restingThereshold;
		else
			resting = Mathf.Abs(scrollSpeed) < restingThereshold;

	}
	
	
	public void AdjustElements(){
		
		// With 5 elements and spacing 100, listWidth is 500, so an element wraps once it passes
		// ±250.
		listWidth = listElements.Count * spacing;
		
		for(int i = 0; i < listElements.Count; i++){
			
			ListElement element = listElements[i];
			
			if(!element.gameObject)
				RemoveElement(element);		
			else {
				
				Vector2 finalPos = element.rectTransform.anchoredPosition;
				
				// For example, i = 2, spacing 100, scrollValue -130 and no offset place the
				// element at 70.
				float newPos = i * spacing + scrollValue + scrollingAnimOffset;
				
				switch(scrollType){
					case ScrollType.Horizontal:
						finalPos.x = newPos;
						// The cross-axis component is passed by reference so the position curve
						// can replace it. The scroll-axis position is the curve input.
						ElementEffects(ref finalPos.y, finalPos.x, element);
						break;
					case ScrollType.Vertical:
						finalPos.y = newPos;
						ElementEffects(ref finalPos.x, finalPos.y, element);
						break;
				}
				
				// Assigned before the wrap check, so the check sees this frame's position.
				element.rectTransform.anchoredPosition = finalPos;
				
				float range = listWidth * 0.5f;
				
				switch(scrollType){
					case ScrollType.Horizontal:
						// With 5 elements, spacing 100 and scrollValue 0, the element at 300
						// exceeds 250. The last element (at 400) then moves to index 0 and
						// scrollValue becomes -100, which places it at -100 and leaves every other
						// element where it was.
						if(element.rectTransform.anchoredPosition.x > range)
							LoopForwards();
						else if(element.rectTransform.anchoredPosition.x < -range)
							LoopBackwards();						
						break;
					case ScrollType.Vertical:
						if(element.rectTransform.anchoredPosition.y > range)
							LoopForwards();
						else if(element.rectTransform.anchoredPosition.y < -range)
							LoopBackwards();						
						break;
				}
				
			}
			
		}
		
		// Snapping runs only when the list is free: not dragged, not animating, and with a live
		// closest element.
		if(moveToClosestElement && !scrollingAnimation && !grabbed && closestElement != null && closestElement.rectTransform){
			
			float closestPos = scrollType == ScrollType.Vertical ? closestElement.rectTransform.anchoredPosition.y : closestElement.rectTransform.anchoredPosition.x;
			float factor = Mathf.Max(0, spacing - Mathf.Abs(closestPos)) * moveToClosestPower;
			
			// A positive speed moves the closest element further from the center, so past 20% of a
			// spacing the push carries the list on to the next element. Otherwise the speed is
			// damped by moveToClosestDamping.
			if(scrollSpeed > 0 && closestPos > spacing * 0.2f)
				scrollSpeed += moveToNextPower * Time.unscaledDeltaTime;
			else if(scrollSpeed < 0 && closestPos < -spacing * 0.2f)
				scrollSpeed -= moveToNextPower * Time.unscaledDeltaTime;
			else
				scrollSpeed -= scrollSpeed * moveToClosestDamping * Time.unscaledDeltaTime;
			
			// The spring toward the center applies in every branch, on top of the push or the
			// damping.
			scrollSpeed -= closestPos * factor * Time.unscaledDeltaTime;
		
		}
		
	}
	
	private void ElementEffects(ref float newPos, float refPos, ListElement element){
		
		// Outside ±transformationDistance/2 the time leaves 0..1, and the curve's wrap mode
		// decides the result.
		float curveTime = (transformationDistance * 0.5f + refPos)/transformationDistance;
		
		if(transforming.usePosition)
			newPos = transforming.positionCurve.Evaluate(curveTime) * transforming.positionCurveHeight;
		
		if(transforming.useRotation)
			element.rectTransform.rotation = Quaternion.Euler(0,0,transforming.rotationCurve.Evaluate(curveTime) * transforming.rotationCurveHeight);
		
		if(transforming.useScaling)
			element.rectTransform.localScale = Vector3.one * transforming.scalingCurve.Evaluate(curveTime) * transforming.scalingCurveHeight;
		
		
		if(coloring.colorElements)	
			switch(coloring.coloringType){
				case ColoringFeatures.ColorType.Image:
					if(element.image)
						element.image.color = Color.Lerp(coloring.farColor, coloring.centerColor, coloring.curve.Evaluate(curveTime));
					break;
				case ColoringFeatures.ColorType.CanvasGroup:
					if(element.canvasGroup)
						element.canvasGroup.alpha = Mathf.Lerp(coloring.farColor.a, coloring.centerColor.a, coloring.curve.Evaluate(curveTime));
					break;
			}
		
	}
	
	void LoopForwards(){
		// The last element moves to index 0. Subtracting one spacing keeps every other element at
		// the same placement.
		ReorderElement(listElements.Count-1, 0);
		scrollValue -= spacing;
		preGrabScrollValue -= spacing;		
		LoopResponse();
	}
	
	void LoopBackwards(){
		// ReorderElement decrements Count to Count - 1 after the removal, so the first element is
		// appended at the end.
		ReorderElement(0, listElements.Count);
		scrollValue += spacing;
		preGrabScrollValue += spacing;
		LoopResponse();
	}
	
	/// <summary>
	/// Called once per wrap. Vibration level 1..3 is passed on as 0..2, and 0 turns vibration off.
	/// </summary>
	public virtual void LoopResponse(){
		if(sounds.scroll)
			Audio.PlayClipAt(sounds.scroll, transform.position, 1f, audioSpatialBlend, true);
		if(vibration.onScroll > 0)
			Vibration.Impact(vibration.onScroll - 1, false);
	}
	
	private void ReorderElement(int oldIndex, int newIndex){
		
		ListElement oldElement = listElements[oldIndex];

		listElements.RemoveAt(oldIndex);
		// newIndex refers to positions before the removal, so a target after oldIndex shifts down
		// by one.
		if(newIndex > oldIndex)
			newIndex--;
		listElements.Insert(newIndex, oldElement);
		
	}
	
	
	
	public void BuildList(){
		
		listElements.Clear();
		
		// Enumerating a Transform yields its direct children only. Children without a
		// RectTransform are skipped.
		foreach(Transform child in transform){
			
			if(child == transform) continue;
			
			RectTransform rect = child.GetComponent<RectTransform>();
			
			if(rect)
				AddElement(rect);
			
		}
		
	}
	
	public void RemoveAllElements(){
		
		foreach(ListElement element in listElements){
			if(element.gameObject)
				Destroy(element.gameObject);
		}
		
		listElements.Clear();
		
	}
	
	public void AddElement(RectTransform newRect){
		
		ListElement newElement = new ListElement(){
			rectTransform = newRect,
			gameObject = newRect.gameObject,
			image = newRect.GetComponent<Image>(),
			canvasGroup = newRect.GetComponent<CanvasGroup>()
		};
		
		// The third element added gets 0-based index 2.
		newElement.baseIndex = listElements.Count;
		
		listElements.Add(newElement);

	}
	
	public void RemoveElement(GameObject targetRect){
		
		foreach(ListElement element in listElements){
		
			if(element.gameObject == targetRect){
				listElements.Remove(element);
				// The loop stops right after Remove, because continuing a foreach over a modified
				// List throws.
				break;
			}
			
		}
		
	}

	public void RemoveElement(int targetIndex){
		listElements.RemoveAt(targetIndex);
	}
	
	public void RemoveElement(ListElement targetElement){
		listElements.Remove(targetElement);
	}
	
	/// <summary>
	/// Picks the element with the smallest absolute position on the scroll axis. Ties keep the
	/// earlier element, because the comparison is strict. Returns null when no element is live.
	/// </summary>
	public ListElement GetClosestElement(){
		
		ListElement closestElement = null;
		float closestDistance = Mathf.Infinity;
		
		foreach(ListElement element in listElements){
			
			if(!element.gameObject || !element.rectTransform) continue;
			
			float pos = 0;
			
			switch(scrollType){
				case ScrollType.Horizontal:
					pos = element.rectTransform.anchoredPosition.x;
					break;
				case ScrollType.Vertical:
					pos = element.rectTransform.anchoredPosition.y;
					break;
			}
			
			float distance = Mathf.Abs(pos);
			
			if(distance < closestDistance){
				closestElement = element;
				closestDistance = distance;
			}
			
		}
		
		return closestElement;
		
	}
	
	private ListElement GetElementByBaseIndex(int targetIndex){
		
		ListElement targetElement = null;
		
		foreach(ListElement element in listElements){
			
			if(element.baseIndex == targetIndex){
				targetElement = element;
				break;
			}
			
		}
		
		return targetElement;
		
	}
	
	public ListElement GetElement(GameObject targetGO){
		
		ListElement targetElement = null;
		
		foreach(ListElement element in listElements){
			
			if(element.gameObject == targetGO){
				targetElement = element;
				break;
			}
			
		}
		
		return targetElement;
		
	}
	
	public void JumpToElement(int targetIndex){
		JumpToElement(GetElementByBaseIndex(targetIndex));
	}
	
	public void JumpToElement(ListElement targetElement){
		
		// The target's position from the last layout is subtracted, so the next AdjustElements
		// places it at 0 plus any animation offset.
		if(targetElement == null) return;
		
		float pos = targetElement.rectTransform.anchoredPosition.x;
		
		if(scrollType == ScrollType.Vertical)
			pos = targetElement.rectTransform.anchoredPosition.y;
		
		scrollValue -= pos;
		scrollSpeed = 0;
		
	}
	
	public void ScrollToElement(int targetIndex, float spinDuration, float spinDistance = 1000f, float delay = 0f){
		
		// A call is ignored while another scroll animation runs.
		if(scrollingAnimation) return;
		
		StartCoroutine(ScrollToElementCoroutine(targetIndex, spinDuration, spinDistance, delay));
		
	}
	
	IEnumerator ScrollToElementCoroutine(int targetIndex, float spinDuration, float spinDistance, float delay){
		
		// Set before the first yield, so calls made during the wait are rejected.
		scrollingAnimation = true;
		
		yield return new WaitForSeconds(0.1f);
		
		scrollSpeed = 0;
		
		JumpToElement(targetIndex);
		
		// The list is shown shifted by spinDistance, then eased back to the target over
		// spinDuration following scrollingAnimCurve.
		scrollingAnimOffset = spinDistance;
		
		if(delay > 0)
			yield return new WaitForSeconds(delay);
		
		float t = 0;
		while(t < 1){
			// Uses scaled time, so with timeScale 0 the animation does not advance. t can
			// overshoot 1 on the last step, so the offset is forced to 0 afterwards.
			t += Time.deltaTime/spinDuration;
			scrollingAnimOffset = Mathf.Lerp(spinDistance, 0, scrollingAnimCurve.Evaluate(t));
			yield return null;
		}
		
		scrollingAnimOffset = 0;
		scrollingAnimation = false;
		
	}
	
	public void SpinList(float val){
		// Sets the speed directly. The inertia branch of LateUpdate then decays it.
		scrollSpeed = val;
	}
	
	void Grab(Vector2 grabPos){
		
		if(grabbed || !interactable || scrollingAnimation)
			return;
		
		origGrabPos = grabPos;
		preGrabScrollValue = scrollValue;
		
		// Zeroing the speed stops any coast, so the list follows only the drag.
		scrollSpeed = 0;
		
		grabbed = true;
		
	}
	
	void Release(){
		
		if(!grabbed)
			return;
		
		grabbed = false;
		
	}
	
	
	public void OnPointerDown(PointerEventData eventData){
		
		if(!interactable || scrollingAnimation)
			return;
		
		// Uses Input.mousePosition rather than eventData, so the grab point matches the source the
		// drag reads in LateUpdate.
		Grab(Input.mousePosition);
		
	}
	
}
