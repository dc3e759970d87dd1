/*
 * Parses the ScenariosDatabase text asset from Resources as XML on the first read of instance and
 * returns that same object after.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using Call911.GameLogic;

/// <summary>
/// The scenario maps, read from Resources/ScenariosDatabase on first use.
/// </summary>
public class ScenariosDatabase
{
    private static ScenariosDatabase loaded;

    public List<Scenario> scenarios = new List<Scenario>();

    public static ScenariosDatabase instance
    {
        get
        {
            if (loaded == null)
            {
                // A missing asset or malformed XML throws here, leaving loaded null so the next
                // read tries again.
                loaded = (ScenariosDatabase)new XmlSerializer(typeof(ScenariosDatabase)).Deserialize(new StringReader(Resources.Load<TextAsset>("ScenariosDatabase").text));
            }
            return loaded;
        }
    }
}
