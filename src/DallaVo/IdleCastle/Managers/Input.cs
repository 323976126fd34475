/*
 * Turns the first touch, or the left mouse button when no touch is present, into static begin,
 * move and end events carrying screen positions. On a begin it also raycasts from the main camera
 * and raises OnCastleTapped when the ray hits layer 14.
 */
using UnityEngine;

namespace DallaVo.IdleCastle.Managers 
{
	public class InputManager : MonoBehaviour {

	public delegate void TouchBeginAction(Vector2 position);
	public static event TouchBeginAction OnTouchBegin;

	public delegate void TouchMovedAction(Vector2 position);
	public static event TouchMovedAction OnTouchMoved;

	public delegate void TouchEndedAction ();
	public static event TouchEndedAction OnTouchEnded;
		public delegate void CastleTappedAction();
		public static event CastleTappedAction OnCastleTapped;

	public delegate void TouchCountAction(int count);
	public static event TouchCountAction OnTouchCountChange;

	private Vector2 lastTouchPosition = Vector2.zero;

	// Update is called once per frame
	void Update () {		
		DetectInput();	
	}

	void DetectInput() 
	{
		if (Input.touchCount > 0) 
		{
			Touch touch = Input.GetTouch (0);
			SwitchTouchState (touch.position, touch.phase);
		} 
		else if (Input.touchCount == 0) {
			if (Input.GetMouseButtonDown (0)) {
				SwitchTouchState (new Vector2 (Input.mousePosition.x, Input.mousePosition.y), TouchPhase.Began);
			}
			if (Input.GetMouseButton (0)) {
				// GetMouseButton is also true in the press frame, so a click raises Began and then
				// Moved in the same frame.
				SwitchTouchState (new Vector2 (Input.mousePosition.x, Input.mousePosition.y), TouchPhase.Moved);
			}
			if (Input.GetMouseButtonUp (0)) {
				SwitchTouchState (new Vector2 (Input.mousePosition.x, Input.mousePosition.y), TouchPhase.Ended);
			}
		}
	}
		
	private void SwitchTouchState(Vector2 position, TouchPhase phase)
	{
		lastTouchPosition = position;

		switch (phase) {
		case TouchPhase.Began:
			TouchInputDown (position);
			break;
		case TouchPhase.Moved:
			TouchInputMoved (position);
			break;
		// Stationary touches are reported as moves, so listeners get the position every frame
		// while a finger is down.
		case TouchPhase.Stationary:			
			TouchInputMoved (position);
			break;
		case TouchPhase.Ended:			
		case TouchPhase.Canceled:
			TouchInputEnded();
			break;
		default:			
			break;
		}
	}

	void TouchInputDown (Vector2 position)
	{
		if (OnTouchBegin != null) {
			OnTouchBegin (position);
		}

		// Needs a camera tagged MainCamera for Camera.main.
		Ray ray = Camera.main.ScreenPointToRay (position);
		RaycastHit hit;
		// Bit mask with only layer 14 set, so the ray ignores every other layer.
		int layerMask = 1 << 14;
		// Debug.DrawRay only draws in the editor's Scene view, here for one second.
		Debug.DrawRay(ray.origin, ray.direction * 100, Color.red, 1f);
		if (Physics.Raycast (ray, out hit, Mathf.Infinity, layerMask)) {
			if (OnCastleTapped != null) {
				OnCastleTapped ();
			}
		}
	}

	void TouchInputMoved (Vector2 position)
	{
		if (OnTouchMoved != null) {
			OnTouchMoved (position);
		}
	}

	void TouchInputEnded ()
	{
		if (OnTouchEnded != null) {
			OnTouchEnded ();
		}
	}
}
}
