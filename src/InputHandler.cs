/*
 * Singleton hub holding delegate slots for scene touches and the back button. OnSceneTouchBehavior
 * invokes the touch slots, and other code assigns the handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputHandler : MonoBehaviour {
	
	protected static InputHandler _current;
	
	public static InputHandler Current{

		get {
			return _current;
		}
		private set {
			_current = value;
		}

	}
	
	public TouchCommand SceneTouchDown;
	
	public TouchCommand SceneTouchUp;
	
	public TouchCommand SceneTouchDrag;	
	
	public Command BackButtonPressed;

	public void Awake(){
		Current = this;
	}
	
	public delegate void Command();
	
	public delegate void TouchCommand(PointerEventData data);
}
