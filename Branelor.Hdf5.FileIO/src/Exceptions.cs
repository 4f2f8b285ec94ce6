namespace Branelor.Hdf5.FileIO {
using System;
using System.IO;

    /// <summary>Branelor.Hdf5.FileIO.Hdf5MissingIdentifierException class.
    /// 
    /// </summary>
    public class Hdf5MissingIdentifierException : Exception {

        /// <summary>Initializes a new instance of the <see cref="Hdf5MissingIdentifierException"/> class.
        /// 
        /// </summary>
        /// <param name="message">The message.</param>
        public Hdf5MissingIdentifierException(string message) : base(message) { }
    } // class

    /// <summary>
    /// Branelor.Hdf5.FileIO.Hdf5AttributeAlreadyExistException class.
    /// 
    /// </summary>
    public class Hdf5AttributeAlreadyExistException : Exception
    {
        public Hdf5AttributeAlreadyExistException()
        {

        }
    }

        /// <summary>
    /// Branelor.Hdf5.FileIO.Hdf5FileExistsException class.
    /// 
    /// </summary>
    public class Hdf5FileExistsException : Exception {}

    /// <summary>
    /// Branelor.Hdf5.FileIO.Hdf5FileNotFoundException class.
    /// 
    /// </summary>
    public class Hdf5FileNotFoundException : FileNotFoundException { }


    /// <summary>
    /// Branelor.Hdf5.FileIO.Hdf5TypeMismatchException class.
    /// 
    /// </summary>
    public class Hdf5TypeMismatchException : Exception {

        public Hdf5TypeMismatchException() { }
    } // class

    /// <summary>
    /// Branelor.Hdf5.FileIO.Hdf5UnknownDataTypeException class.
    /// 
    /// </summary>
    public class Hdf5UnknownDataTypeException : Exception { }

    /// <summary>
    /// Branelor.Hdf5.FileIO.Hdf5UnknownException class.
    /// 
    /// </summary>
    public class Hdf5UnknownException : Exception { }

    /// <summary>
    /// Branelor.Hdf5.FileIO.Hdf5UnsupportedDataTypeException class.
    /// 
    /// </summary>
    public class Hdf5UnsupportedDataTypeException : Exception { }

    /// <summary>
    /// Branelor.Hdf5.FileIO.Hdf5LinkCreationFailedException class.
    /// 
    /// </summary>
    public class Hdf5LinkCreationFailedException : Exception {

    }

    /// <summary>
    /// Branelor.Hdf5.FileIO.Hdf5LinkAccessException class.
    /// 
    /// </summary>
    public class Hdf5LinkAccessException : Exception
    {
        public Hdf5LinkAccessException(string message) : base(message) {  }
    }


} // namespace
