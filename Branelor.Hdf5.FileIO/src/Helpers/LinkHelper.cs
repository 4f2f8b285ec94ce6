/*
 * Creates and reads HDF5 external links through HDF.PInvoke, addressed by a parent object's Id and
 * a link name. IsExternalLink is the shared check: creation calls it before replacing an existing
 * link, and target reading calls it to reject other link kinds.
 */
using System;
using System.Linq;
using System.Text;
using HDF.PInvoke;

namespace Branelor.Hdf5.FileIO.Helpers
{
	internal static class LinkHelper
	{
		public static void CreateExternalLink(Hdf5Object linkLocation, string linkName, string fileName, string linkTargetPath)
		{
			// An existing external link with this name is deleted and then recreated, but an
			// existing link of any other kind stops creation with an exception.
			if (H5L.exists(linkLocation.Id, linkName) > 0)
            {
                if (!IsExternalLink(linkLocation, linkName))
                    throw new Hdf5LinkCreationFailedException();
                H5L.delete(linkLocation.Id, linkName);
            }

            long linkCreateProperty = H5P.create(H5P.LINK_CREATE);
            H5P.set_char_encoding(linkCreateProperty, H5T.cset_t.UTF8);
            int createStatus = H5L.create_external(fileName, linkTargetPath, linkLocation.Id, linkName, linkCreateProperty, 0);
            // The property list is closed before the status check, so it is released when creation
            // fails as well.
            H5P.close(linkCreateProperty);
            if (createStatus < 0)
                throw new Hdf5LinkCreationFailedException();
        }
    
		public static bool IsExternalLink(Hdf5Object obj, string linkName)
        {
            if (H5L.exists(obj.Id, linkName) > 0)
            {
                H5L.info_t info = new H5L.info_t();
                H5L.get_info(obj.Id, linkName, ref info);
                return info.type == H5L.type_t.EXTERNAL;
            }
            return false;
        }

		public static string GetExternalLinkTarget(Hdf5Object parent, string linkName)
        {
            if (!IsExternalLink(parent, linkName))
                throw new Hdf5LinkAccessException(parent.Path.FullPath + linkName + " is not an external link!");

            H5L.info_t info = new H5L.info_t();
            H5L.get_info(parent.Id, linkName, ref info);
            int bufferLen = (int)info.u.val_size;

            Encoding encoding = Encoding.UTF8;
            // Link values stored as ASCII are decoded as ASCII, and all others as UTF-8.
            if (info.cset == H5T.cset_t.ASCII)
            {
                encoding = Encoding.ASCII;
            }

            byte[] buffer = new byte[bufferLen];
            // The buffer is pinned so the native call can write into it by address, and the handle
            // is freed only after decoding.
            System.Runtime.InteropServices.GCHandle gcHandle = System.Runtime.InteropServices.GCHandle.Alloc(buffer, System.Runtime.InteropServices.GCHandleType.Pinned);
            H5L.get_val(parent.Id, linkName, gcHandle.AddrOfPinnedObject(), info.u.val_size);

            String hdlString = encoding.GetString(buffer);
            gcHandle.Free();

            // The value is split at null bytes and the first non-empty piece is returned, so a
            // null byte, then a.h5, then a null byte, then /g yields a.h5.
            string[] s = hdlString.Split('\0');
            if (s.Length == 0)
                return null;
            else
                return s.First(x => x.Length > 0);            
        }

    }
}
