/*
 * Declares export of an implementer's data or template to an Hdf5 writer, and import from a group.
 */
namespace Branelor.CMOS.FileIO
{
    public interface IToolHdf5IO
    {
        void Export(Hdf5.FileIO.Writer writer);
        void ExportTemplate(Hdf5.FileIO.Writer writer);
        void Import(Hdf5.FileIO.Hdf5Group group);
        void ImportTemplate(Hdf5.FileIO.Hdf5Group group);
    }
}
