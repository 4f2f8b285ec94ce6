/*
 * Discovers and creates groups in an HDF5 file through the native H5G, H5L and H5O calls.
 * PopulateChildrenObjects collects the link names under a parent, then resolves each one through
 * GetObject. GetObject opens the object, wraps datasets and groups in their managed types, and the
 * parent attaches them to its dataset or group list. GetObject asks every group it finds to load
 * its own children. CreateGroup builds the child path, creates the group, closes the native handle
 * and flushes the file.
 */
using System;
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
using HDF.PInvoke;
using System.Collections.Generic;

namespace Branelor.Hdf5.FileIO
{
    ///<summary>
    /// Helper class for groups. https://portal.hdfgroup.org/display/HDF5/H5G
    /// </summary>
    internal static class GroupHelper
    {

        /// <summary>
        /// Populate children objects
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="_fileId"></param>
        /// <param name="_parentObject"></param>
       public static void PopulateChildrenObjects<T>(Int64 _fileId, T _parentObject) where T : Hdf5Object
        {
            List<string> groupNames = new List<string>();
            ulong _idx = 0;
            // The callback runs once per link, records the name and returns 0 so iteration
            // continues over all links.
            H5L.iterate_t cb = delegate(Int64 _objectId, IntPtr _namePtr, ref H5L.info_t _info, IntPtr _data) {

                string name = Marshal.PtrToStringAnsi(_namePtr);
                groupNames.Add(name);


                return 0;
            };

            // If opening the parent by its path returns a non-positive ID, nothing is populated.
            Int64 groupId = H5G.open(_fileId, _parentObject.Path.FullPath);

            if (groupId > 0)
            {
                var list = new ArrayList();
                GCHandle listHandle = GCHandle.Alloc(list);

                IntPtr listPointer = (IntPtr)listHandle;
                // Names are gathered first and resolved only after iteration ends, so no child
                // objects are opened while links are being iterated.
                H5L.iterate(groupId, H5.index_t.NAME, H5.iter_order_t.NATIVE, ref _idx, cb, listPointer);
               

                listHandle.Free();

                H5G.close(groupId);

                foreach (string groupname in groupNames)
                {

                    object o = GetObject(_fileId, _parentObject, groupname);

                    if (o != null)
                    {


                        // A child is added only when the parent type supports that kind of list;
                        // otherwise it is dropped.
                        if (o is Hdf5Dataset)
                            (_parentObject as IHasDatasets)?.Datasets.Add(o as Hdf5Dataset);
                        else if (o is Hdf5Group)
                            (_parentObject as IHasGroups)?.Groups.Add(o as Hdf5Group);
                    }
                }
            }


        }

        /// <summary>
        /// Returns null when the path cannot be built, the object fails to open, or the object is
        /// neither a dataset nor a group.
        /// </summary>
        public static object GetObject(Int64 _fileId, Hdf5Object _parent, string _objectName)
        {
            Int64 objectId;

            H5O.info_t objectInfo;
            object o = null;
          
            Hdf5Path p = _parent.Path.Append(_objectName);

            if(p != null)
            { 

                string path = p.FullPath;
         
                objectInfo = new H5O.info_t();
                H5O.get_info_by_name(_fileId, path, ref objectInfo);

                objectId = H5O.open(_fileId, path);

                if (objectId > 0)
                { 

                    if (objectInfo.type == H5O.type_t.DATASET)
                        o = DatasetHelper.LoadDataset(_fileId, objectId, path);

                    if (objectInfo.type == H5O.type_t.GROUP)
                    {
                        Hdf5Group g = new Hdf5Group(_fileId, objectId, path)
                        {
                            FileId = _fileId
                        };
                        g.LoadChildObjects();
                        o = g;
                    }

                    // The local handle is closed once the managed object has been built from it.
                    H5O.close(objectId);
                }


            }

            return o;

        }



        /// <summary>
        /// Returns the new group, or null without touching the list when creation failed.
        /// </summary>
        public static Hdf5Group CreateGroupAddToList(NamedItemList<Hdf5Group> _groups, Int64 _fileId, Hdf5Path _parentPath, string _name)
        {
            Hdf5Group g = CreateGroup(_fileId, _parentPath, _name);

            if (g != null)
                _groups.Add(g);

            return g;
        }


        /// <summary>
        /// https://portal.hdfgroup.org/display/HDF5/H5G#H5G-gab8b899e146df5159305628075c015f36
        /// </summary>
        /// <param name="_fileId">File id</param>
        /// <param name="_parentPath">Full path to the parent.E.g. /root/arrays/signal1. </param>
        /// <param name="_name">New group name (not the full path).</param>
        /// <returns></returns>
        public static Hdf5Group CreateGroup(Int64 _fileId, Hdf5Path _parentPath, string _name)
        {

            Hdf5Path path = _parentPath.Append(_name);

            // A non-positive ID means creation failed, for example when the name already exists,
            // and null is returned.
            Int64 z = H5G.create(_fileId, path.FullPath);
            if (z > 0)
            {
                Hdf5Group group = new Hdf5Group(_fileId, z, path.FullPath);

                H5G.close(z);

                // Flushing right after creation writes the new group to disk before the caller
                // continues.
                FileHelper.FlushToFile(_fileId);

                return group;

            }

            return null;
        }

    }
}
