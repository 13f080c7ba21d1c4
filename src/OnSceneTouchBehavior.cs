/*
 * Forwards pointer down, up and drag events to InputHandler.Current's matching delegate. An event
 * is dropped when Time.timeScale is below 1, as during ExitSessionPress's dialog, when no
 * InputHandler exists, or when that slot has no handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class OnSceneTouchBehavior: MonoBehaviour, IPointerUpHandler, IEventSystemHandler, IPointerDownHandler, IDragHandler {
	
	public void OnPointerDown (PointerEventData eventData)
	{
		// Warning GameEnd Check is ugly hack
		if (Time.timeScale < 1)
			return;
		
		if (null == InputHandler.Current) {
			return;
		}
		
		if (null != InputHandler.Current.SceneTouchDown){
			InputHandler.Current.SceneTouchDown(eventData);
		}
	}

	
	public void OnPointerUp (PointerEventData eventData)
	{
		// Warning GameEnd Check is ugly hack
		if (Time.timeScale < 1)
			return;
		
		if (null == InputHandler.Current) {
			return;
		}
		
		if (null != InputHandler.Current.SceneTouchUp){
			InputHandler.Current.SceneTouchUp(eventData);
		}
	}

	
	public void OnDrag (PointerEventData eventData)
	{
		// Warning GameEnd Check is ugly hack
		if (Time.timeScale < 1)
			return;
			
		if (null == InputHandler.Current) {
			return;
		}
		
		if (null != InputHandler.Current.SceneTouchDrag){
			InputHandler.Current.SceneTouchDrag(eventData);
		}
	}
}
