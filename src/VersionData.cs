/*
 * Serializable list of name and version string pairs, one VersionDataObj each.
 */
using System.Collections.Generic;

[System.Serializable]
public class VersionData
{
    public List<VersionDataObj> versions;
}

[System.Serializable]
public class VersionDataObj
{
    public string name;
    public string version;
}
