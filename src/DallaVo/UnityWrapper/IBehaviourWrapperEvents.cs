namespace DallaVo.UnityWrapper
{
    /// <summary>
    /// What a BehaviourWrapper's owner adds to an object's events: whether the application is quitting.
    /// </summary>
    public interface IBehaviourWrapperEvents : IObjectWrapperEvents
    {
        bool isQuittingApplication { get; }
    }
}
