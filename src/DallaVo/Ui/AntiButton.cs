/*
 * Reports primary-button presses and releases to listeners, skipping any made over an interface
 * element below this object. Each frame, Update polls the button and consults ChildPressed, which
 * raycasts through the current EventSystem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DallaVo.Ui 
{
    public class AntiButton : MonoBehaviour
    {
        public event Action onPressedDown;
        public event Action onPressedUp;

        protected virtual void Update() {
            // A press is tested first, then a release in the same frame is checked as well.
            if (Input.GetMouseButtonDown(0) && onPressedDown != null) {
                if (!ChildPressed) {
                    onPressedDown.Invoke();
                }
            }
            if (Input.GetMouseButtonUp(0) && onPressedUp != null) {
                if (!ChildPressed) {
                    onPressedUp.Invoke();
                }
            }
        }

        private bool ChildPressed {
            get {

                // check if there was a UI btn in the way
                EventSystem current = EventSystem.current;
                PointerEventData pointerData = new PointerEventData(current);
                List<RaycastResult> hits = new List<RaycastResult>();
                pointerData.position = Input.mousePosition;
                current.RaycastAll(pointerData, hits);
                foreach (RaycastResult hit in hits) {
                    // GetComponentsInParent includes the hit object itself, so a hit on this
                    // object or any descendant counts.
                    if (Array.FindIndex(hit.gameObject.GetComponentsInParent<AntiButton>(), item => item == this) != -1) {
                        return true;
                    }
                }

                return false;
            }
        }
    }
}
