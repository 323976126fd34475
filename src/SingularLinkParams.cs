/*
 * Deep link data read with Json.NET, where the JsonProperty attributes map the snake_case JSON
 * keys deeplink, passthrough and is_deferred onto the properties.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/**
    * Singular deeplink params
    * (from https://support.singular.net/hc/en-us/articles/360042840531-Sending-Attribution-Response-to-Deep-Link-)
    ```
        {
            "deeplink": string,
            "passthrough": string,
            "is_deferred": boolean
        }
    ```
*/
[System.Serializable]
public class SingularLinkParams
{
    /// <summary>
    /// Json.NET skips these private fields, so the attributed properties alone are read and
    /// written.
    /// </summary>
    private string _deeplink;
    private string _passthrough;
    private bool _isDeferred;

    [JsonProperty(PropertyName = "deeplink")]
    public string Deeplink { get => _deeplink; set => _deeplink = value; }

    [JsonProperty(PropertyName = "passthrough")]
    public string Passthrough { get => _passthrough; set => _passthrough = value; }

    /// <summary>
    /// A missing is_deferred key leaves this false, and missing string keys leave those properties
    /// null.
    /// </summary>
    [JsonProperty(PropertyName = "is_deferred")]
    public bool IsDeferred { get => _isDeferred; set => _isDeferred = value; }
}
