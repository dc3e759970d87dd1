using System.IO;
using Call911.General;

namespace Call911.Managers
{
    public class ConsoleManager : Singleton<ConsoleManager>
    {
        /// <summary>
        /// Deletes the files in the folder, keeping the folder.
        /// </summary>
        public void deleteFiles(string folder)
        {
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    File.Delete(file);
                }
            }
        }
    }
}
