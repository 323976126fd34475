/*
 * Static success and failure flags, readable anywhere but settable only within this class.
 */
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace Template.VoodooHelper
{
    public static class VoodooIapHelper
    {
        public static bool Succeeded { get; private set; }
        public static bool Failed { get; private set; }
    }
}
