/*
 * The chapters as a list that also saves and restores each chapter's unlocked flag by position,
 * after a count line. NumUnlockedChapters counts every unlocked chapter, wherever it sits in the
 * list. NumSoldiersInSquad is not part of the saved data.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace _Core
{
    /// <summary>
    /// The chapters of the game in order; the first N are unlocked.
    /// </summary>
    public class ChapterManager : List<Chapter>
    {
        public int NumSoldiersInSquad { get; set; }

        public int NumUnlockedChapters()
        {
            return FindAll(c => c.unlocked).Count;
        }

        public void Read(StreamReader reader)
        {
            int count = Convert.ToInt32(reader.ReadLine());
            for (int i = 0; i < count; i++)
            {
                // Every saved line is consumed even past the list's end, so the reader stays
                // aligned. Any nonzero number unlocks the chapter.
                bool unlocked = Convert.ToInt32(reader.ReadLine()) != 0;
                if (i < Count)
                {
                    this[i].unlocked = unlocked;
                }
            }
        }

        public void Write(StreamWriter writer)
        {
            writer.WriteLine(Count);
            foreach (Chapter chapter in this)
            {
                writer.WriteLine(chapter.unlocked ? 1 : 0);
            }
        }
    }
}
