/*
 * Public static entry points for getting, setting and deleting keychain passwords. Each one
 * forwards to a private method that throws InvalidOperationException. Every call therefore ends in
 * an exception, and callers cannot store or read a value through this class.
 */
using System;

namespace DallaVo
{
    public class KeychainAccess
    {
        private static string _GetKeychainPassword(string service, string account)
        {
            throw new InvalidOperationException("Cannot access keychain information on this platform (attempted to GET keychain password)");
        }

        private static void _SetKeychainPassword(string password, string service, string account)
        {
            throw new InvalidOperationException("Cannot access keychain information on this platform (attempted to SET keychain password)");
        }

        private static void _DeleteKeychainPassword(string service, string account)
        {
            throw new InvalidOperationException("Cannot access keychain information on this platform (attempted to DELETE keychain password)");
        }

        /// <summary>
        /// Never returns a value, because the forwarded call always throws.
        /// </summary>
        public static string GetKeychainPassword(string service, string account)
        {
            return _GetKeychainPassword(service, account);
        }

        public static void SetKeychainPassword(string password, string service, string account)
        {
            _SetKeychainPassword(password, service, account);
        }

        public static void DeleteKeychainPassword(string service, string account)
        {
            _DeleteKeychainPassword(service, account);
        }
    }
}
