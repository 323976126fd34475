/*
 * A layout element that multiplies all its reported sizes by an expansion factor, which is
 * animated between 0 and 1 to collapse or unfold it. Expand and Contract set the target and switch
 * on Active, and Update then moves the factor every frame and marks the layout dirty until the
 * target is reached. When it is fully collapsed the children are deactivated, and Expand
 * reactivates them before growing.
 */
using UnityEngine;
using UnityEngine.UI;
using DallaVo.Ui;
public class ResizableLayoutElement : ScaledLayoutElement
{
    public override float flexibleWidth 
    { 
        // Negative base values mean the size is unset, so they come back as -1 rather than being
        // scaled; e.g. a width of 200 at expansion 0.5 reports 100.
        get{ return base.flexibleWidth >= 0 ? base.flexibleWidth * expansion : -1; }
        set{ base.flexibleWidth = value; }
    }
    public override float flexibleHeight 
    { 
        get{ return base.flexibleHeight >= 0 ? base.flexibleHeight * expansion : -1; }
        set{ base.flexibleHeight = value; }
    }
    public override float preferredWidth 
    { 
        get{ return base.preferredWidth >= 0 ? base.preferredWidth * expansion : -1; }
        set{ base.preferredWidth = value; }
    }
    public override float preferredHeight 
    { 
        get{ return base.preferredHeight >= 0 ? base.preferredHeight * expansion : -1; }
        set{ base.preferredHeight = value; }
    }
    public override float minWidth 
    { 
        get{ return base.minWidth >= 0 ? base.minWidth * expansion : -1; }
        set{ base.minWidth = value; }
    }
    public override float minHeight
    { 
        get { return base.minHeight >= 0 ? base.minHeight * expansion : -1; }
        set { base.minHeight = value; }
    }

    /// <summary>
    /// Starts at 1, so the element shows at full size until it is first contracted.
    /// </summary>
    private float expansion = 1;
    private float targetExpansion;
    /// <summary>
    /// Expansion units per second, so a full change from 0 to 1 takes about a third of a second.
    /// </summary>
    private float moveSpeed = 3;

    public bool Expanded => targetExpansion == 1;

    private bool Active;

    private bool Disabled 
    {
        set
        {
            foreach (Transform child in transform)
                child.gameObject.SetActive(!value);
        }
    }

    /// <summary>
    /// Sets the `Disabled` flag to false and starts the expand process.
    /// Setting targetExpansion to 1 so that `Update()` begins the animation.
    /// </summary>
    public void Expand()
    {
        Disabled = false;
        targetExpansion = 1;
        if (Mathf.Abs(expansion - targetExpansion) > Mathf.Epsilon)
        {
            // Restarting from zero means an expand always grows from collapsed, even when it
            // interrupts a contraction midway.
            expansion = 0;
            Active = true;
        }
    }

    /// <summary>
    /// As the name implies, contracts a Rect.
    /// Initiates a `Update()` loop by setting `Active` to true.
    /// </summary>
    public void Contract()
    {
        targetExpansion = 0;
        if (Mathf.Abs(expansion - targetExpansion) > Mathf.Epsilon)
            Active = true;
    }

    /// <summary>
    /// Advances the expand or contract animation while it is active.
    /// </summary>
    private void Update()
    {
        if (Active)
        {
            SetExpansion();
            SetDirty();
        }
    }

    /// <summary>
    /// Moves the expansion towards its target and stops once it is reached.
    /// </summary>
    private void SetExpansion()
    {
        expansion = Mathf.MoveTowards(expansion, targetExpansion, moveSpeed * Time.deltaTime);

        if (Mathf.Abs(expansion - targetExpansion) < Mathf.Epsilon)
        {
            Active = false;
            // Children are hidden only when the target was 0; reaching 1 makes them active again.
            Disabled = Mathf.Abs(targetExpansion) < Mathf.Epsilon;
        }
    }
}
