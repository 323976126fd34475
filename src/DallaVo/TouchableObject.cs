using System.Collections.Generic;
using DallaVo.VirtualPrefabManagement;
using UnityEngine;

namespace DallaVo
{
    /// <summary>
    /// Touchable object.
    /// </summary>
	public class TouchableObject : ManagedBehaviour<TouchManager>
	{
		/// <value>
		/// The LinkedBehaviour property represents the UnityBehaviour that is to receive touch events.
		/// </value>
		public UnityBehaviour LinkedBehaviour
		{
			get
			{
				return linkedBehaviour;
			}
		}

		/// <value>
		/// The TouchLayerMask property represents the layers of the objects on the screen that
		/// can receive a touch interaction.
		/// </value>
		/// <remarks>
		/// These properties are attached to the UnityBehaviour that will receive the interaction.
		/// </remarks>
		public LayerMask TouchLayerMask
		{
			get
			{
				return touchLayerMask;
			}
			set
			{
				touchLayerMask = value;
			}
		}

        /// <summary>
        /// The touch colliders.
        /// </summary>
        [SerializeField]
        protected Collider[] colliders;

		/// <value>
		/// The RequiresDoubleTap property indicates whether a tap should require two taps within a given time.
		/// </value>
		public bool RequiresDoubleTap
		{
			get
			{
				return requiresDoubleTap;
			}
		}

		/// <value>
		/// The LastValidInteractionTime is used internally to store the time and allow for double taps.
		/// </value>
		public float LastValidInteractionTime { get; private set; }

        /// <value>
        /// This indicates that a finger that begins touching an object is no longer required to be lifted to complete a tap.
        /// </value>
        public bool DoesNotRequireSingleTapAndLift
        {
            get
            {
                return doesNotRequireSingleTapAndLift;
            }

            set
            {
                doesNotRequireSingleTapAndLift = value;
            }
        }

		/// <value>
		/// The valid phase of the touch interaction.
		/// </value>
        public TouchPhase ValidTouchPhase
        {
            get
            {
                return validTouchPhase;
            }
            
            set
            {
                validTouchPhase = value;
            }
        }

        /// <value>
        /// The valid touch mode of the touch interaction.
        /// </value>
        /// <remarks>
        /// This allows touch events to find this object to determine pressure or
        /// no pressure or both pressure and no pressure.  This was designed to
        /// distingush pressure devices from non-pressure devices.
        /// </remarks>
        public TouchMode ValidTouchMode
        {
            get
            {
                return touchMode;
            }
        }

        /// <summary>
        /// The touch modes of the touch interaction.
        /// </summary>
        public enum TouchMode
        {
            NonPressure,
            Pressure,
            Both
        }

        /// <summary>
        /// The pressure phases of the touch interaction.
        /// </summary>
        public enum PressureTouchPhase
        {
            /// <summary>
            /// The began pressure threshold phase.
            /// </summary>
            Began,
            /// <summary>
            /// The ended pressure threshold phase.
            /// </summary>
            Ended
        }

        /// <summary>
        /// The valid pressure touch phase of the touch interaction.
        /// </summary>
        /// <remarks>
        /// This allows pressure threshold touch events to be handled either
        /// when the threshold has been exceeded or where the touch pressure
        /// drops below the threshold.  By default, the pressure threshold
        /// touch dispatch on pressure threshold exceeded but not when the
        /// pressure falls below the threshold.
        /// </remarks>
        public PressureTouchPhase ValidPressureTouchPhase
        {
            get
            {
                return pressureTouchPhase;
            }
        }

		/// <value>
		/// The Colliders list of Unity Colliders associated with this TouchableObject.
		/// </value>
		/// <remarks>
		/// Collider list holds the list of colliders the user has dragged into the component. The goal
        /// of this property to make it easier for the user to insert a list of Colliders into this
        /// component without having kludgy for loops to do the same thing.
		/// </remarks>
        public List<Collider> Colliders
        {
            get
            {
                if(colliderList == null)
                {
                    colliderList = colliders != null ? new List<Collider>(colliders) : new List<Collider>();
                    colliders = null;
                }
                return colliderList;
            }
        }
        private List<Collider> colliderList;

        //This allows notifications to be sent to the parent class of where a TouchableObject
        //resides. By default, this value will be set to 'false'
        //so that the source TouchableObject type will continue
        //as normal to cast its events with its own inspector
        //defined type. If this value is checked then all of
        //the notifications that this TouchableObject emits -
        //notifications like: input touch, input touch and
        //lift and touch with pressure - will not be cast
        //to this class' inspector defined type but rather
        //to an inheretied classes. This inheretied class will
        //be defined by name in the text field 'ParentClassName'.
        public bool CastEventToParentClass
        {
            get
            {
                return castEventToParentClass;
            }
        }
        
        public string ParentClassName
        {
            get
            {
                return parentClassName;
            }
        }

		/// <summary>
		/// Checks to see if a collider hit is linked to this instance.
		/// </summary>
		/// <returns><c>true</c> if is linked to collider the specified collider; otherwise, <c>false</c>.</returns>
		/// <param name="collider">Collider.</param>
		public bool IsLinkedToCollider ( Collider collider )
		{
			if(collider == null)
			{
				return false;
			}
			
			int colliderID = collider.GetInstanceID();
			for( int i = 0; i < Colliders.Count; i++ )
			{
                //When Entity destroys colliders to save memory, Unity still sees the colliders
                //in the list, but they are null. Using a simple indirection check gets around this issue.
				if( Colliders[ i ] != null )
                {
                    int existingColliderID = Colliders[ i ].GetInstanceID();
                    
                    if( colliderID == existingColliderID )
                    {
                        return true;
                    }
                }
			}
			
			return false;
		}

        public void RemoveAllColliderLinks()
        {
            colliderList = new List<Collider>();
        }
        
		/// <summary>
		/// Changes the valid touch phase.
		/// </summary>
		/// <param name="phase">Phase.</param>
		public void ChangeValidTouchPhase( TouchPhase phase )
		{
			validTouchPhase = phase;
		}
		
		/// <summary>
		/// Adds the collider link.
		/// </summary>
		/// <param name="collider">Collider.</param>
		public void AddColliderLink( Collider collider )
		{
			if( IsLinkedToCollider( collider ) )
			{
				return;
            }
			
            Colliders.Add( collider );
		}

		/// <summary>
		/// The touch mask to interact with. 
		/// </summary>
		/// <param name="behaviour">Behaviour.</param>
		public void SetLinkedBehaviour( UnityBehaviour behaviour )
		{
			linkedBehaviour = behaviour;
		}
		
		/// <summary>
		/// Enables or disables all colliders associated with the linked Unity behaviour.
		/// </summary>
		/// <param name="enable">Enable.</param>
		public void EnableColliders( bool enable )
		{
			foreach( Collider collider in Colliders )
			{
				if( collider != null )
				{
					collider.enabled = enable;
				}
			}
		}
        
        //This method is required because prefabs are used heavily, and finding these components
        //by type search is a slow function when done often, so we need to cache references once
        //after the object is created.
        public void CacheAllChildColliders()
        {
            Collider[] components = GetComponentsInChildren<Collider>(true);
            
            colliderList = new List<Collider>();
            
            //Go through each component, making sure the component is for this class and,
            //if in an editor, is not a prefab.
            for(int i = 0; i < components.Length; i++)
            {
                if(!Application.isPlaying)
                {
                    //This ensures we're not talking about the original prefab in an editor.
                    if(components[i].GetComponentInParent<VirtualPrefabChild>() != null)
                    {
                        continue;
                    }
                }
                
                TouchableObject parentTouchableObject = components[i].gameObject.GetComponent<TouchableObject>();

                //Find the next parent TouchableObject - null may represent a component where the
                //configuration requires a different TouchableObject to respond to edits. As such,
                //null is sometimes intentional in this algorithm. Null is an indirect reference to
                //another TouchableObject, but this single TouchableObject may be by configuration
                //the one that responds to itself during calculations.
                if (parentTouchableObject == null)
                {
                    //Fetch this parent objects' transform reference
                    var parent = components[i].transform.parent;
                    //Iterate up each transform until the we find a gameobject that has a touchable object
                    while (parentTouchableObject == null)
                    {
                        parentTouchableObject = parent.GetComponent<TouchableObject>();
                        parent = parent.parent;
                    }
                }

                if( parentTouchableObject.GetInstanceID( ) != GetInstanceID( ) )
                {
                    continue;
                }
                
                colliderList.Add(components[i]);
            }
            
            colliders = colliderList.ToArray( );
        }

        public void SetColliders (Collider[] setColliders)
        {
            colliders = setColliders;
            colliderList = new List<Collider>(colliders);
        }
        
        public void SyncInspectorColliders()
        {
            if( colliders != null )
            {
                colliderList = new List<Collider>( colliders );
            }
            else if( colliderList == null )
            {
                colliderList = new List<Collider>();
            }
        }
        
        /// <summary>
        /// Sets the last valid interaction time.
        /// </summary>
        /// <param name="time">Time.</param>
        public void SetLastValidInteractionTime( float time )
		{
			LastValidInteractionTime = time;
		}

		//The unity behaviours that will receive the touch events.
		[SerializeField]
		private UnityBehaviour linkedBehaviour;

		//The layers that support the properties of this object for touch interaction.
        [SerializeField]
        private LayerMask touchLayerMask = -1;

		[SerializeField]
        protected TouchPhase validTouchPhase = TouchPhase.Began | TouchPhase.Ended;

		[SerializeField]
		private bool requiresDoubleTap;
        
        //This is a 'default behaviour' boolean. The goal is to foster the notion of a single tap
        //which is a begin-then-release on any object or control. Without this, tap-and-holding on
        //any object is required for a 'tap' event to occur. This boolean allows a tap to occur
        //regardless of the lift state of the touch. When this value is false, tap-and-lifting is
        //still the default behaviour. When this value is true, these notifications are thrown:
        //1. NotificationSingleTouchAndLift - when the touch is released.
        //2. NotificationTouchDownOnTouchableObject - as soon as the touch is down.
        [SerializeField]
        protected bool doesNotRequireSingleTapAndLift;
        
        [SerializeField]
        private TouchMode touchMode;

        [SerializeField]
        private PressureTouchPhase pressureTouchPhase;

        /// <summary>
        /// The cast event to parent class.
        /// </summary>
        /// <true if events thrown by this touchable object are meant for a parent class; otherwise, <c>false</c>.</true>
        /// <remarks>
        /// If set to <see cref="true"/> then all notifications as generated by this touchable object, like:
        /// 1. NotificationSingleTouchAndLift will be sent with the type associated with the parent class, not the class the notification is being received within.
        /// 2. NotificationTouchDownOnTouchableObject will be sent with the type associated with the parent class, not the class the notification is being received within.
        /// 3. Nearly all other notifications affecting this touchable object.
        /// 
        /// For example, let's say there is a circle with three colliders in three places within the circle. The circle is represented by the custom behaviour CircleBehaviour.
        /// This behaviour is derived from the Unity MonoBehaviour. The touchables (colliders and their TouchableObjects), and the CircleBehaviours are as expected:
        /// TouchableObject requires LinkedBehaviour:CircleBehaviour
        /// CircleBehaviour: class CircleBehaviour: MonoBehaviour
        /// 
        /// Given this typical configuration, events emitted by the TouchableObject will be of type BaseNotification<CircleBehaviour>.
        /// However, if CastEventToParentClass is true and ParentClassName is defined, its possible to have an ancestor of type: CircleBehaviour and have the
        /// notification BaseNotification<CircleBehaviour>, instead of BaseNotification<CircleBehaviour>. This allows the configuration:
        /// TouchableObject requires LinkedBehaviour:CircleBehaviour
        /// CircleBehaviour: class CircleColourBehaviour : CircleBehaviour
        /// CircleColourBehaviour: class CircleColourBehaviour : MonoBehaviour
        /// 
        /// with events as in:
        /// BaseNotification<CircleColourBehaviour>
        /// 
        /// </remarks>
        [SerializeField]
        private bool castEventToParentClass;
        
        [SerializeField]
        private string parentClassName;
	}
}
