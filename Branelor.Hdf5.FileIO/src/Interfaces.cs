namespace Branelor.Hdf5.FileIO
{
	/// <summary>
	/// Implemented by all classes, that have attributes attached.
	/// </summary>
	public interface IHasAttributes
	{
        /// <summary>
        /// Contains all attached attributes.
        /// </summary>
        Hdf5Attributes Attributes { get; }
	}

	/// <summary>
	/// Implemented by all classes, that can hold groups.
	/// </summary>
	public interface IHasGroups
	{
        /// <summary>
        /// All groups attached to the current object.
        /// </summary>
        Hdf5Groups Groups { get; }
	}

	/// <summary>
	/// Implemented by all classes, that can hold datasets.
	/// </summary>
	public interface IHasDatasets
	{
        /// <summary>
        /// All datasets attached to the current object.
        /// </summary>
        Hdf5Datasets Datasets { get; }
	}

    /// <summary>
    /// Implemented by all named objects.
    /// </summary>
    public interface IHasName
    {
        /// <summary>
        /// Name of the object.
        /// </summary>
        string Name { get; }
    }
}
