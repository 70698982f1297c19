/*
 * Exposes one shared static string-to-int dictionary, unassigned here.
 */
using System.Collections.Generic;

internal sealed class Registry
{
    internal static Dictionary<string, int> Entries;
}
