/*
 * Fills a city's fields from an XML subtree: the id comes from a node element and the other fields
 * from tag elements, each read as a key in k and a value in v.
 */
using System.Xml;

/// <summary>
/// A city as the map service's translator names it: a node with its id and tags.
/// </summary>
public class CityHeaderData
{
    public string id;
    public string name;
    public int population;
    public string Country;
    public string region;
    public string is_in;

    public void parseFromSubtree(XmlReader subtree)
    {
        while (subtree.Read())
        {
            if (subtree.NodeType != XmlNodeType.Element)
            {
                continue;
            }
            if (subtree.Name == "node")
            {
                id = subtree.GetAttribute("id");
            }
            else if (subtree.Name == "tag")
            {
                string value = subtree.GetAttribute("v");
                // Keys not listed are ignored, and a key that appears twice keeps its last value.
                switch (subtree.GetAttribute("k"))
                {
                    case "name":
                        name = value;
                        break;
                    case "population":
                        // TryParse sets population to 0 when the value is not a plain integer, so
                        // a value such as "12 000" gives 0.
                        int.TryParse(value, out population);
                        break;
                    case "is_in":
                        is_in = value;
                        break;
                    case "is_in:country":
                        Country = value;
                        break;
                    case "is_in:state":
                        region = value;
                        break;
                }
            }
        }
    }
}
