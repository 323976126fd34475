namespace DallaVo
{
    /// <summary>
    /// Marks a type that logs under its own category, the full name of its runtime type (see
    /// DebugLogging.Debug.GetLogCategory).
    /// </summary>
    public interface IDebugLogType
    {
    }
}
