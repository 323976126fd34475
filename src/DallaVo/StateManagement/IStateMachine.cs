namespace DallaVo.StateManagement
{
    /// <summary>
    /// A state machine seen without its state type.
    /// </summary>
    public interface IStateMachine
    {
        void Update();

        void RenderGui();
    }
}
