using System;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework.MotionData
{
	/// <summary>
	/// Represents configuration data for the motion subsystem.
	/// </summary>
    public class SettingsItem : Item
	{
		private MotionSettings settings;

		/// <summary>
		/// Gets or sets the configuration data.
		/// </summary>
		/// <value>The configuration data.</value>
		public MotionSettings Settings
		{
			get { return settings; }
			set { settings = value; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is valid.
		/// </summary>
		/// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
		[XmlIgnore]
		public override bool IsValid
		{
			get
			{
				if (!base.IsValid)
				{
					return false;
				}
				// Velocity and acceleration must each lie in the fraction range 0.01 to 1, ends
				// included; jerk is not checked here.
				if (Settings.Velocity < 0.01 || Settings.Velocity > 1)
				{
					return false;
				}
				if (Settings.Acceleration < 0.01 || Settings.Acceleration > 1)
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Adds the specific XML attributes of this class to the parent XML element.
		/// </summary>
		/// <param name="xmlSink">The parent XML element like <see cref="XmlElement"/> or an <see cref="XPathNavigator"/>. The
		/// actual type of the object is transformed appropriately.</param>
		protected internal override void AddXmlAttributes(IXPathNavigable xmlSink)
		{
			if (xmlSink == null)
			{
				throw new ArgumentNullException("xmlSink");
			}

			base.AddXmlAttributes(xmlSink);
			XPathNavigator xpnSink = xmlSink as XPathNavigator;
			if (xpnSink == null)
			{
				// Any sink that is not already a navigator, such as an XmlElement, is wrapped so
				// attributes are written the same way.
				xpnSink = xmlSink.CreateNavigator();
			}

			// Invariant culture keeps the decimal point fixed, so files round-trip regardless of
			// the machine's locale.
			xpnSink.CreateAttribute(null, "velocity", string.Empty, Settings.Velocity.ToString(CultureInfo.InvariantCulture));
			xpnSink.CreateAttribute(null, "acceleration", string.Empty, Settings.Acceleration.ToString(CultureInfo.InvariantCulture));
			xpnSink.CreateAttribute(null, "jerk", string.Empty, Settings.Jerk.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SettingsItem"/> class.
		/// </summary>
		/// <param name="xmlSource">The XML source.</param>
		/// <param name="fileName">The file name.</param>
		/// <exception cref="ArgumentNullException">xmlSource</exception>
		public SettingsItem(IXPathNavigable xmlSource, string fileName)
			: base(xmlSource, fileName)
		{
			if (xmlSource == null)
			{
				throw new ArgumentNullException("xmlSource");
			}

			XPathNavigator node = xmlSource.CreateNavigator();

			string v = node.GetAttribute("velocity", string.Empty);
			if (!string.IsNullOrEmpty(v))
			{
				// Attributes are parsed with XmlConvert, matching the invariant format written by
				// AddXmlAttributes; a malformed value throws a FormatException.
				this.settings.Velocity = XmlConvert.ToDouble(v);
			}
			else
			{
				// A missing or empty attribute falls back to full scale, 1, which matches the
				// parameterless constructor's defaults.
				this.settings.Velocity = 1;
			}

			v = node.GetAttribute("acceleration", string.Empty);
			if (!string.IsNullOrEmpty(v))
			{
				this.settings.Acceleration = XmlConvert.ToDouble(v);
			}
			else
			{
				this.settings.Acceleration = 1;
			}

			v = node.GetAttribute("jerk", string.Empty);
			if (!string.IsNullOrEmpty(v))
			{
				this.settings.Jerk = XmlConvert.ToDouble(v);
			}
			else
			{
				this.settings.Jerk = 1;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SettingsItem"/> class.
		/// </summary>
		public SettingsItem()
			: base()
		{
			this.settings = new MotionSettings(1, 1, 1);
		}

		/// <summary>
		/// Copies the content to the given other item.
		/// </summary>
		/// <param name="clone">The clone.</param>
		protected internal void CopyIntoClone(SettingsItem clone)
		{
			base.CopyIntoClone(clone);
			// Settings is copied by assignment, so whether the clone shares state with this item
			// depends on whether MotionSettings is a value or reference type.
			clone.settings = settings;
		}

		/// <summary>
		/// Creates a new object that is a deep copy of the current instance.
		/// </summary>
		/// <returns>
		/// A new object that is a deep copy of this instance.
		/// </returns>
		public override Item DeepClone()
		{
			SettingsItem clone = new SettingsItem();
			this.CopyIntoClone(clone);
			return clone;
		}
	}
}
