/*
 * Opens, creates and closes HDF5 files and exposes the root's groups, datasets and attributes.
 * Open checks that the file exists, opens it with an external-link file cache, builds the root
 * collections, loads attributes and reads the Branelor identifier when its four attributes are
 * present. Create truncates or makes the file, reopens it read-write and writes the identifier.
 * Close shuts every object still open in the file before the file handles, and Dispose calls it
 * while a handle is held.
 */
using System;
using System.IO;

using HDF.PInvoke;
using System.Runtime.InteropServices;


namespace Branelor.Hdf5.FileIO
{
    public class Hdf5File : Hdf5Object, IDisposable, IHasGroups, IHasDatasets, IHasAttributes
    {
        public enum enFileOpenAccess
        {
            ReadOnly = 0,
            ReadWrite = 1
        }

        /// <summary>
        /// Opens the file read-only just to check for the four identifier attributes, then closes
        /// it; a missing file throws from Open.
        /// </summary>
        public static bool HasBranelorIdentifier(String fileName)
        {
            Hdf5File hdf5DataStream = new Hdf5File();
            hdf5DataStream.Open(fileName, enFileOpenAccess.ReadOnly);
            var hasBranelorIdentifier = hdf5DataStream.HasBranelorIdentifier();
            hdf5DataStream.Close();
            return hasBranelorIdentifier;
        }

        #region Properties

        /// <summary>
        /// Holds a default identifier until Open finds one stored in the file.
        /// </summary>
        public Identifier BranelorID { get; internal set; }

        public Hdf5Attributes Attributes { get; private set; }

        public Hdf5Groups Groups { get; internal set; }

        public Hdf5Datasets Datasets { get; internal set; }

        public string FileName { get; private set; }

        #endregion Properties

        /// <summary>
        /// True only when all four ID attributes exist on the root.
        /// </summary>
        public bool HasBranelorIdentifier()
        {
            if (this.Attributes.Exists("ID.Type") &&
                this.Attributes.Exists("ID.TypeID") &&
                 this.Attributes.Exists("ID.Instance") &&
                   this.Attributes.Exists("ID.InstanceID"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// ACC_TRUNC empties any existing file of that name. The creation handle is closed and the
        /// file is reopened through Open, so the root collections exist before the identifier is
        /// written. Throws when creation fails.
        /// </summary>
        public static Hdf5File Create(string filename, Identifier fileID)
        {
            long id = H5F.create(filename, H5F.ACC_TRUNC);
            if (id > 0)
            {
                H5F.close(id);
                Hdf5File dataStream = new Hdf5File();
                dataStream.Open(filename, enFileOpenAccess.ReadWrite);
                fileID.Write(dataStream);
                return dataStream;
            }
            else
            {
                throw new Exception("Error creating file " + filename);
            }
        }

        #region Constructor

        public Hdf5File()
        {
            BranelorID = new Identifier();
        }

        #endregion Constructor

        public Identifier Open(string filename, enFileOpenAccess access)
        {
            if (!File.Exists(filename))
            {
                throw new Hdf5FileNotFoundException();
            }

            // The access list sets the external-link file cache size to 2 and is released once the
            // file is open.
            long fapl = H5P.create(H5P.FILE_ACCESS);
            H5P.set_elink_file_cache_size(fapl, 2);
            // The enum values 0 and 1 match HDF5's read-only and read-write flags, so the cast
            // passes them straight through.
            this.Id = H5F.open(filename, (uint)access, fapl);
            H5P.close(fapl);

            if (this.Id > 0)
            {
                this.FileName = filename;
                this.FileId = Id;
                // Hdf5Path turns "." into the root path "/".
                this.Path = new Hdf5Path(".");
                this.Groups = new Hdf5Groups(this);
                this.Datasets = new Hdf5Datasets(this);
                this.Attributes = new Hdf5Attributes(this);
                AttributeHelper.LoadAttributes(Attributes);

                if (HasBranelorIdentifier())
                {
                    BranelorID.Read(this);
                }
            }
            else
            {
                throw new Hdf5UnknownException();
            }

            // Returns the identifier read from the file, or the default one when the file carries
            // none.
            return BranelorID;
        }

        /// <summary>
        /// Reloads the root attributes and fills the group tree from the file; throws when no file
        /// is open.
        /// </summary>
        public void LoadHdf5Objects()
        {
            if (FileId > 0)
            {
                AttributeHelper.LoadAttributes(this.Attributes);
                GroupHelper.PopulateChildrenObjects(this.Id, this);
            }
            else
            {
                throw new Hdf5UnknownException();
            }
        }

        /// <summary>
        /// When more than the file itself is open, closes the remaining objects in the file:
        /// datatypes first, then attributes, datasets and groups. It then clears the external-link
        /// cache, closes every file handle the library reports for this file, and marks the object
        /// closed with Id 0. A second call returns at once.
        /// </summary>
        public void Close()
        {
            if (Id == 0)
            {
                return;
            }

            if (H5F.get_obj_count(Id, H5F.OBJ_ALL) > 1)
            {
                nint typeCount = H5F.get_obj_count(Id, H5F.OBJ_DATATYPE);

                if (typeCount > 0)
                {
                    long[] oidList = GetObjectIds(H5F.OBJ_DATATYPE, typeCount);

                    foreach (long oid in oidList)
                    {
                        H5T.close(oid);
                    }
                }

                nint attributeCount = H5F.get_obj_count(Id, H5F.OBJ_ATTR);

                if (attributeCount > 0)
                {
                    long[] oidList = GetObjectIds(H5F.OBJ_ATTR, attributeCount);

                    foreach (long oid in oidList)
                    {
                        H5A.close(oid);
                    }
                }

                nint datasetCount = H5F.get_obj_count(Id, H5F.OBJ_DATASET);

                if (datasetCount > 0)
                {
                    long[] oidList = GetObjectIds(H5F.OBJ_DATASET, datasetCount);

                    foreach (long oid in oidList)
                    {
                        H5D.close(oid);
                    }
                }

                nint groupCount = H5F.get_obj_count(Id, H5F.OBJ_GROUP);

                if (groupCount > 0)
                {
                    long[] oidList = GetObjectIds(H5F.OBJ_GROUP, groupCount);

                    foreach (long oid in oidList)
                    {
                        H5G.close(oid);
                    }
                }
            }

            H5F.clear_elink_file_cache(Id);
            nint fileCount = H5F.get_obj_count(Id, H5F.OBJ_FILE);

            if (fileCount > 0)
            {
                long[] oidList = GetObjectIds(H5F.OBJ_FILE, fileCount);

                foreach (long oid in oidList)
                {
                    H5F.close(oid);
                }
            }

            this.Id = 0;
        }

        /// <summary>
        /// Fills a pinned array with up to count ids of the requested kinds; the pin is released
        /// even if the call throws.
        /// </summary>
        private long[] GetObjectIds(uint types, nint count)
        {
            long[] oidList = new long[(int)count];
            GCHandle handle = GCHandle.Alloc(oidList, GCHandleType.Pinned);
            try
            {
                H5F.get_obj_ids(Id, types, count, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
            return oidList;
        }

        public void Dispose()
        {
            if (this.Id != 0)
            {
                Close();
            }
        }
    }
}
