// Stands in for the engine's exceptions: UnityException, MissingReferenceException,
// MissingComponentException, UnassignedReferenceException.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only a message constructor exists here; Unity's exceptions also take no arguments or an
    /// inner exception.
    /// </summary>
    public class UnityException : SystemException
    {
        public UnityException(string message) : base(message) { }
    }

    public class MissingReferenceException : SystemException
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class MissingComponentException : SystemException
    {
        public MissingComponentException(string message) : base(message) { }
    }

    public class UnassignedReferenceException : SystemException
    {
        public UnassignedReferenceException(string message) : base(message) { }
    }
}
