namespace Veltenex
{
    /// <summary>
    /// This interface should be implemented when a class wants to output it's data
    /// including it's contained information into a human readable string.
    /// For example: if it is an indexer within a B-Tree, it can output all the values it knows of.
    /// </summary>
    public interface IHuman
    {
        /// <summary>
        /// Returns the object's data, contained values included, as readable text.
        /// </summary>
        string ToHuman();
    }
}
