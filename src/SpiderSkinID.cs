/// <summary>
/// Skin of a spider, named like its skeleton data; saved as its int value, and 999 reads back as UNDEFINED.
/// </summary>
public enum SpiderSkinID
{
    HABN = 0,
    SASS = 1,
    PHID = 2,
    MYST = 3,
    UNDEFINED = 999
}
