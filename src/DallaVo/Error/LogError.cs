/*
 * Pairs a log category with a message as an IError.
 */
namespace DallaVo.Error
{
  public class LogError : IError
  {
    private readonly string logCategory;
    private readonly string message;

    public void Log()
    {
    }

    public LogError(string logCategory, string message)
    {
      this.logCategory = logCategory;
      this.message = message;
    }

    /// <summary>
    /// Takes the category from a logging object via DebugLogging.Debug.GetLogCategory instead of a
    /// raw string.
    /// </summary>
    public LogError(IDebugLogType logObject, string message)
    {
      this.logCategory = global::DebugLogging.Debug.GetLogCategory(logObject);
      this.message = message;
    }
  }
}
