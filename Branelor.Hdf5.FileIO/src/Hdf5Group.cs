/*
 * Represents one group. The constructor wraps an open group id and its path, creates empty child
 * group and dataset lists and loads the group's attributes at once. Child groups and datasets are
 * filled only when LoadChildObjects passes the file id and this group to GroupHelper.
 */
namespace Branelor.Hdf5.FileIO
{
    public class Hdf5Group : Hdf5Object, IHasGroups, IHasAttributes
        , IHasDatasets, IHasName
    {
        #region Constructors

        internal Hdf5Group(long _fileId, long _groupId, string _path)
        {
            this.FileId = _fileId;
            this.Id = _groupId;
            this.Path = new Hdf5Path(_path);
            this.Name = Path.Name;
            Groups = new Hdf5Groups(this);
            Datasets = new Hdf5Datasets(this);
            Attributes = new Hdf5Attributes(this);
            AttributeHelper.LoadAttributes(Attributes);
        }

        #endregion Constructors

        #region Properties

        public string Name { get; set; }

        #endregion Properties

        #region IHasGroups Implementation

        public Hdf5Groups Groups { get; set; }

        #endregion IHasGroups Implementation

        #region IHasDatasets Implementation

        public Hdf5Datasets Datasets { get; set; }

        #endregion IHasDatasets Implementation

        #region IHasAttributes Implementation

        public Hdf5Attributes Attributes { get; private set; }

        #endregion IHasAttributes Implementation


        internal void LoadChildObjects()
        {
            GroupHelper.PopulateChildrenObjects(this.FileId, this);
        }
    }
}
