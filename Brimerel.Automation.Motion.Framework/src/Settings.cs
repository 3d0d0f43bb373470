using System;

namespace Brimerel.Automation.Motion.Framework
{
	/// <summary>
	/// Attribute to denote a property as being a basic setting.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class BasicSettingAttribute : Attribute
	{
	}

	/// <summary>
	/// Attribute to denote a property as being an advanced setting.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class AdvancedSettingAttribute : Attribute
	{
	}

    /// <summary>
    /// Attribute to denote a property as being an expert setting.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ExpertSettingAttribute : Attribute
    {
    }
}
