/*
 * Keeps status values in memory and sends nothing anywhere. SetKeyValue stores each value as its
 * ToString text under its key. The user setters store their strings, and Log discards the message.
 */
using System.Collections.Generic;

namespace DallaVo.StatusManagement
{
	public class DummyStatusLogging : IStatusLogging, IDebugLogType
	{
        private string userIdentifier;
        private string username;
        private string userEmailAddress;

        private Dictionary<string, string> valuesByKey = new Dictionary<string, string>();

        /// <summary>
        /// A null value deletes the key instead of storing null. A repeated key overwrites the
        /// earlier text.
        /// </summary>
        public void SetKeyValue(string key, object value)
        {
            if (value == null)
            {
                valuesByKey.Remove(key);
                return;
            }

            valuesByKey[key] = value.ToString();
        }

		public void Log(string message)
		{
		}

        public void SetUserIdentifier(string userId)
        {
            this.userIdentifier = userId;
        }

        public void SetUsername(string username)
        {
            this.username = username;
        }

        public void SetUserEmailAddress(string emailAddress)
        {
            this.userEmailAddress = emailAddress;
        }

        public void Dump()
        {
            foreach (var key in valuesByKey.Keys)
            {
                var value = this.valuesByKey[key];
            }
        }
    }
}
