using UnityEngine;

namespace DallaVo
{
/// <summary>
/// Data about the most recent tilting interaction.
/// </summary>
public class InputTiltData {
    private float previousTiltValue;

    /// <value>
    /// The DeltaTilt property represents the amount of tilting change between
    /// the last two tilting inputs.
    /// </value>
    public float DeltaTilt { get; private set; }

    /// <value>
    /// The ZoomData property represents an ongoing zooming input interaction.
    /// </value>
    /// <remarks>
    /// If this value is not null then the player is simultaneously
    /// tilting and zooming.
    /// </remarks>
    public InputZoomData ZoomData { get; private set; }

    /// <value>
    /// The RotateData property represents an ongoing rotation input interaction.
    /// </value>
    /// <remarks>
    /// If this value is not null then the player is simultaneously
    /// tilting and ratating.
    /// </remarks>
    public InputRotateData RotateData { get; private set; }

    /// <summary>
    /// Gets the touch tilt.
    /// </summary>
    /// <returns>The touch tilt.</returns>
    /// <param name="touch1Position">Touch 1 position.</param>
    /// <param name="touch2Position">Touch 2 position.</param>
    static float GetTouchTilt ( Vector2 touch1Position, Vector2 touch2Position )
    {
        return ( touch1Position.y + touch2Position.y ) / 2f;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DallaVo.InputTiltData"/> class.
    /// </summary>
    /// <param name="touch1Position">Touch 1 position.</param>
    /// <param name="touch2Position">Touch 2 position.</param>
    public InputTiltData ( Vector2 touch1Position, Vector2 touch2Position )
    {
        previousTiltValue = GetTouchTilt( touch1Position, touch2Position );

        UpdateTilt( touch1Position, touch2Position, null, null );
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DallaVo.InputTiltData"/> class.
    /// </summary>
    /// <param name="tiltValue">Tilt distance in pixesl.</param>
    public InputTiltData ( float tiltValue )
    {
        UpdateTilt( tiltValue, null, null );
    }

    /// <summary>
    /// Updates the tilt.
    /// </summary>
    /// <param name="touch1Position">Touch 1 position.</param>
    /// <param name="touch2Position">Touch 2 position.</param>
    /// <param name="currentZoomData">Current zoom data.</param>
    /// <param name="currentRotateData">Current rotate data.</param>
    public void UpdateTilt( Vector2 touch1Position, Vector2 touch2Position,
        InputZoomData currentZoomData, InputRotateData currentRotateData )
    {
        float currentTiltValue = GetTouchTilt ( touch1Position, touch2Position );
        DeltaTilt = currentTiltValue - previousTiltValue;
        previousTiltValue = currentTiltValue;

        ZoomData = currentZoomData;
        RotateData = currentRotateData;
    }

    /// <summary>
    /// Updates the tilt.
    /// </summary>
    /// <param name="tiltValue">Tilt distance in pixesl.</param>
    /// <param name="currentZoomData">Current zoom data.</param>
    /// <param name="currentRotateData">Current rotate data.</param>
    public void UpdateTilt( float tiltValue, InputZoomData currentZoomData, InputRotateData currentRotateData )
    {
        DeltaTilt = tiltValue;

        ZoomData = currentZoomData;
        RotateData = currentRotateData;
    }
}
}
