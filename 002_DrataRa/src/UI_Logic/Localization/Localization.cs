// Markup extension {Localization Key, Type=ResourceClass}: the text of Key in the strongly typed resource class Type
// (its static ResourceManager), or the key itself when the class holds no such text.
using System.Reflection;
using System.Resources;
using System.Windows.Markup;

namespace DrataRa.UI_Logic.Localization;

public class Localization : MarkupExtension
{
    public Localization() { }

    public Localization(string key)
    {
        Key = key;
    }

    public string Key { get; set; }

    public Type Type { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        var manager = Type?.GetProperty("ResourceManager", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null) as ResourceManager;
        return manager?.GetString(Key) ?? Key;
    }
}
