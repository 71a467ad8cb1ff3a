using System;

namespace Taldarix.Common.Interfaces
{
    public class DiagnosticDataAttribute : Attribute
    {
        public DiagnosticDataAttribute(bool isDiagnosticData = false)
        {
            IsDiagnosticData = isDiagnosticData;
        }

        public bool IsDiagnosticData { get; private set; }
    }
    [AttributeUsage(AttributeTargets.All)]
    public class HideInTerminalAttribute : Attribute
    {
        public HideInTerminalAttribute()
        {
        }
    }
    /// <summary>
    /// Marker for to property to not display on a UI by default (since PropertyManager has no priority scheme for what property should be displayed)
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DisplayableByDefaultAttribute : Attribute
    {
        public DisplayableByDefaultAttribute(bool displayable = true)
        {
            IsDisplayableByDefault = displayable;
        }

        public bool IsDisplayableByDefault { get; private set; }
    }
    /// <summary>
    /// Summary info attribute for electronicsType. Added to enums which are used as electronicsType
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class ElectronicsTypeAttribute : Attribute
    {
        public ElectronicsType ElectronicsType;
        public ElectronicsTypeAttribute(ElectronicsType electronicsType)
        {
            this.ElectronicsType = electronicsType;
        }
    }
    /// <summary>
    /// This attribute is meant to be present on properties/fields to let the default value have a sensible value if necessary
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MeaningfulDefaultAttribute : Attribute
    {
        public MeaningfulDefaultAttribute(bool hasMeaningfulDefault = true)
        {
            HasMeaningfulDefault = hasMeaningfulDefault;
        }

        public bool HasMeaningfulDefault { get; private set; }
    }

    /// <summary>
    /// Summary info attribute for motionType. Added to enums which are used as instrumentType
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class MotionSystemAttribute : Attribute
    {
        public MotionSystem MotionSystem;
        public MotionSystemAttribute(MotionSystem motionSystem)
        {
            this.MotionSystem = motionSystem;
        }
    }


    public sealed class RequiresRestartAttribute : Attribute
    {
        public RequiresRestartAttribute(bool requiresRestart = false)
        {
            ChangeRequiresRestart = requiresRestart;
        }

        public bool ChangeRequiresRestart { get; private set; }
    }

    /// <summary>
    /// Summary info attribute for Transducer Shape. Added to enums which are used as instrumentType
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class TransducerShapeAttribute : Attribute
    {
        public TransducerShape TransducerShape;
        public TransducerShapeAttribute(TransducerShape transducerShape)
        {
            this.TransducerShape = transducerShape;
        }
    }

    /// <summary>
    /// Summary info attribute for water control scheme. Added to enums which are used as instrument type
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class WaterControlSchemeAttribute : Attribute
    {
        public WaterControlScheme WaterControlScheme;
        public WaterControlSchemeAttribute(WaterControlScheme waterControlScheme)
        {
            this.WaterControlScheme = waterControlScheme;
        }
    }
}
