/*
 * Exposes five colour settings of a configuration section as Color values. Each getter looks up
 * its attribute by name and casts the result to Color. The DefaultValue colour names are used when
 * an attribute is absent.
 */
using System.Configuration;
using System.Drawing;

/// <summary>
/// The customSection/settings section of web.config: the colours of the page header, the menu and
/// the user message labels.
/// </summary>
public class MyCustomConfigurationHandler : ConfigurationSection
{
    /// <summary>
    /// The name in ConfigurationProperty must stay the same as the string the getter indexes with,
    /// or the getter reads a different property.
    /// </summary>
    [ConfigurationProperty("HeaderForeColor", DefaultValue = "Black")]
    public Color HeaderForeColor
    {
        get { return (Color)this["HeaderForeColor"]; }
    }

    [ConfigurationProperty("MenuForeColor", DefaultValue = "Black")]
    public Color MenuForeColor
    {
        get { return (Color)this["MenuForeColor"]; }
    }

    [ConfigurationProperty("MenuHoverForeColor", DefaultValue = "White")]
    public Color MenuHoverForeColor
    {
        get { return (Color)this["MenuHoverForeColor"]; }
    }

    [ConfigurationProperty("MenuHoverBackColor", DefaultValue = "Gray")]
    public Color MenuHoverBackColor
    {
        get { return (Color)this["MenuHoverBackColor"]; }
    }

    [ConfigurationProperty("UsrMsgForeColor", DefaultValue = "Red")]
    public Color UsrMsgForeColor
    {
        get { return (Color)this["UsrMsgForeColor"]; }
    }
}
