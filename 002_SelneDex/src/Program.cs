namespace SelneDex
{
    /// <summary>
    /// Mutable value type, so copies don't share later field changes.
    /// </summary>
    internal struct CommentEntry
    {
        public string UserName;

        public string Content;

        public string Extra;
    }
}
