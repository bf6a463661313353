/// <summary>
/// Marker for the classes that are written to and read from XML files (the XML serialization
/// forms of the project and its parts). FileManager's XML helpers take these.
/// </summary>
public interface IXMLObject
{
}
