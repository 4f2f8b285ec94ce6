namespace BranelorFilterLib
{
    /// <summary>
    /// How a filter reads values beyond the edge of a map.
    /// </summary>
    public enum BorderHandlingMethod
    {
        /// <summary>
        /// The map is mirrored at its edges: index -1 reads index 0, index n reads index n - 1.
        /// </summary>
        Mirror
    }
}
