using System;
using UnityEngine;
using DallaVo.NotificationManagement;

namespace DallaVo
{
/// <summary>
/// Notification to be distruibuted when there is no touch activity.
/// </summary>
/// <remarks>
/// This will be sent on certain frames the player isn't interacting with their device.
/// </remarks>
public class NotificationNoTouches : BaseNotification
{
    /// <value>
    /// The InactivityTimeInSeconds property represents the amount of time that the player has
    /// not interacted with their device.
    /// </value>
    /// <remarks>
    /// This value is in seconds.
    /// </remarks>
    public float InactivityTimeInSeconds { get; private set; }

    public NotificationNoTouches ( float inactivityTimeInSeconds )
    {
        InactivityTimeInSeconds = inactivityTimeInSeconds;
    }
}

/// <summary>
/// Notification to be distributed when the player first touches the screen or
/// touches a device that can fire pressure touch events.
/// </summary>
/// <remarks>
/// In the event a device receives both pressure and non-pressure events, the second
/// event will not be passed along.
/// </remarks>
public class NotificationFirstTouchBegun : BaseNotification
{
    /// <value>
    /// The NewTouch property holds the actual data of the touch in question.
    /// </value>
    public TouchData NewTouch { get; private set; }
    
    /// <value>
    /// The TouchedObjectsInfo property indicates what UnityBehaviours and in what order the
    /// UnityBehaviours were hit by the touch in question.
    /// </value>
    /// <remarks>
    /// This stack allows the recipient to configure the actions of the behaviours in the players
    /// desired heirarchal order. The stack does not imply any z-ording or layering. The ordering
    /// of this stack is determined by the TouchableObject.Index property. 
    /// </remarks>
    public TouchManager.TouchedObjectsInfo TouchedObjectsInfo { get; private set; }

    public NotificationFirstTouchBegun ( TouchData newTouch, TouchManager.TouchedObjectsInfo touchedObjectsInfo )
    {
        NewTouch = newTouch;
        TouchedObjectsInfo = touchedObjectsInfo;
    }
}

/// <summary>
/// Notification to be distributed when the player first touches the screen or
/// touches a device that can fire pressure touch events and that touch hits
/// a UIBehaviour.
/// </summary>
/// <remarks>
/// In the event a device receives both pressure and non-pressure events, the second
/// event will not be passed along. 
/// </remarks>
public class NotificationFirstTouchBegunOverUi : BaseNotification
{
    /// <value>
    /// The NewTouchOverUi property holds the actual data of the touch in question.
    /// </value>
    public TouchData NewTouchOverUi { get; private set; }
    
    public NotificationFirstTouchBegunOverUi ( TouchData newTouch )
    {
        NewTouchOverUi = newTouch;
    }
}

/// <summary>
/// Notification to be distributed when the player has a single touch that has yet to be lifted.
/// </summary>
/// <remarks>
/// In the event a device receives both pressure and non-pressure events, the second
/// event will not be passed along. 
/// </remarks>
public class NotificationSingleTouchContinues : BaseNotification
{
    /// <value>
    /// The ContinuedTouch property holds the actual data of the touch in question.
    /// </value>
    public TouchData ContinuedTouch { get; private set; }
    
    /// <value>
    /// The TouchedObjectsInfo property indicates what UnityBehaviours and in what order the
    /// UnityBehaviours were hit by the touch in question.
    /// </value>
    /// <remarks>
    /// This stack allows the recipient to configure the actions of the behaviours in the players
    /// desired heirarchal order. The stack does not imply any z-ording or layering. The ordering
    /// of this stack is determined by the TouchableObject.Index property. 
    /// </remarks>
    public TouchManager.TouchedObjectsInfo TouchedObjectsInfo { get; private set; }

    public NotificationSingleTouchContinues ( TouchData touchData, TouchManager.TouchedObjectsInfo touchedObjectsInfo )
    {
        ContinuedTouch = touchData;
        TouchedObjectsInfo = touchedObjectsInfo;
    }
}

/// <summary>
/// Notification to be distributed when the player has a single touch that has yet to be lifted
/// and was over a UIBehaviour or the platform supports it, a UIdevice.
/// </summary>
/// <remarks>
/// In the event a device receives both pressure and non-pressure events, the second
/// event will not be passed along. 
/// </remarks>
public class NotificationSingleTouchContinuesOverUi : BaseNotification
{
    /// <value>
    /// The ContinuedTouch property holds the actual data of the touch in question.
    /// </value>
    public TouchData ContinuedTouch { get; private set; }

    public NotificationSingleTouchContinuesOverUi ( TouchData touchData )
    {
        ContinuedTouch = touchData;
    }
}

/// <summary>
/// Notification to be distributed when the player has touched and has released that touch.
/// </summary>
public class NotificationSingleTouchAndLift : BaseNotification
{
    /// <value>
    /// The TapTouchData property contains the information of the touch in question.
    /// </value>
    public TouchData TapTouchData { get; private set; }
    
    /// <value>
    /// The TouchedObjectOrUi property is set to true if the most upper Touchable Object or UIBehaviour
    /// is a valid behaviour and is on the correct layer to be touched.
    /// </value>
    public bool TouchedObjectOrUi { get; private set; }

    public NotificationSingleTouchAndLift ( TouchData touchData, bool touchedObjectOrUi )
    {
        TapTouchData = touchData;
        TouchedObjectOrUi = touchedObjectOrUi;
    }
}

/// <summary>
/// Notification to be distributed when the player has touched and has released that touch and
/// that touch was on either a UIBehaviour or a platform that can fire UIevents.
/// </summary>
public class NotificationSingleUiTouchAndLift : BaseNotification
{
    /// <value>
    /// The TapTouchData property contains the information of the touch in question.
    /// </value>
    public TouchData TapTouchData { get; private set; }

    public NotificationSingleUiTouchAndLift ( TouchData touchData )
    {
        TapTouchData = touchData;
    }
}

/// <summary>
/// Notification to be distributed when a player has touched a pressure device with a force
/// that exceeds the defined amount.
/// </summary>
public class NotificationSinglePressureTouch : BaseNotification
{
    public enum Mode
    {
        /// <summary>
        /// The force value of the touch has been exceeded.
        /// </summary>
        Exceeded,
        /// <summary>
        /// The force value of the touch has reset to below the threshold.
        /// </summary>
        Released
    }

    /// <value>
    /// The TouchData property contains the information of the touch in question.
    /// </value>
    public TouchData TouchData { get; private set; }

    /// <value>
    /// The PressureMode property indicates the type of interaction occured with the touch.
    /// </value>
    public Mode PressureMode { get; private set; }

    /// <value>
    /// The TouchOrUi property is set to true if the most upper Touchable Object or UIBehaviour
    /// is a valid behaviour and is on the correct layer to be touched.
    /// </value>
    public bool TouchedObjectOrUi { get; private set; }
    
    /// <value>
    /// The Threshold property is the amount of pressure required for the interaction to occure.
    /// </value>
    public float Threshold { get; private set; }

    public NotificationSinglePressureTouch(
        TouchData pressureTouchData,
        Mode mode,
        bool wasObjectOrUiTouched,
        float pressureThreshold
    )
    {
        TouchData = pressureTouchData;
        PressureMode = mode;
        TouchedObjectOrUi = wasObjectOrUiTouched;
        Threshold = pressureThreshold;
    }
}
/// <summary>
/// Notification to be distributed when the player has interacted with a TouchableBehaviour.
/// </summary>
public abstract class NotificationTouchableObjectInteraction<
    LinkedBehaviour> : BaseNotification where LinkedBehaviour : UnityBehaviour

{
    /// <value>
    /// The TouchLinkedBehaviour property indicates the UnityBehaviour that was the subject of
    /// the player's interaction.
    /// </value>
    public UnityBehaviour TouchLinkedBehaviour { get; protected set; }
    public NotificationTouchableObjectInteraction ( UnityBehaviour touchLinkedBehaviour )
    {
        TouchLinkedBehaviour = touchLinkedBehaviour;
    }
}

/// <summary>
/// Notification to be distributed when the player touches the screen down on a TouchableBehaviour.
/// </summary>
public class NotificationTouchableObjectTouched<
    LinkedBehaviour> : NotificationTouchableObjectInteraction<LinkedBehaviour>
        where LinkedBehaviour : UnityBehaviour
{
    public NotificationTouchableObjectTouched ( UnityBehaviour touchLinkedBehaviour ) : base( touchLinkedBehaviour )
    {}

    public static INotification CreateNotification ( UnityBehaviour touchLinkedMonoBehaviour )
    {
        var type = touchLinkedMonoBehaviour.GetType();   

        return TouchableObjectNotificationHelper.CreateNotificationFromType(
            typeof(NotificationTouchableObjectTouched<>),
            type,
            touchLinkedMonoBehaviour
        );
    }
    
    public static INotification CreateNotificationFromParentName(
        UnityBehaviour touchLinkedMonoBehaviour,
        string parentClassName = null
    )
    {
        return TouchableObjectNotificationHelper.CreateNotificationFromParentName(
            typeof(NotificationTouchableObjectTouched<>),
            touchLinkedMonoBehaviour,
            parentClassName
        );
    }
}

/// <summary>
/// Notification to be distributed when the player touches down on a TouchableBehaviour,
/// if the TouchableBehaviour does not require a tap and lift.
/// </summary>
public class NotificationTouchDownOnTouchableObject< LinkedBehaviour> :
    NotificationTouchableObjectInteraction<LinkedBehaviour>
        where LinkedBehaviour : UnityBehaviour
{
    public NotificationTouchDownOnTouchableObject ( UnityBehaviour touchLinkedBehaviour ) : base( touchLinkedBehaviour )
    {}

    public static INotification CreateNotification ( UnityBehaviour touchLinkedMonoBehaviour )
    {
        var type = touchLinkedMonoBehaviour.GetType();   

        return TouchableObjectNotificationHelper.CreateNotificationFromType(
            typeof(NotificationTouchDownOnTouchableObject<>),
            type,
            touchLinkedMonoBehaviour
        );
    }
    
    public static INotification CreateNotificationFromParentName(
        UnityBehaviour touchLinkedMonoBehaviour,
        string parentClassName = null
    )
    {
        return TouchableObjectNotificationHelper.CreateNotificationFromParentName(
            typeof(NotificationTouchDownOnTouchableObject<>),
            touchLinkedMonoBehaviour,
            parentClassName
        );
    }
}

/// <summary>
/// Notification helper class for TouchableObject-based notifications
/// </summary>
public static class TouchableObjectNotificationHelper
{
    public static INotification CreateNotificationFromType(
        Type notificationType,
        Type type,
        UnityBehaviour linkedBehaviour
    )
    {
        // Create new INotification.
        return notificationType.MakeGenericType( type ).
            GetConstructor( new Type[]{typeof(UnityBehaviour)} ).
                Invoke( new object[]{linkedBehaviour} ) as INotification;
    }
    
    public static INotification CreateNotificationFromParentName(
        Type notificationType,
        UnityBehaviour touchLinkedMonoBehaviour,
        string parentClassName = null
    )
    {
        // Let's find the class in its type hierarchy that is named 'parentClassName' and
        // send it in the notification.
        Type parentType = null;
        if( parentClassName == null )
        {
            parentType = touchLinkedMonoBehaviour.GetType().BaseType;   
        }
        else
        {
            // Find type in hierarchy that matches given 'parentClassName'.
            var hierarchyClass = touchLinkedMonoBehaviour.GetType().BaseType;
            
            while( ( hierarchyClass != null ) && ( parentType == null ) )
            {
                if( hierarchyClass.Name == parentClassName )
                {
                    parentType = hierarchyClass;
                }
                else
                {
                    hierarchyClass = hierarchyClass.BaseType;
                }
            }
            
            // If type not found in hierarchy, then warn user they have misconfigured.
            if( parentType == null )
            {
                var className = touchLinkedMonoBehaviour.name;
                
                throw new Exception(
                    "Class: '" + className + "' does not have a parent: '" + parentClassName +"' within its hierarchy"
                );
            }
        }
        
        // Create new INotification.
        return CreateNotificationFromType(
            notificationType,
            parentType,
            touchLinkedMonoBehaviour );
    }
}

/// <summary>
/// Notification to be distributed when the game has any touch input interactions.
/// </summary>
public class NotificationIsTouchingScreen : BaseNotification
{
}

/// <summary>
/// Notification to be distributed when there is game zoom input.
/// </summary>
public class NotificationInputZoom : BaseNotification
{
    /// <value>
    /// The ZoomData property holds the most recent data about the zooming interaction.
    /// </value>
    public readonly InputZoomData ZoomData;
    public NotificationInputZoom ( InputZoomData inputZoomData )
    {
        ZoomData = inputZoomData;
    }
}

/// <summary>
/// Notification to be distributed when there is game rotation input.
/// </summary>
public class NotificationInputRotate : BaseNotification
{
    /// <value>
    /// The RotateData property holds the most recent data about the rotation interaction.
    /// </value>
    public readonly InputRotateData RotateData;
    public NotificationInputRotate ( InputRotateData currentRotateData )
    {
        RotateData = currentRotateData;
    }
}

/// <summary>
/// Notification to be distributed when there is game tilt input.
/// </summary>
public class NotificationInputTilt : BaseNotification
{
    /// <value>
    /// The TiltData property holds the most recent data about the tilting interaction.
    /// </value>
    public readonly InputTiltData TiltData;
    public NotificationInputTilt ( InputTiltData currentTiltData )
    {
        TiltData = currentTiltData;
    }
}

/// <summary>
/// Notification to be distributed when there is game swipe input.
/// </summary>
public class NotificationInputSwipe : BaseNotification
{
    /// <value>
    /// The SwipeData property holds the data about the swipe interaction.
    /// </value>
    public InputSwipeData SwipeData { get; private set; }

    public NotificationInputSwipe ( InputSwipeData swipe )
    {
        SwipeData = swipe;
    }
}
}
