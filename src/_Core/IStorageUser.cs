using System.IO;

namespace _Core
{
    /// <summary>
    /// Reads and writes a save file, one value a line.
    /// </summary>
    public interface IStorageUser
    {
        void Read(StreamReader reader);
        void Write(StreamWriter writer);
    }
}
