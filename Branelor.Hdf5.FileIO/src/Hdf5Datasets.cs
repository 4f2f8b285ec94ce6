/*
 * Holds the datasets of one parent. Add builds a dataset with Id -1 at the parent path plus the
 * name, adds it to the list and returns it.
 */
namespace Branelor.Hdf5.FileIO
{
    public class Hdf5Datasets : NamedItemList<Hdf5Dataset>
    {
        internal Hdf5Object ParentObject { get; private set; }

        internal Hdf5Datasets(Hdf5Object _parentObject)
        {
            this.ParentObject = _parentObject;
        }

        public Hdf5Dataset Add(string name)
        {
            var ds = new Hdf5Dataset(ParentObject.FileId, PathHelper.Append(ParentObject.Path, name).FullPath);
            Add(ds);
            return ds;
        }
    }
}
