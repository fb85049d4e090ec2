/*
 * Declares a parse operation plus read-only URL, data flag and string-to-string parameters.
 */
using System.Collections.Generic;

public interface IDeepLinkManager
{
    void Parse();

    string Url
    {
        get;
    }
    bool HasData
    {
        get;
    }
    Dictionary<string, string> Parameters
    {
        get;
    }
}
