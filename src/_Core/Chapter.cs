/*
 * Describes a chapter: its picture, texts, starting map, the award tied to finishing it, and its
 * collectables. Only the public unlocked flag can change after construction; ChapterManager saves
 * and restores it.
 */
using System.Collections.Generic;

namespace _Core
{
    public class Chapter
    {
        /// <summary>
        /// False until something sets it, for example ChapterManager.Read.
        /// </summary>
        public bool unlocked;

        public Chapter(ChapterType type, string textureName, string name, string description, string startMap, AchievementType completionAchievement, List<StringAndCount> collectables)
        {
            ChapterType = type;
            TextureName = textureName;
            Name = name;
            Description = description;
            StartMap = startMap;
            CompletionAchievement = completionAchievement;
            Collectables = collectables;
        }

        public ChapterType ChapterType { get; private set; }
        public string TextureName { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string StartMap { get; private set; }
        public AchievementType CompletionAchievement { get; private set; }
        public List<StringAndCount> Collectables { get; private set; }
    }
}
