/*
 * A pointer-driven button that invokes a serialized click event and switches between two visual
 * states. Awake caches the Outline and Shadow components on the background and texts, plus the
 * shadow's starting offset, then applies onState and the released look. Pointer handlers route
 * into the virtual Click, Down, Up, Enter and Exit; press and release play sounds, drive the
 * animator's "Pressed" bool and slide the contents along the shadow. SetEnabled, SetDisabled and
 * SetToggleGraphics choose onState or offState, and RefreshState copies sprites, text color and
 * effect toggles from it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Rennotra.UI{

	public class SimpleButton : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler {

		[Header("Simple Button")]

		[SerializeField]
		[FormerlySerializedAs("onClick")]
		private Button.ButtonClickedEvent m_OnClick = new Button.ButtonClickedEvent();
		/// <summary>
		/// Read only as the value of the animator's Pressed bool on press. The pointer handlers
		/// check UI.interactive instead.
		/// </summary>
		public bool interactive = true;

		public RectTransform contents;
		public Image iconImage;
		public Image backgroundImage;

		public Text[] texts;

		[Space]
		public ButtonStateData onState;
		public ButtonStateData offState;
		internal ButtonStateData currentState;

		[Space]
		public bool mute;
		public AudioClip pressSound;
		public AudioClip releaseSound;

		[Header("Animation")]
		public Animator anim ;

		internal Shadow backgroundShadow;
		internal Outline backgroundOutline;
		/// <summary>
		/// The shadow's effectDistance captured in Awake. Press eases from it toward zero, and
		/// release restores it.
		/// </summary>
		internal Vector2 backgroundShadowOffset;

		internal List<Shadow> textShadows = new List<Shadow>();
		internal List<Outline> textOutlines = new List<Outline>();

		public virtual void Awake(){

			if(anim == null)
				anim = GetComponent<Animator>();

			if(backgroundImage){
				backgroundOutline = backgroundImage.GetComponent<Outline>();
				backgroundShadow = backgroundImage.GetComponent<Shadow>();

				if(backgroundShadow)
					backgroundShadowOffset = backgroundShadow.effectDistance;
			}

			// Only components present at Awake are cached, so RefreshState toggles only those.
			if(texts != null && texts.Length > 0){
				foreach(Text text in texts){
					Outline o = text.GetComponent<Outline>();
					Shadow s = text.GetComponent<Shadow>();

					if(o)
						textOutlines.Add(o);
					if(s)
						textShadows.Add(s);
				}

			}

			// Must come before UnpressEffects, which reads currentState.
			SetState(onState);

			UnpressEffects();

		}

		public Button.ButtonClickedEvent onClick{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

		public virtual void Click(){
			m_OnClick.Invoke ();
		}

		public virtual void Down(){
			PlaySound(pressSound);
			PressEffects();
		}

		public virtual void Up(){
			PlaySound(releaseSound);
			UnpressEffects();
		}

		public virtual void Enter(){
		}

		public virtual void Exit(){
			// Leaving while held restores the released look without playing the release sound.
			UnpressEffects();
		}

		private void PressEffects(){
			if(anim)
				anim.SetBool("Pressed", this.interactive);

			if (currentState != null && contents && backgroundShadow && currentState.pressDownAmount > 0) {
				// With a shadow offset of (4,-4) and pressDownAmount 0.5, the contents move to
				// (2,-2) and the shadow shrinks to (2,-2), so the face appears to sink onto its
				// shadow.
				contents.anchoredPosition = Vector2.Lerp (Vector2.zero, backgroundShadow.effectDistance, currentState.pressDownAmount);
				backgroundShadow.effectDistance = Vector2.Lerp (backgroundShadowOffset, Vector2.zero, currentState.pressDownAmount);
			}

		}

		private void UnpressEffects(){

			if(anim)
				anim.SetBool("Pressed", false);

			if (currentState != null && contents && backgroundShadow && currentState.pressDownAmount > 0) {
				// Restores the exact resting values instead of easing back.
				contents.anchoredPosition = Vector2.zero;
				backgroundShadow.effectDistance = backgroundShadowOffset;
			}

		}


		public void OnPointerClick(PointerEventData eventData){

			// Each pointer handler returns early while UI.interactive is false.
			if(!UI.interactive)
				return;

			Click();
		}

		public void OnPointerDown(PointerEventData eventData){
			if(!UI.interactive)
				return;

			Down();
		}

		public void OnPointerUp(PointerEventData eventData){
			if(!UI.interactive)
				return;

			Up();
		}

		public void OnPointerEnter(PointerEventData data){
			if(!UI.interactive)
				return;

			Enter();
		}

		public void OnPointerExit(PointerEventData eventData){
			if(!UI.interactive)
				return;

			Exit();
		}




		public virtual void SetToggleGraphics(bool toggledOn){
			if(toggledOn)
				SetEnabled();
			else
				SetDisabled();
		}

		public virtual void SetDisabled(){
			SetState(offState);
		}

		public virtual void SetEnabled(){
			SetState(onState);
		}

		void SetState(ButtonStateData targetState){
			currentState = targetState;
			RefreshState ();
		}

		public void RefreshState(){
			// Expects currentState to be set. A state with no sprite leaves the current sprite in
			// place.
			if(iconImage && currentState.sprite)
				iconImage.sprite = currentState.sprite;

			if(backgroundImage){

				if(currentState.background)
					backgroundImage.sprite = currentState.background;

				if(backgroundShadow)
					backgroundShadow.enabled = currentState.backgroundShadow;
			}

			if(texts != null && texts.Length > 0){
				foreach(Text text in texts)
					text.color = currentState.textColor;

				// Only the outlines and shadows found in Awake are toggled.
				foreach(Outline outline in textOutlines)
					outline.enabled = currentState.textOutlines;
				foreach(Shadow shadow in textShadows)
					shadow.enabled = currentState.textShadows;

			}


		}

		void PlaySound(AudioClip clip){

			// Nothing plays when the button is muted or the clip is missing.
			if(mute || clip == null)
				return;

			Audio.PlayClip(clip, 1f);

		}

		[System.Serializable]
		public class ButtonStateData{

			[Header("Images")]
			public Sprite sprite ;
			public Sprite background ;
			/// <summary>
			/// A value of 0 turns off the press slide entirely, because both effect methods require
			/// it to be above 0.
			/// </summary>
			[Range(0,1f)]
			public float pressDownAmount = 0;

			[Header("Colors")]
			public Color colorTint = Color.white;
			public Color textColor = Color.white;

			[Header("Effects")]
			public bool backgroundShadow = true;
			public bool backgroundOutline = true;
			public bool textShadows = true;
			public bool textOutlines = true;
			[Header("Animation")]
			public string animationTrigger = string.Empty;
			public string animationBoolean = string.Empty;

		}

	}

}
