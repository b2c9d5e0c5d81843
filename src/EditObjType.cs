/// <summary>
/// Two kinds of editable object: text and image.
/// </summary>
public enum EditObjType
{
    Text,
    Image
}
