using UnityEngine;

namespace DallaVo
{
/// <summary>
/// A summary of zooming data.
/// </summary>
public class InputZoomData {
    private float PreviousZoomValue;
    private const float handheldDamping = 0.5f;

    /// <value>
    /// The DeltaZoom property represents the amount of zoom change between
    /// the last two zooming inputs.
    /// </value>
    public float DeltaZoom { get; private set; }

    /// <value>
    /// The LifespanDeltaZoom property represents the running total of the amount
    /// of zoom change since the initial call of UpdateZoom.
    /// </value>
    public float LifespanDeltaZoom { get; private set; }

    /// <value>
    /// The ZoomCentre property represents the average center between the two touches.
    /// </value>
    public Vector3 ZoomCentre { get; private set; }

    /// <value>
    /// The TiltData property represents an ongoing tilting input interaction.
    /// </value>
    /// <remarks>
    /// If this value is not null then the player is simultaneously
    /// zooming and tilting.
    /// </remarks>
    public InputTiltData TiltData { get; private set; }

    /// <value>
    /// The RotateData property represents an ongoing rotating input interaction.
    /// </value>
    /// <remarks>
    /// If this value is not null then the player is simultaneously
    /// zooming and rotating.
    /// </remarks>
    public InputRotateData RotateData { get; private set; }
    
    /// <summary>
    /// Gets the touch magnitude.
    /// </summary>
    /// <returns>The touch magnitude.</returns>
    /// <param name="touch1Position">Touch 1 position.</param>
    /// <param name="touch2Position">Touch 2 position.</param>
    float GetTouchMagnitude ( Vector3 touch1Position, Vector3 touch2Position )
    { 
        return ( touch2Position - touch1Position ).magnitude;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DallaVo.InputZoomData"/> class.
    /// </summary>
    /// <param name="touch1Position">Touch 1 position.</param>
    /// <param name="touch2Position">Touch 2 position.</param>
    public InputZoomData ( Vector3 touch1Position, Vector3 touch2Position )
    {
        LifespanDeltaZoom = 0;
        PreviousZoomValue = GetTouchMagnitude( touch1Position, touch2Position );

        UpdateZoom( touch1Position, touch2Position, null, null );
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DallaVo.InputZoomData"/> class.
    /// </summary>
    /// <param name="zoomValue">Zoom.</param>
    public InputZoomData ( float zoomValue )
    {
        LifespanDeltaZoom = 0;
        
        UpdateZoom( zoomValue, null, null );
    }

    /// <summary>
    /// Updates the zoom.
    /// </summary>
    /// <param name="touch1Position">Touch 1 position.</param>
    /// <param name="touch2Position">Touch 2 position.</param>
    /// <param name="currentTiltData">Current tilt data.</param>
    /// <param name="currentRotateData">Current rotate data.</param>
    public void UpdateZoom( Vector3 touch1Position, Vector3 touch2Position,
        InputTiltData currentTiltData, InputRotateData currentRotateData )
    {
        float currentZoomValue = GetTouchMagnitude( touch1Position, touch2Position );

        ZoomCentre = ( touch1Position + touch2Position ) * 0.5f;
        DeltaZoom = currentZoomValue - PreviousZoomValue;
        PreviousZoomValue = currentZoomValue;

        TiltData = currentTiltData;
        RotateData = currentRotateData;

        LifespanDeltaZoom += DeltaZoom;
    }

    /// <summary>
    /// Updates the zoom.
    /// </summary>
    /// <param name="zoomValue">Zoom.</param>
    /// <param name="currentTiltData">Current tilt data.</param>
    /// <param name="currentRotateData">Current rotate data.</param>
    public void UpdateZoom( float zoomValue, InputTiltData currentTiltData, InputRotateData currentRotateData )
    {
        DeltaZoom = zoomValue;

        //For desktops, the mouse scroll drives the zoom. The zoom centre is set to the
        //mouse position so the camera can pan to that location.
        ZoomCentre = Input.mousePosition;

        TiltData = currentTiltData;
        RotateData = currentRotateData;

        LifespanDeltaZoom += DeltaZoom;
    }
}
}
