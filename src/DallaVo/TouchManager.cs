/*
 * Turns touch input (or, with no touches, the left mouse button as finger 0) into the touch
 * notifications. Each frame it reports no touches, or touching; a first touch, an additional
 * touch, a single touch continuing (or several, with zoom and rotate from the first two) and lifts.
 * A touch that does not start over the UI is raycast from the main camera into the scene; the
 * TouchableObjects linked to the hit collider (on a layer they accept) are stacked, innermost on
 * top. Those that react on touch down get NotificationTouchDownOnTouchableObject at once; the others
 * get NotificationTouchableObjectTouched when the same finger lifts over them (a second time within
 * DoubleTapTime when they require a double tap). Their linked behaviour is also told directly
 * through ITouchableBehaviour or ITouchableBehaviourExtended.
 */
using System.Collections.Generic;
using DallaVo.Execution;
using DallaVo.NotificationManagement;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DallaVo
{
    /// <summary>
    /// Per-frame input state is shared through fields: OnUpdate replaces touches before calling the
    /// handlers, which read it directly, while firstTouchInfo and firstTouchOverUi carry the first
    /// finger's result from its Began frame to the frame its last finger lifts.
    /// </summary>
    public class TouchManager : Manager
    {
        #region Types
        /// <summary>
        /// What a touch hit: the TouchableObjects linked to the hit collider, innermost on top.
        /// </summary>
        public class TouchedObjectsInfo
        {
            public readonly Stack<TouchableObject> TouchedObjects = new Stack<TouchableObject>();
            /// <summary>
            /// Left at its default when the raycast hits nothing.
            /// </summary>
            public RaycastHit Hit;

            public bool HasTouchedObject
            {
                get { return TouchedObjects.Count > 0; }
            }
        }
        #endregion

        #region Members
        /// <summary>
        /// Longest time, in seconds, between the two taps of a double tap.
        /// </summary>
        public const float DoubleTapTime = 0.3f;

        /// <summary>
        /// Rebuilt by ReadTouches at the start of every OnUpdate; OnTouchBegan, OnTouchLifted and
        /// UpdateGestures all read this field rather than a parameter.
        /// </summary>
        private List<TouchData> touches = new List<TouchData>();
        /// <summary>
        /// Null while the first touch is over the UI, after the gesture has been finished, or
        /// before any touch; together with firstTouchOverUi false this tells OnTouchLifted there is
        /// nothing to finish.
        /// </summary>
        private TouchedObjectsInfo firstTouchInfo;
        private bool firstTouchOverUi;
        /// <summary>
        /// Realtime of the last frame with any touch, used to report idle time: touched at 10.0 and
        /// no touches at 12.5 sends 2.5.
        /// </summary>
        private float lastTouchTime;
        /// <summary>
        /// Zoom and rotate baselines exist only while two or more touches are active; they are
        /// dropped as soon as fewer remain.
        /// </summary>
        private InputZoomData zoomData;
        private InputRotateData rotateData;
        #endregion

        #region Manager
        protected override void OnInitialise()
        {
            base.OnInitialise();

            // Starting the idle clock here makes NotificationNoTouches count from initialisation
            // until the first touch.
            lastTouchTime = Time.realtimeSinceStartup;
            RegisterForUpdate(UpdateType.Update);
        }

        public override UpdateState OnUpdate()
        {
            // Must come first, since every handler below reads the field rather than local data.
            touches = ReadTouches();

            if (touches.Count == 0)
            {
                Trigger(new NotificationNoTouches(Time.realtimeSinceStartup - lastTouchTime));
                return UpdateState.Updating;
            }

            lastTouchTime = Time.realtimeSinceStartup;
            Trigger(new NotificationIsTouchingScreen());

            // Counted once before the loop, so every handler this frame sees the same number. With
            // two fingers down and one lifting, the count is 1, so the lift handler returns early
            // and the tap is not finished yet.
            int activeCount = touches.FindAll(touch => touch.IsActive).Count;

            foreach (TouchData touch in touches)
            {
                if (touch.Phase == TouchPhase.Began)
                {
                    // A touch in its Began phase is active, so it is part of activeCount here.
                    OnTouchBegan(touch, activeCount);
                }
                else if (!touch.IsActive)
                {
                    OnTouchLifted(touch, activeCount);
                }
            }

            // Requires exactly one reported touch: in a frame where one of two fingers lifts, two
            // touches are reported and no continue notification is sent.
            if (activeCount == 1 && touches.Count == 1 && touches[0].Phase != TouchPhase.Began)
            {
                if (firstTouchOverUi)
                {
                    Trigger(new NotificationSingleTouchContinuesOverUi(touches[0]));
                }
                else
                {
                    Trigger(new NotificationSingleTouchContinues(touches[0], firstTouchInfo));
                }
            }
            else if (activeCount >= 2)
            {
                // The list passed here includes any touches that ended this frame.
                Trigger(new NotificationMultiTouchContinues(touches));
                UpdateGestures();
            }

            // Clearing the baselines means the next pinch measures from its own starting
            // positions.
            if (activeCount < 2)
            {
                zoomData = null;
                rotateData = null;
            }

            return UpdateState.Updating;
        }
        #endregion

        #region Private methods
        private static List<TouchData> ReadTouches()
        {
            var result = new List<TouchData>();

            // Real touches take precedence, so the mouse is read only on frames with no touches.
            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    Touch touch = Input.GetTouch(i);
                    result.Add(new TouchData(touch.fingerId, touch.position, touch.phase));
                }
            }
            else
            {
                Vector2 mousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

                // Checked in this order so each frame yields at most one mouse entry; a press
                // frame reports Began even while the button is held.
                if (Input.GetMouseButtonDown(0))
                {
                    result.Add(new TouchData(0, mousePosition, TouchPhase.Began));
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    result.Add(new TouchData(0, mousePosition, TouchPhase.Ended));
                }
                else if (Input.GetMouseButton(0))
                {
                    result.Add(new TouchData(0, mousePosition, TouchPhase.Moved));
                }
            }

            return result;
        }

        private void OnTouchBegan(TouchData touch, int activeCount)
        {
            // Another finger is already down, or two began in the same frame; in both cases the
            // first-touch state is left as it was.
            if (activeCount > 1)
            {
                Trigger(new NotificationAdditionalTouchBegun(touches));
                return;
            }

            // Asks the event system about the pointer; the touch's position is not passed.
            firstTouchOverUi = IsOverUi();
            // Cleared first so information from an earlier gesture cannot reach this one.
            firstTouchInfo = null;

            if (firstTouchOverUi)
            {
                Trigger(new NotificationFirstTouchBegunOverUi(touch));
                return;
            }

            firstTouchInfo = Raycast(touch);
            Trigger(new NotificationFirstTouchBegun(touch, firstTouchInfo));

            // Enumerating a Stack starts at the top, so the innermost object is notified first.
            foreach (TouchableObject touchableObject in firstTouchInfo.TouchedObjects)
            {
                if (touchableObject.DoesNotRequireSingleTapAndLift || touchableObject.ValidTouchPhase == TouchPhase.Began)
                {
                    NotifyTouched(touchableObject, touch, firstTouchInfo.Hit, true);
                }
            }
        }

        private void OnTouchLifted(TouchData touch, int activeCount)
        {
            // Sent for every ended or cancelled touch, even when other fingers remain down.
            Trigger(new NotificationTouchedLifted(touches));

            // Only the last finger to lift finishes the gesture; because the first-touch state
            // survives additional touches, the lift of the final finger still completes it.
            if (activeCount > 0 || (firstTouchInfo == null && !firstTouchOverUi))
            {
                return;
            }

            if (firstTouchOverUi)
            {
                Trigger(new NotificationSingleUiTouchAndLift(touch));
                // Reset so a later lift without a new UI touch returns early.
                firstTouchOverUi = false;
                return;
            }

            // Raycasts again at the lift position; an object counts only if it is in both the down
            // and the lift stacks, so sliding off an object before lifting cancels its tap.
            TouchedObjectsInfo liftInfo = Raycast(touch);
            Trigger(new NotificationSingleTouchAndLift(touch, liftInfo.HasTouchedObject));

            foreach (TouchableObject touchableObject in firstTouchInfo.TouchedObjects)
            {
                if (!touchableObject.DoesNotRequireSingleTapAndLift && touchableObject.ValidTouchPhase == TouchPhase.Ended
                    && liftInfo.TouchedObjects.Contains(touchableObject) && IsValidTap(touchableObject))
                {
                    NotifyTouched(touchableObject, touch, liftInfo.Hit, false);
                }
            }

            // Cleared so the gesture is finished once.
            firstTouchInfo = null;
        }

        /// <summary>
        /// With a double tap required, a first tap at 5.0 stores 5.0 and returns false; a second at
        /// 5.2 is within 0.3, so it returns true and stores negative infinity, so a third tap at
        /// 5.4 counts as a new first tap. A second tap at 5.5 instead returns false and becomes the
        /// new first tap.
        /// </summary>
        private static bool IsValidTap(TouchableObject touchableObject)
        {
            if (!touchableObject.RequiresDoubleTap)
            {
                return true;
            }

            float now = Time.realtimeSinceStartup;
            bool secondTap = now - touchableObject.LastValidInteractionTime <= DoubleTapTime;
            touchableObject.SetLastValidInteractionTime(secondTap ? float.NegativeInfinity : now);
            return secondTap;
        }

        private void NotifyTouched(TouchableObject touchableObject, TouchData touch, RaycastHit hit, bool touchDown)
        {
            // Falls back to the touchable object itself when no behaviour is linked; the parent
            // class name is used only when the event is cast to the parent class.
            UnityBehaviour linkedBehaviour = touchableObject.LinkedBehaviour != null ? touchableObject.LinkedBehaviour : touchableObject;
            string parentClassName = touchableObject.CastEventToParentClass ? touchableObject.ParentClassName : null;

            INotification notification;
            if (touchDown)
            {
                notification = touchableObject.CastEventToParentClass
                    ? NotificationTouchDownOnTouchableObject<UnityBehaviour>.CreateNotificationFromParentName(linkedBehaviour, parentClassName)
                    : NotificationTouchDownOnTouchableObject<UnityBehaviour>.CreateNotification(linkedBehaviour);
            }
            else
            {
                notification = touchableObject.CastEventToParentClass
                    ? NotificationTouchableObjectTouched<UnityBehaviour>.CreateNotificationFromParentName(linkedBehaviour, parentClassName)
                    : NotificationTouchableObjectTouched<UnityBehaviour>.CreateNotification(linkedBehaviour);
            }

            Trigger(notification);

            // These two checks are independent, so a behaviour implementing both interfaces is
            // called twice.
            if (linkedBehaviour is ITouchableBehaviour touchableBehaviour)
            {
                touchableBehaviour.OnTouched();
            }

            if (linkedBehaviour is ITouchableBehaviourExtended touchableBehaviourExtended)
            {
                touchableBehaviourExtended.OnTouched(new TouchableBehaviourData(touch, hit, false));
            }
        }

        private static bool IsOverUi()
        {
            // Without a current event system nothing counts as over the UI.
            return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
        }

        /// <summary>
        /// Raycasts the touch from the main camera and stacks the TouchableObjects linked to the hit
        /// collider, from the root down, so the innermost ends on top.
        /// </summary>
        private static TouchedObjectsInfo Raycast(TouchData touch)
        {
            var info = new TouchedObjectsInfo();
            Camera camera = Camera.main;
            RaycastHit hit;

            // The stack stays empty when there is no main camera or nothing is hit; -1 tests every
            // layer.
            if (camera == null || !Physics.Raycast(camera.ScreenPointToRay(touch.Position), out hit, Mathf.Infinity, -1))
            {
                return info;
            }

            info.Hit = hit;
            var linked = new List<TouchableObject>();
            // The hit collider's layer as a mask bit: layer 8 gives 256, which must be set in a
            // touchable object's TouchLayerMask for it to accept the hit.
            int layerBit = 1 << hit.collider.gameObject.layer;

            // Walks from the hit transform up through its parents, so touchable objects on
            // ancestors also qualify when they report themselves linked to the hit collider.
            for (Transform current = hit.collider.transform; current != null; current = current.parent)
            {
                TouchableObject touchableObject = current.GetComponent<TouchableObject>();
                if (touchableObject != null && (touchableObject.TouchLayerMask & layerBit) != 0 && touchableObject.IsLinkedToCollider(hit.collider))
                {
                    linked.Add(touchableObject);
                }
            }

            // linked runs from innermost to root, so pushing from its end leaves the innermost
            // object on top.
            for (int i = linked.Count - 1; i >= 0; i--)
            {
                info.TouchedObjects.Push(linked[i]);
            }

            return info;
        }

        private void UpdateGestures()
        {
            // Positions are taken from the first two reported touches.
            Vector2 position1 = touches[0].Position;
            Vector2 position2 = touches[1].Position;

            // The first multi-touch frame only records the baseline; later frames update each
            // gesture, passing it the other one.
            if (zoomData == null)
            {
                zoomData = new InputZoomData(position1, position2);
                rotateData = new InputRotateData(position1, position2);
            }
            else
            {
                zoomData.UpdateZoom(position1, position2, null, rotateData);
                rotateData.UpdateRotate(position1, position2, null, zoomData);
            }

            Trigger(new NotificationInputZoom(zoomData));
            Trigger(new NotificationInputRotate(rotateData));
        }
        #endregion
    }
}
