// Stand-in for the module's hidden string table, which is not shipped. It decodes nothing: each
// string is a placeholder made from its number alone.
public static class pumrk
{
    public static string isilq(int index) => $"pumrk#{index}";
}
