/*
 * Keeps a pool of people, read from the PeopleDatabase XML resource into a static instance, and
 * hands them out at random without repeats. Load fills the instance once and drops people whose
 * photo name the game manager's level data already lists as generated. getRandomPerson loads on
 * demand, writes an empty database file if loading fails, and removes each person it returns from
 * the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

[System.Serializable]
public class RandomPersonDatabase
{
    public RandomPersonDatabase()
    {
        randomizablePeople = new List<RandomPerson>();
    }
    [XmlIgnore]
    public static RandomPersonDatabase instance;
    public List<RandomPerson> randomizablePeople;

    public RandomPerson getRandomPerson()
    {
        if (instance == null || instance.randomizablePeople == null)
        {
            Load();
        }

        if (instance == null || instance.randomizablePeople == null)
        {
            RandomPersonDatabase emptyDatabase = new RandomPersonDatabase();
            emptyDatabase.Save(Application.dataPath + "/Resources/PeopleDatabase.xml");
            Load();
        }
        // Returns null once every person has been handed out or the file holds none.
        if (instance.randomizablePeople.Count == 0)
            return null;

        RandomPerson randomPerson = instance.randomizablePeople[Random.Range(0, instance.randomizablePeople.Count)];
        // Removing the pick means later calls never return the same person while this static
        // instance lives.
        instance.randomizablePeople.Remove(randomPerson);

        return randomPerson;
    }

    public static void Load()
    {
        // Only the first successful load reads the resource; later calls keep the current,
        // possibly depleted, pool.
        if (instance != null)
            return;

        XmlSerializer serializer = new XmlSerializer(typeof(RandomPersonDatabase));

        TextAsset peopleAsset = Resources.Load("PeopleDatabase") as TextAsset;
        if (!peopleAsset)
        {
            Debug.LogError("no PeopleDatabase??");
            return;
        }
        StringReader reader = new StringReader(peopleAsset.text);
        RandomPersonDatabase db = (RandomPersonDatabase)serializer.Deserialize(reader);
        instance = db;
        reader.Close();

    	//Dont generate the same saved random person
        foreach( string photoname in Call911.General.Singleton<Call911.Managers.GameManager>.instance.levelData.generatedFaces ) {
	        db.randomizablePeople.RemoveAll(
	        	(RandomPerson item) => {
	        		return item.photoName == photoname;
	        	}
        	);
        }

    }
    public void Save(string path)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(RandomPersonDatabase));
        // FileMode.Create overwrites any existing file at this path.
        FileStream stream = new FileStream(path, FileMode.Create);
        serializer.Serialize(stream, this);
        stream.Close();
    }
}
