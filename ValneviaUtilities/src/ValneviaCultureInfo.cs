// A culture offered as display language of the program.
using System.Globalization;

namespace ValneviaUtilities;

public class ValneviaCultureInfo : CultureInfo
{
    public ValneviaCultureInfo(string name, bool useUserOverride) : base(name, useUserOverride)
    {
    }
}
