/*
 * Disposes the object a reference holds after clearing the reference, so the reference never points
 * at a disposed object.
 */
using System;

namespace DallaVo.Helper
{
    public static class DisposableHelper
    {
        /// <summary>
        /// Disposes the referenced object, if any, and clears the reference.
        /// </summary>
        public static void DisposeAndMakeDefault<T>(ref T disposable) where T : class, IDisposable
        {
            T toDispose = disposable;
            disposable = default(T);

            if (toDispose != null)
            {
                toDispose.Dispose();
            }
        }
    }
}
