/*
 * Turns a tap or click on this object's collider into an OnPressed call. Each frame, Update reads
 * the touches, or the mouse when there are none. It raycasts through the GUI camera to check
 * whether this transform was hit, and sets pressed on a hit. OnPressed fires on a release that
 * comes soon enough and hasn't drifted too far.
 */
using UnityEngine;
using System;

public class Button : MonoBehaviour {
	public System.Action OnPressed;
	public GameObject Highlight;
	
	private bool _pressed;
	/// <summary>
	/// Setting pressed also shows or hides Highlight when one is assigned.
	/// </summary>
	bool pressed {
		set {
			_pressed = value;
			if (Highlight) {
				Highlight.SetActive(_pressed);
			}
		} get {
			return _pressed;
		}
	}
	
	/// <summary>
	/// These are the pixels the pointer may move from its press point before the press is
	/// cancelled, and the seconds a press may last and still fire.
	/// </summary>
	const float MAX_DELTA_MOVEMENT = 20f;
	const float MAX_TIME = 1.5f;
	
	public LayerMask raycastLayerMask = -1;
	public LayerMask raycastBlockLayerMask = -1;
	int fingerID;
	Vector2 previousPosition;
	float previousTime;
	
	void Update() {
		if (Input.touchCount > 0) {
			foreach (var i in Input.touches) {
				
				// A tracked finger that moves more than MAX_DELTA_MOVEMENT pixels from its start
				// cancels the press, so a drag never fires.
				if (pressed && i.fingerId == fingerID) {
					if ((previousPosition - i.position).magnitude > MAX_DELTA_MOVEMENT) {
						pressed = false;
					}
				}
				
				// Only a new touch, or an ending touch while pressed, goes on to the raycast.
				if (i.phase != TouchPhase.Began && (i.phase != TouchPhase.Ended || !pressed)) {
					continue;
				}
				
				int count = tk2dUIManager.allCameras.Count;
				bool found = false;  
				for (int j = 0; j < count; j++){
					if (tk2dUIManager.allCameras[j].name == "GuiCamera (dont rename elements!!!)") {
						tk2dUICamera currentCamera = tk2dUIManager.allCameras[j];
						Ray ray = currentCamera.HostCamera.ScreenPointToRay(i.position);
						RaycastHit hit;
						if (Physics.Raycast(ray, out hit, currentCamera.HostCamera.farClipPlane, raycastLayerMask.value)){
							// With a block mask set, a blocker not named ScrollBox ends the whole
							// Update, and a ray that hits no blocker skips this camera.
							if (raycastBlockLayerMask.value != -1) {
								RaycastHit hitBlock;
								if (Physics.Raycast(ray, out hitBlock, currentCamera.HostCamera.farClipPlane, raycastBlockLayerMask.value)){
									if (hitBlock.collider != null && hitBlock.collider.name != "ScrollBox") {
										return;
									}
								} else {
									continue;
								}
							}
							if (hit.transform == this.transform){
								found = true;
								break;
							}
						}
					}
				}
				if (!found) {
					// Returning here leaves any later touches in this frame unhandled.
					return;
				}
				
				if (i.phase == TouchPhase.Began) {
					fingerID = i.fingerId;
					previousPosition = i.position;
					previousTime = Time.time;
					pressed = true;
				} else if (i.phase == TouchPhase.Ended && pressed && i.fingerId == fingerID) {
					pressed = false;
					// Pressed at 2.0 and released at 3.2 gives 1.2, under 1.5, so OnPressed fires;
					// released at 3.6 it does not.
					if (Time.time - previousTime < MAX_TIME) {
						if (OnPressed != null) {
							OnPressed();
						}
					}
				}
			}
		} else {
			// The mouse path mirrors the touch path, without a finger id to match.
			if (pressed) {
				if ((previousPosition - (Vector2)Input.mousePosition).magnitude > MAX_DELTA_MOVEMENT) {
					pressed = false;
				}
			}
				
			if (!Input.GetMouseButtonDown(0) && (!Input.GetMouseButtonUp(0) || !pressed)) {
				return;
			}
			
			
			int count = tk2dUIManager.allCameras.Count;
			bool found = false;  
			for (int j = 0; j < count; j++) {
				if (tk2dUIManager.allCameras[j].name == "GuiCamera (dont rename elements!!!)") {
					tk2dUICamera currentCamera = tk2dUIManager.allCameras[j];
					Ray ray = currentCamera.HostCamera.ScreenPointToRay(Input.mousePosition);
					RaycastHit hit;
					if (Physics.Raycast(ray, out hit, currentCamera.HostCamera.farClipPlane, raycastLayerMask.value)){
						if (raycastBlockLayerMask.value != -1) {
							RaycastHit hitBlock;
							if (Physics.Raycast(ray, out hitBlock, currentCamera.HostCamera.farClipPlane, raycastBlockLayerMask.value)){
								if (hitBlock.collider != null && hitBlock.collider.name != "ScrollBox") {
									return;
								}
							} else {
								continue;
							}
						}
						if (hit.transform == this.transform) {
							found = true;
							break;
						}
					}
				}
			}
			if (!found) {
				return;
			}
			
			if (Input.GetMouseButtonDown(0)) {
				previousPosition = Input.mousePosition;
				previousTime = Time.time;
				pressed = true;
			} else if (pressed) {
				pressed = false;
				if (Time.time - previousTime < MAX_TIME) {
					if (OnPressed != null) {
						OnPressed();
					}
				}
			}
		}
	}
}
