/// <summary>
/// Immutable name, id and path of one content item, fixed at construction.
/// </summary>
public class ContentInfo
{

	public readonly string name;
	public readonly string id;
	public readonly string path;

	public ContentInfo(string name, string id, string path)
	{
		this.name = name;
		this.id = id;
		this.path = path;
	}
}
