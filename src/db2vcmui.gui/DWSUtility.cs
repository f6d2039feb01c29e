using System.Data;
using System.IO;

namespace IBM.Data.Tools.db2vcmui.gui
{
    public static class DWSUtility
    {
        /// <summary>
        /// A data web service's definition as SYSWS.DTWSPRJ95 keeps it in SVCINFO (see
        /// ReadBinary(Stream)), from the file its callers write for it alone: the file is removed
        /// once read.
        /// </summary>
        public static DataSet ReadBinary(string path)
        {
            using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.DeleteOnClose))
                return ReadBinary(file);
        }

        /// <summary>
        /// A data web service's definition in the form SVCINFO keeps it (the data set written
        /// with its schema): its operations (name, statement, parameters) and its locations
        /// (service, WSDL location, endpoint, server).
        /// </summary>
        public static DataSet ReadBinary(Stream definition)
        {
            DataSet read = new DataSet();
            read.ReadXml(definition, XmlReadMode.ReadSchema);
            return read;
        }
    }
}
