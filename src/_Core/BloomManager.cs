namespace _Core
{
    /// <summary>
    /// Whether the bloom post-process is on. No bloom shader ships, so nothing more is drawn.
    /// </summary>
    public class BloomManager
    {
        public bool Active { get; set; }
    }
}
