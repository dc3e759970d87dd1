using System;

namespace Call911.GameLogic
{
    /// <summary>
    /// How a person looks and is called. Team members get a face from the people database.
    /// </summary>
    [Serializable]
    public class PersonDetails
    {
        public string name = string.Empty;
        public string sex = "M";
        public string photoName;
        public int rank;
        public int hatNo;

        /// <summary>
        /// Takes a person not yet used in this city from the people database; the face is kept
        /// among the level's generated faces.
        /// </summary>
        public void randomTeammemberFace()
        {
            if (Managers.GameManager.instance == null || Managers.GameManager.instance.levelData == null)
            {
                return;
            }
            RandomPersonDatabase.Load();
            RandomPerson person = RandomPersonDatabase.instance.getRandomPerson();
            if (person != null)
            {
                name = person.name;
                sex = person.sex;
                photoName = person.photoName;
                Managers.GameManager.instance.levelData.generatedFaces.Add(person.photoName);
            }
        }
    }
}
