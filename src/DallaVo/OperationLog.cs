namespace DallaVo
{
    /// <summary>
    /// Defines the operation log.
    /// </summary>
    public class OperationLog
    {
        /// <summary>
        /// The log category.
        /// </summary>
        [DebugLogging.Category]
        public static readonly string Category = "DallaVo.AsynchronousOperation";
    }
}
