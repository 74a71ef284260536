namespace IXVAVIO
{
    /// <summary>
    /// This class gives easy input/output access for text files.
    /// </summary>
    public class TextFile
    {
        /// <summary>
        /// The class holds no members, and constructing it has no effect.
        /// </summary>
        public TextFile()
        {

        }
    }
}
