/*
 * An award that counts down ProgressRemaining from its starting count and unlocks itself when the
 * count reaches zero. It always starts locked, whatever the other arguments say.
 */
namespace _Core
{
    public class Achievement
    {
        /// <summary>
        /// Fixed at construction and only read back through DisplayProgressRemaining.
        /// </summary>
        bool displayProgress;

        public Achievement(AchievementType type, string textureName, string name, string description, bool revealed, int progressCount, bool _displayProgress)
        {
            Type = type;
            TextureName = textureName;
            Name = name;
            Description = description;
            Revealed = revealed;
            Locked = true;
            ProgressRemainingStart = progressCount;
            ProgressRemaining = progressCount;
            displayProgress = _displayProgress;
        }

        public AchievementType Type { get; private set; }
        public string TextureName { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public bool Revealed { get; set; }
        public bool Locked { get; set; }
        public int ProgressRemainingStart { get; private set; }
        public int ProgressRemaining { get; set; }

        public bool DisplayProgressRemaining()
        {
            return displayProgress;
        }

        /// <summary>
        /// One step of progress; the award is unlocked when none remains.
        /// </summary>
        public void Progress()
        {
            // The count never drops below zero, so extra calls after unlocking change nothing.
            if (ProgressRemaining > 0)
            {
                ProgressRemaining--;
            }
            // This is checked after the decrement, so a start count of 3 unlocks on the third
            // call. A start count of 0 unlocks on the very first call.
            if (ProgressRemaining == 0)
            {
                Locked = false;
                Revealed = true;
            }
        }
    }
}
