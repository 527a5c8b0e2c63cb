/*
 * Keeps the awards in a list and finds them by type, taking the first match if a type was added
 * twice. Progress and reveal requests for a type that was never added do nothing. Read and Write
 * save the revealed, locked and remaining-progress state by list position: a count line, then one
 * line per award. The awards must therefore be added in the same order before Read runs.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace _Core
{
    /// <summary>
    /// The awards, in the order they were added. Types that were never added are ignored.
    /// </summary>
    public class AchievementManager
    {
        List<Achievement> achievements = new List<Achievement>();

        public void Add(AchievementType type, string textureName, string name, string description, bool revealed, int progressCount, bool displayProgress)
        {
            achievements.Add(new Achievement(type, textureName, name, description, revealed, progressCount, displayProgress));
        }

        Achievement Find(AchievementType type)
        {
            return achievements.Find(a => a.Type == type);
        }

        public void UpdateAchievementProgress(AchievementType type)
        {
            Achievement achievement = Find(type);
            if (achievement != null)
            {
                achievement.Progress();
            }
        }

        public void SetRevealed(AchievementType type, bool revealed)
        {
            Achievement achievement = Find(type);
            if (achievement != null)
            {
                achievement.Revealed = revealed;
            }
        }

        /// <summary>
        /// Indexes the list directly, so an index outside 0 to Size() - 1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public Achievement GetFromIndex(int index)
        {
            return achievements[index];
        }

        public int Size()
        {
            return achievements.Count;
        }

        public void Read(StreamReader reader)
        {
            // Saved lines beyond the current list are still read, so the reader ends past the
            // whole block. Awards beyond the saved count keep their current values.
            int count = Convert.ToInt32(reader.ReadLine());
            for (int i = 0; i < count; i++)
            {
                string[] values = reader.ReadLine().Split(' ');
                if (i < achievements.Count)
                {
                    // Any token other than "0" counts as true. For example, the line "1 0 2"
                    // reveals the award, unlocks it and leaves 2 steps.
                    achievements[i].Revealed = values[0] != "0";
                    achievements[i].Locked = values[1] != "0";
                    achievements[i].ProgressRemaining = Convert.ToInt32(values[2]);
                }
            }
        }

        public void Write(StreamWriter writer)
        {
            writer.WriteLine(achievements.Count);
            foreach (Achievement achievement in achievements)
            {
                // Writes in the same space-separated order that Read parses, e.g. "1 0 2".
                writer.WriteLine("{0} {1} {2}", achievement.Revealed ? 1 : 0, achievement.Locked ? 1 : 0, achievement.ProgressRemaining);
            }
        }
    }
}
