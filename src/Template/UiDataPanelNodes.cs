using System;
using DallaVo.Ui;
using UnityEngine;

namespace Template
{
    // The selectors and value nodes that the template panels hold beside the framework's nodes.

    public class UiDataStorageNodeSelectorMenuState : UiDataStorageNodeSelectorEnumeration<TemplateGameManager.MenuState>
    {
    }

    public class UiDataStorageNodeSelectorContinueButton : UiDataStorageNodeSelectorBitmaskEnumeration<TemplateGameManager.ContinueButton>
    {
    }

    public class UiDataStorageNodeSelectorContinueLayout : UiDataStorageNodeSelectorEnumeration<TemplateGameManager.ContinueLayout>
    {
    }

    public class UiDataStorageNodeSelectorSettingsAvailability : UiDataStorageNodeSelectorBitmaskEnumeration<TemplateGameManager.SettingsAvailability>
    {
    }

    public class UiDataStorageNodeSelectorBannerSetting : UiDataStorageNodeSelectorEnumeration<RuntimeConfiguration.BannerSetting>
    {
    }

    public class UiDataStorageNodeSelectorIdleMenuState : UiDataStorageNodeSelectorEnumeration<IdleTemplateGameManager.MenuState>
    {
    }

    public class UiDataStorageNodeSelectorIdleMenuLayout : UiDataStorageNodeSelectorBitmaskEnumeration<IdleTemplateGameManager.MenuLayout>
    {
    }

    public class UiDataStorageNodeSelectorBoostType : UiDataStorageNodeSelectorEnumeration<MetaDataStorageIdleBoostOpportunity.Type>
    {
    }

    /// <summary>
    /// A bounce animation held as a value, played on a bounce node when assigned.
    /// </summary>
    public class UiDataStorageNodeBounceAnimationValue : UiDataStorageNodeEnumerationValue<UiDataStorageNodeBounce.Animation>
    {
    }

    public class UiDataStorageNodeMaterialValue : UiDataStorageNodeValue<Material>
    {
    }

    /// <summary>
    /// Shows the time left until EndTime (epoch seconds) as hours, minutes and seconds.
    /// </summary>
    public class UiDataStorageNodeTimer : UiDataStorageNodeRawText
    {
        public IntegerValue endTime = new IntegerValue();

        public int EndTime { set { endTime.Value = value; } }

        public override bool Assigned => endTime.Assigned;

        public override string AssignedText
        {
            get
            {
                double remaining = endTime.Value - (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
                return TimeSpan.FromSeconds(Math.Max(0.0, Math.Ceiling(remaining))).ToString(@"h\:mm\:ss");
            }
        }
    }

    /// <summary>
    /// Shows a Duration given in seconds as minutes and seconds.
    /// </summary>
    public class UiDataStorageNodeDuration : UiDataStorageNodeRawText
    {
        public int Duration { set { text.Value = TimeSpan.FromSeconds(value).ToString(@"m\:ss"); } }
    }
}
