/*
 * Keeps a camera rig on a sphere around a pivot, looking at it, and wraps the rig's Camera for
 * coordinate conversion and Animator-driven animation. Awake must run first, because it finds or
 * creates the Camera that every other member uses. Pose setters move this component's own
 * transform, which carries the camera on or under it. Conversions go through the camera component
 * and the camera's own transform.
 */
namespace DallaVo.CameraManagement
{
    using DallaVo.Hierarchy;
    using DallaVo.Maths;
    using Runtime;
    using UnityEngine;

    public class SphericalCameraControl : UnityBehaviour, ISphericalCameraControlProxy, IAnimatableCameraProxy
    {
        /// <summary>
        /// When no child camera exists, one named main_camera is created and no Animator is looked
        /// up, so animator stays null until MarkAsAnimatable runs.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            mainCamera = GetComponentInChildren<Camera>();
            if (mainCamera == null)
            {
                var gameObject = HierarchyHelper.CreateGameObject("main_camera", transform);
                mainCamera = gameObject.AddComponent<Camera>();
            }
            else
            {
                // GetComponent yields null when the existing camera has no Animator, and the
                // animation members below then fail until MarkAsAnimatable adds one.
                animator = mainCamera.GetComponent<Animator>();
            }
        }
        public void MarkAsMain()
        {
            // Unity's Camera.main looks cameras up by this tag.
            mainCamera.tag = "MainCamera";
        }
        /// <summary>
        /// Must be called before the controller or any animation value is set on a camera that
        /// Awake created.
        /// </summary>
        public void MarkAsAnimatable()
        {
            animator = mainCamera.gameObject.AddComponent<Animator>();
        }
        public void SetHDREnabled(bool enabled)
        {
            mainCamera.allowHDR = enabled;
        }

        public void SetMSAAEnabled(bool enabled)
        {
            mainCamera.allowMSAA = enabled;
        }

        public void SetOcclusionCullingEnabled(bool enabled)
        {
            mainCamera.useOcclusionCulling = enabled;
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            set
            {
                animator.runtimeAnimatorController = value;
            }
        }

        /// <summary>
        /// The int ids are Animator parameter hashes, as produced by Animator.StringToHash.
        /// </summary>
        public void SetAnimationTrigger(int id)
        {
            animator.SetTrigger(id);
        }

        public void SetAnimationValue(int id, bool value)
        {
            animator.SetBool(id, value);
        }

        public void SetAnimationValue(int id, float value)
        {
            animator.SetFloat(id, value);
        }

        public void SetAnimationValue(int id, int value)
        {
            animator.SetInteger(id, value);
        }

        public DepthTextureMode depthTextureMode
        {
            get
            {
                return mainCamera.depthTextureMode;
            }
            set
            {
                mainCamera.depthTextureMode = value;
            }
        }

        public Camera cameraComponent { get { return mainCamera; } }
        /// <summary>
        /// Position and rotation are read from the rig transform that UpdateCamera writes, not from
        /// the camera's transform, which differs when the camera is offset inside the rig.
        /// </summary>
        public Vector3 cameraPosition { get { return transform.position; } }
        public Quaternion cameraRotation { get { return transform.rotation; } }
        public Angle cameraFieldOfView { get { return Angle.FromDegrees(mainCamera.fieldOfView); } }

        /// <summary>
        /// Faces the rig along lookAtDirection, using world up for roll, then places it on the
        /// sphere so that this direction points at the pivot.
        /// </summary>
        public void UpdateCamera(Vector3 pivotPosition, Normal lookAtDirection, float sphereRadius)
        {
            transform.rotation = Quaternion.LookRotation(lookAtDirection, Vector3.up);
            transform.position = CalculatePositionOnSphere(pivotPosition, lookAtDirection, sphereRadius);
        }

        public void UpdateCamera(Vector3 pivotPosition, Normal lookAtDirection, float sphereRadius, Angle fieldOfview)
        {
            UpdateCamera(pivotPosition, lookAtDirection, sphereRadius);

            mainCamera.fieldOfView = fieldOfview.ToDegrees();
        }

        /// <summary>
        /// Steps back from the pivot, against the viewing direction, by the radius. Example: pivot
        /// (0, 2, 0), direction (0, 0, 1) and radius 10 give (0, 2, -10), which looks along +z
        /// straight at the pivot.
        /// </summary>
        public static Vector3 CalculatePositionOnSphere(Vector3 pivotPosition, Normal lookAtDirection, float sphereRadius)
        {
            return pivotPosition - lookAtDirection * sphereRadius;
        }

        /// <summary>
        /// Copies pose and field of view through the Quaternion overload, so no pivot or radius is
        /// recovered from the other camera.
        /// </summary>
        public void CopyFromCamera(Camera otherCamera)
        {
            var fieldOfView = Angle.FromDegrees(otherCamera.fieldOfView);
            UpdateCamera(otherCamera.transform.position, otherCamera.transform.rotation, fieldOfView);
        }

        /// <summary>
        /// Viewport coordinates run from (0,0) at the bottom-left to (1,1) at the top-right, with z
        /// as the distance from the camera in world units.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 worldPosition)
        {
            return mainCamera.WorldToViewportPoint(worldPosition);
        }
        public Vector3 ViewportToWorldPoint(Vector3 viewportPosition)
        {
            return mainCamera.ViewportToWorldPoint(viewportPosition);
        }

        public Vector3 WorldSpaceToLocalSpace(Vector3 worldSpacePosition)
        {
            return mainCamera.transform.InverseTransformPoint(worldSpacePosition);
        }

        public Vector3 LocalSpaceToWorldSpace(Vector3 localSpacePosition)
        {
            return mainCamera.transform.TransformPoint(localSpacePosition);
        }

        public Vector3 WorldSpaceToScreenSpace(Vector3 worldSpace)
        {
            return mainCamera.WorldToScreenPoint(worldSpace);
        }

        /// <summary>
        /// Screen input is in pixels, and z must give the distance in front of the camera; with z
        /// at 0 the result is the camera's position.
        /// </summary>
        public Vector3 ScreenSpaceToWorldSpace(Vector3 screenSpace)
        {
            return mainCamera.ScreenToWorldPoint(screenSpace);
        }

        /// <summary>
        /// TransformDirection and InverseTransformDirection ignore scale, so a unit input keeps
        /// unit length, as FromNormalisedVector expects.
        /// </summary>
        public Normal WorldSpaceToLocalSpace(Normal worldSpace)
        {
            return Normal.FromNormalisedVector(mainCamera.transform.InverseTransformDirection(worldSpace));
        }

        public Normal LocalSpaceToWorldSpace(Normal localSpace)
        {
            return Normal.FromNormalisedVector(mainCamera.transform.TransformDirection(localSpace));
        }

        public Ray ScreenPointToRay(Vector2 screenSpace)
        {
            return mainCamera.ScreenPointToRay(screenSpace);
        }

        public void UpdateCamera(Vector3 position, Quaternion rotation)
        {
            transform.position = position;
            transform.rotation = rotation;
        }

        public void UpdateCamera(Vector3 position, Quaternion rotation, Angle fieldOfView)
        {
            UpdateCamera(position, rotation);
            mainCamera.fieldOfView = fieldOfView.ToDegrees();
        }
        /// <summary>
        /// Assigned only in Awake; every member assumes it is set.
        /// </summary>
        private Camera mainCamera;
        /// <summary>
        /// Null unless the found camera had an Animator or MarkAsAnimatable ran.
        /// </summary>
        private Animator animator;
    }
}
