// Stands in for the HapticFeedback plugin (the device's haptic engine): no device vibrates here; while
// enabled, each vibration asked for is recorded in Calls.
using System.Collections.Generic;

public static class HapticFeedback
{
    public enum ImpactStyle
    {
        Light,
        Medium,
        Heavy
    }

    public enum NotificationType
    {
        Success,
        Warning,
        Error
    }

    /// <summary>Whether vibrations are played; when false the calls are ignored.</summary>
    public static bool enabled = true;

    /// <summary>Whether the device has haptics (the stand-in says yes unless a host sets it).</summary>
    public static bool Available { get; set; } = true;

    /// <summary>The vibrations played so far, e.g. "Impact:Light", "Selection", "Notification:Error".</summary>
    public static readonly List<string> Calls = new List<string>();

    public static void ImpactVibrate(ImpactStyle style) { Record("Impact:" + style); }

    public static void SelectionVibrate() { Record("Selection"); }

    public static void NotificationVibrate(NotificationType type) { Record("Notification:" + type); }

    static void Record(string call)
    {
        if (enabled && Available) Calls.Add(call);
    }
}
