/*
 * Pairs a parameter name with an untyped value, both held in public writable fields.
 */
using UnityEngine;

namespace MetaGame
{
    public struct LogParameter
    {
        public string _name;
        public object _paramValue;
        public LogParameter(string name, object paramValue)
        {
            _name = name;
            _paramValue = paramValue;
        }
    }
}
