/*
 * Cancels the handle a reference holds after clearing the reference, so the reference never points
 * at a cancelled handle.
 */
namespace DallaVo.Helper
{
    public static class HandleHelper
    {
        /// <summary>
        /// Cancels the referenced handle, if any, and clears the reference.
        /// </summary>
        public static void CancelAndMakeDefault<T>(ref T handle) where T : class, IHandle
        {
            T toCancel = handle;
            handle = default(T);

            if (toCancel != null)
            {
                toCancel.Cancel();
            }
        }
    }
}
