namespace ZalroDex.Services.Services.ATOMApi
{
    /// <summary>
    /// Feed Type, RSS or Atom
    /// </summary>
    public enum FeedType
    {
        /// <summary>
        /// Rich Site Summary
        /// </summary>
        RSS,
        /// <summary>
        /// RDF-encoded RSS
        /// </summary>
        RDF,
        /// <summary>
        /// Atom
        /// </summary>
        Atom
    }
}
