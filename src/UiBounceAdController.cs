using UnityEngine;

/// <summary>
/// Moves a UI element diagonally around its parent rect at 300 units per second and reverses each
/// axis when it passes an edge. Moving alternates with pausing. A random interval counts down while
/// the element moves, then a random duration counts down while it stays still. OnEnable sets the
/// bounds and a random start position and activates the element. Deactivate stops it until the next
/// enable.
/// </summary>
public class UiBounceAdController : MonoBehaviour
{
    private float moveSpeed = 300f;

    private float horizontalDir = 1;

    private float verticalDir = 1;

    [SerializeField] private float pauseIntervalMinimum = 10;

    [SerializeField] private float pauseIntervalMaximum = 30;

    [SerializeField] private float pauseDurationMinimum = 2;

    [SerializeField] private float pauseDurationMaximum = 5;

    private bool Active;

    private RectTransform rt;

    private float maxXVal;

    private float maxYVal;

    private float PauseInterval => UnityEngine.Random.Range(pauseIntervalMinimum, pauseIntervalMaximum);
    
    private float PauseDuration => UnityEngine.Random.Range(pauseDurationMinimum, pauseDurationMaximum);

    private float pauseIntervalTimer;

    private float pauseTimer;

    private void OnEnable()
    {
        rt = GetComponent<RectTransform>();
        RectTransform bounds = transform.parent.GetComponent<RectTransform>();

        // This is the travel room left in the parent: for example, 1080 - 200 gives 880.
        maxXVal = bounds.rect.width - rt.rect.width;

        maxYVal = bounds.rect.height - rt.rect.height;

        // The start point keeps a 50-unit margin from each limit.
        rt.anchoredPosition = new Vector2(UnityEngine.Random.Range(50, maxXVal - 50), UnityEngine.Random.Range(50, maxYVal - 50));

        // pauseTimer starts at 0, so the element moves at once and first pauses after this
        // interval.
        pauseIntervalTimer = PauseInterval;

        Active = true;
    }

    public void Deactivate()
    {
        Active = false;
    }

    /// <summary>
    /// Once the timer reaches zero, it loads the other timer with a new value, and that switches
    /// the Update branch. The caller draws the interval value every frame, but it is only used when
    /// the timer runs out.
    /// </summary>
    void DecayTimer(ref float timer, ref float otherTimer, float interval) {
        timer -= Time.deltaTime;

        if (timer <= 0) { 
            otherTimer = interval;
        }
    }

    void Update()
    {
        if (Active)
        {
            if (pauseTimer > 0)
            {
                DecayTimer(ref pauseTimer, ref pauseIntervalTimer, PauseInterval);
            }
            else {
                DecayTimer(ref pauseIntervalTimer, ref pauseTimer, PauseDuration);

                // Movement also runs on the frame the interval ends.
                HandleMovement();
            }
        }
    }

    void HandleMovement()
    {
        // At 60 fps, this is 300 × 0.0167, about 5 units per frame.
        float distMove = moveSpeed * Time.deltaTime;

        rt.anchoredPosition += new Vector2(distMove * horizontalDir, distMove * verticalDir);

        // An axis flips only when the element is past an edge and still heading outward. This
        // stops it flipping back and forth while it is outside. Position is not clamped, so it can
        // overshoot by one frame's step.
        if ((rt.anchoredPosition.x < 0 && Mathf.Sign(horizontalDir) < 0) || (rt.anchoredPosition.x > maxXVal && Mathf.Sign(horizontalDir) > 0))
        {
            horizontalDir *= -1;
        }
        if ((rt.anchoredPosition.y < 0 && Mathf.Sign(verticalDir) < 0) || (rt.anchoredPosition.y > maxYVal && Mathf.Sign(verticalDir) > 0))
        {
            verticalDir *= -1;
        }
    }
}
