// Stand-in for the program's hidden string table. It decodes nothing: each id gives an opaque
// token of its own ("S" and the id's digits), which is a valid XML element name and file name.
public static class StringResolver
{
    public static string DecodeString(int id)
    {
        return "S" + System.Math.Abs((long)id);
    }
}
