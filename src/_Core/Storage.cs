/*
 * Saves and loads through an IStorageUser, one file per container at RootFolder, container name,
 * save.txt. Read does nothing when the file is missing, and records in foundSaveFile whether it
 * was found. FoundSaveFile therefore reflects the last Read on this instance. Write creates the
 * folder first and then overwrites the file.
 */
using System;
using System.IO;

namespace _Core
{
    /// <summary>
    /// Save files: one plain file per container in the user's data folder.
    /// </summary>
    public class Storage
    {
        public static int fileVersionIn;

        /// <summary>
        /// Computed once at type setup; SpecialFolderOption.Create makes the local application data
        /// folder exist when it is resolved.
        /// </summary>
        public static string RootFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "DeadWar");

        bool foundSaveFile;

        public static string FileName(string containerName)
        {
            return Path.Combine(RootFolder, containerName, "save.txt");
        }

        public void Read(IStorageUser user, string containerName)
        {
            string fileName = FileName(containerName);
            foundSaveFile = File.Exists(fileName);
            if (foundSaveFile)
            {
                using (StreamReader reader = new StreamReader(fileName))
                {
                    user.Read(reader);
                }
            }
        }

        public void Write(IStorageUser user, string containerName)
        {
            string fileName = FileName(containerName);
            // Without this, a first save would fail because the container folder does not exist
            // yet.
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            using (StreamWriter writer = new StreamWriter(fileName))
            {
                user.Write(writer);
            }
        }

        public bool FoundSaveFile()
        {
            return foundSaveFile;
        }
    }
}
