namespace _Core
{
    /// <summary>
    /// A collectable of a chapter and how many there are.
    /// </summary>
    public class StringAndCount
    {
        public string Name;
        /// <summary>
        /// How many of the named collectable the chapter holds.
        /// </summary>
        public int Count;
    }
}
