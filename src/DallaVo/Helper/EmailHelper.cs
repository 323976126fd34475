/*
 * Opens the device's mail client on a new message through a mailto link, with the subject and body
 * escaped for the link.
 */
using System;
using UnityEngine;

namespace DallaVo.Helper
{
    public static class EmailHelper
    {
        /// <summary>
        /// Opens the device's mail client on a new message through a mailto link.
        /// </summary>
        public static void SendEmail(string to, string subject, string body)
        {
            Application.OpenURL("mailto:" + to + "?subject=" + Uri.EscapeDataString(subject ?? "") + "&body=" + Uri.EscapeDataString(body ?? ""));
        }
    }
}
