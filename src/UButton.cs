/*
 * Base class for pointer-driven buttons. Awake registers four EventTrigger entries that track
 * whether the pointer is inside and pressed, calls the abstract OnHoverOver and OnHoverOut hooks
 * from those states, then runs the Initialize hook for subclasses.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventTrigger))]
public abstract class UButton : MonoBehaviour
	{
		// variables
		[SerializeField, HideInInspector] private EventTrigger et;
		bool isIn;
		bool isDown;
		
		// DELEGATES & EVENTS
		protected abstract void OnHoverOver();
		protected abstract void OnHoverOut();
		
		
		// GENERIC METHODS
		private void Awake()
		{
			AddEvent(EventTriggerType.PointerEnter, OnPointerEnter);
			AddEvent(EventTriggerType.PointerDown, OnPointerDown);
			AddEvent(EventTriggerType.PointerUp, OnPointerUp);
			AddEvent(EventTriggerType.PointerExit, OnPointerExit);
			
			Initialize();
		}
		
		void Reset()
		{
			// et is set only here, when the component is added or reset in the editor, and it is
			// serialized; AddEvent uses it during Awake.
			et = GetComponent<EventTrigger>();
		}
		
		
		void AddEvent(EventTriggerType eventType, UnityEngine.Events.UnityAction<BaseEventData> callback)
		{
			var entry = new EventTrigger.Entry();
			entry.eventID = eventType;
			entry.callback.AddListener(callback);
			et.triggers.Add(entry);
		}
		
		
		// EVENTS
		private void OnPointerEnter(BaseEventData data)
		{
			isIn = true;
			
			if (isDown)
				OnHoverOver();
		}
		
		/// <summary>
		/// Pressing always calls OnHoverOver. Entering or leaving calls a hook only while pressed,
		/// so dragging out turns the effect off and dragging back in turns it on.
		/// </summary>
		private void OnPointerDown(BaseEventData data)
		{
			isDown = true;
			OnHoverOver();
		}
		
		private void OnPointerUp(BaseEventData data)
		{
			isDown = false;
			
			// Releasing outside calls nothing, because OnPointerExit already called OnHoverOut.
			if (isIn)
				OnHoverOut();
		}
		
		private void OnPointerExit(BaseEventData data)
		{
			isIn = false;
			
			if (isDown)
				OnHoverOut();
		}
		
		
		// OVERRIDES
		protected virtual void Initialize() { }
	}
