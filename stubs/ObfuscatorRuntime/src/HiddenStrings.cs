// Stand-in for the obfuscator's runtime: the string tables and yes/no constants that the
// obfuscated parts call. It decodes nothing. A hidden string comes back as its number in text;
// a hidden yes/no comes back as the value under which the code it guards runs, read off each
// call site (the obfuscator adds no behaviour of its own).
using System.Collections.Generic;

/// <summary>
/// The answers common to every table of this stand-in.
/// </summary>
internal static class HiddenValues
{
    /// <summary>
    /// The hidden string: its number, as text.
    /// </summary>
    public static string Text(int id)
    {
        return id.ToString();
    }

    /// <summary>
    /// The hidden yes/no: false where the call site runs its code on false, else true.
    /// </summary>
    public static bool Flag(IEnumerable<int> runOnFalse, int id)
    {
        foreach (int n in runOnFalse)
        {
            if (n == id)
            {
                return false;
            }
        }
        return true;
    }
}

/// <summary>
/// Hidden strings of AssistantDataProvider and Operators.
/// </summary>
public static class ResourceLookup
{
    public static string onBoEPF7M(int id)
    {
        return HiddenValues.Text(id);
    }

    public static class ErrorMessages
    {
        public static string Byte2String(int id)
        {
            return HiddenValues.Text(id);
        }

        public static string GetString(int id)
        {
            return HiddenValues.Text(id);
        }

        /// <summary>
        /// 204 guards the early return of the database migration, which runs on false.
        /// </summary>
        public static bool FileExists(int id)
        {
            return HiddenValues.Flag(new[] { 204 }, id);
        }
    }
}

/// <summary>
/// Hidden strings of NewAndroidConnectionGui.
/// </summary>
public static class StringLookup
{
    public static string O6mpnnsCI(int id)
    {
        return HiddenValues.Text(id);
    }

    public static bool ftvf7n7Yl(int id)
    {
        return HiddenValues.Flag(new int[0], id);
    }
}

/// <summary>
/// Hidden yes/no of VELRINIX (VelrinixMainBLL.MusicAndVideo): 132 guards an early return, 144 is negated.
/// </summary>
public static class ProtectionRuntime
{
    public static bool IsEnabled(int id)
    {
        return HiddenValues.Flag(new[] { 132, 144 }, id);
    }
}

namespace StringResources
{
    /// <summary>
    /// Hidden strings of WebAPI.
    /// </summary>
    public static class LookupStrings
    {
        public static string hJk8i804R(int id)
        {
            return HiddenValues.Text(id);
        }

        public static bool hI5qpXI83(int id)
        {
            return HiddenValues.Flag(new int[0], id);
        }
    }
}

namespace iaxXwRUNtdO6xibPF3
{
    /// <summary>
    /// Hidden strings of MobileConnector.
    /// </summary>
    public static class ResourceStrings
    {
        public static string huSYDXc41p(int id)
        {
            return HiddenValues.Text(id);
        }

        public static bool IDpYaSuO36(int id)
        {
            return HiddenValues.Flag(new int[0], id);
        }
    }
}

namespace nP6nwkhYZRdNVGDXAQ
{
    /// <summary>
    /// Hidden strings and yes/no of VELRINIX (VelrinixMainBLL.TaskEvents/.ClientEvents): 32, 36, 40, 52, 56 guard early
    /// returns; 64 and 84 run their code in the else branch.
    /// </summary>
    public static class gMWPt9bCh5KIscE0Hk
    {
        public static string GRbPLABJTQ(int id)
        {
            return HiddenValues.Text(id);
        }

        public static bool mAVPnDEB3E(int id)
        {
            return HiddenValues.Flag(new[] { 32, 36, 40, 52, 56, 64, 84 }, id);
        }
    }
}
