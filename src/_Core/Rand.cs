/*
 * Draws random numbers from one System.Random kept for the object's lifetime.
 */
using System;

namespace _Core
{
    public class Rand
    {
        Random random = new Random();

        /// <summary>0 .. max-1</summary>
        public int GetInt(int max)
        {
            return random.Next(max);
        }

        /// <summary>min .. max-1</summary>
        public int GetInt(int min, int max)
        {
            return random.Next(min, max);
        }

        public bool GetBool()
        {
            // Next(2) returns 0 or 1, so true and false are equally likely.
            return random.Next(2) == 1;
        }
    }
}
