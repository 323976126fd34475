using UnityEngine;

namespace DallaVo
{
/// <summary>
/// Data about the most recent rotation interaction.
/// </summary>
public class InputRotateData
{
    private float previousRotateValue;    
    private float previousPanRotateValue;

    /// <value>
    /// The DeltaRotate property represents the amount of rotation change between
    /// the last two rotate inputs.
    /// </value>
    public float DeltaRotate { get; private set; }

    /// <value>
    /// The TiltData property represents an ongoing tilting input interaction.
    /// </value>
    /// <remarks>
    /// If this value is not null then the player is simultaneously
    /// rotating and tilting.
    /// </remarks>
    public InputTiltData TiltData { get; private set; }

    /// <value>
    /// The ZoomData property represents an ongoing zooming input interaction.
    /// </value>
    /// <remarks>
    /// If this value is not null then the player is simultaneously
    /// rotating and zooming.
    /// </remarks>
    public InputZoomData ZoomData { get; private set; }

    /// <summary>
    /// The scale factor for determining how much pan-based rotation the 
    /// user's finger movements imply.
    /// </summary>
    public static float PanRotationScale
    {
        get
        {
           return Screen.width / 2f / 90.0f;
        }
    }

    /// <summary>
    /// Gets the touch circular rotate.
    /// </summary>
    /// <returns>
    /// Angle of rotation in degrees as a float.
    /// </returns>
    /// <param name="touch1Position">Touch 1 position.</param>
    /// <param name="touch2Position">Touch 2 position.</param>
    static float GetTouchRotate ( Vector2 touch1Position, Vector2 touch2Position )
    {
        Vector2 directionOfRotationRaw = (touch2Position - touch1Position).normalized;

        return Mathf.Atan2 ( directionOfRotationRaw.y, directionOfRotationRaw.x ) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Gets the touch panned rotate.
    /// </summary>
    /// <returns>
    /// Amount of rotation caused by panning.
    /// </returns>
    /// <param name="touch1Position">Touch 1 position.</param>
    /// <param name="touch2Position">Touch 2 position.</param>
    static float GetTouchPanRotate ( Vector2 touch1Position, Vector2 touch2Position )
    {
        return ( touch1Position.x + touch2Position.x ) / 2f / PanRotationScale;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DallaVo.InputRotateData"/> class.
    /// </summary>
    /// <param name="touch1Position">Touch 1 position.</param>
    /// <param name="touch2Position">Touch 2 position.</param>
    public InputRotateData ( Vector2 touch1Position, Vector2 touch2Position )
    {
        previousRotateValue = GetTouchRotate( touch1Position, touch2Position );
        previousPanRotateValue = GetTouchPanRotate( touch1Position, touch2Position );

        UpdateRotate( touch1Position, touch2Position, null, null ); 
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DallaVo.InputRotateData"/> class.
    /// </summary>
    /// <param name="rotateValue">Rotation angle in degrees.</param>
    public InputRotateData ( float rotateValue )
    {
        UpdateRotate( rotateValue, null, null );
    }

    /// <summary>
    /// Updates the rotate.
    /// </summary>
    /// <param name="touch1Position">Touch 1 position.</param>
    /// <param name="touch2Position">Touch 2 position.</param>
    /// <param name="currentTiltData">Current tilt data.</param>
    /// <param name="currentZoomData">Current zoom data.</param>
    public void UpdateRotate( Vector2 touch1Position, Vector2 touch2Position,
        InputTiltData currentTiltData, InputZoomData currentZoomData )
    {
        float currentRotateValue = GetTouchRotate( touch1Position, touch2Position );
        float currentPanRotateValue = GetTouchPanRotate( touch1Position, touch2Position );

        float circularDeltaRotate = Mathf.DeltaAngle( previousRotateValue, currentRotateValue );
        float panDeltaRotate = Mathf.DeltaAngle( previousPanRotateValue, currentPanRotateValue );

        // For now let's simply choose whichever rotation type shows the MOST CHANGE.
        DeltaRotate = Mathf.Abs ( circularDeltaRotate ) > Mathf.Abs( panDeltaRotate ) ? circularDeltaRotate : panDeltaRotate;
        
        previousRotateValue = currentRotateValue;
        previousPanRotateValue = currentPanRotateValue;

        TiltData = currentTiltData;
        ZoomData = currentZoomData;
    }
    
    /// <summary>
    /// Updates the rotate.
    /// </summary>
    /// <param name="rotateValue">Rotation angle in degrees.</param>
    /// <param name="currentTiltData">Current tilt data.</param>
    /// <param name="currentZoomData">Current zoom data.</param>
    public void UpdateRotate( float rotateValue, InputTiltData currentTiltData, InputZoomData currentZoomData )
    {
        DeltaRotate = rotateValue;

        TiltData = currentTiltData;
        ZoomData = currentZoomData;
    }
}
}
