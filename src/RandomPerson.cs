/// <summary>
/// A person of the people database: a name and the face of a photo.
/// </summary>
public class RandomPerson
{
    public string name;
    public string sex;
    public string photoName;
}
