// Stand-in for the obfuscator's look-up tables (IntTable, StringTable) that GAG's Taskbar calls.
// The real tables hide their values from the reader and are not decoded here: every look-up answers
// the empty value (0, an empty string). Taskbar therefore finds no window, and its Show and Hide do
// nothing. Compiled into qcexe_quad, where the obfuscator puts its tables.
internal static class IntTable
{
    public static int Get(int index)
    {
        return 0;
    }
}

internal static class StringTable
{
    public static string Get(int index)
    {
        return "";
    }
}
