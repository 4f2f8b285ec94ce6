/*
 * Holds the groups of one parent. Add passes this list, the parent's file id and path, and the
 * name to GroupHelper, and returns its group.
 */
namespace Branelor.Hdf5.FileIO
{
    public class Hdf5Groups : NamedItemList<Hdf5Group>
    {
        internal Hdf5Object ParentObject { get; private set; }

        internal Hdf5Groups(Hdf5Object _parentObject)
        {
            ParentObject = _parentObject;
        }

        public Hdf5Group Add(string _name)
        {
            return GroupHelper.CreateGroupAddToList(this, ParentObject.FileId, ParentObject.Path, _name);
        }
    }
}
