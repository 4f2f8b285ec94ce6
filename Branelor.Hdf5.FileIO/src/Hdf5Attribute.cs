/*
 * Holds one named attribute value as an in-memory list item.
 */
namespace Branelor.Hdf5.FileIO
{
    public class Hdf5Attribute : Hdf5Object, IHasName
    {
        public string Name { get; set; }
        public object Value { get; set; }

        public Hdf5Attribute() { }
    }
}
