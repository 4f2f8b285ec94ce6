/*
 * Splits an HDF5 path on '/' into its last segment, Name, and the rest, ParentPath. The trailing
 * separator of the parent is dropped when the parent is longer than two characters. Example:
 * "/a/b" gives Name "b" and ParentPath "/a", and "/a" gives ParentPath "/". A name of "." turns
 * both paths into the root "/".
 */
using System.Text;
using System.Linq;

namespace Branelor.Hdf5.FileIO
{
    public class Hdf5Path
    {
        public const char PathSeparator = '/';

        #region Constructor

        public Hdf5Path(string _fullPath)
        {
            this.FullPath = _fullPath;

            string[] temp = _fullPath.Split("/".ToCharArray());

            if (temp.Length > 0)
                this.Name = temp[temp.Length - 1];

            if (this.Name == ".")
            {
                this.FullPath = "/";
                this.ParentPath = "/";
                return;
            }

            if (temp.Length == 1)
            {
                this.ParentPath = "/";
                return;
            }

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < temp.Length - 1; i++)
            {
                sb.Append(temp[i]);
                sb.Append("/");
            }

            if (sb.Length > 2)
                sb.Remove(sb.Length - 1, 1);

            this.ParentPath = sb.ToString();
        }

        #endregion Costructor

        public string FullPath { get; private set; }

        public string ParentPath { get; private set; }

        public string Name { get; private set; }
    }
}
