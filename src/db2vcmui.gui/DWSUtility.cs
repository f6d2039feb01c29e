using System.Data;
using System.IO;

namespace IBM.Data.Tools.db2vcmui.gui
{
    public static class DWSUtility
    {
        /// <summary>
        /// A data web service's definition as SYSWS.DTWSPRJ95 keeps it in SVCINFO (the data set
        /// written with its schema): its operations (name, statement, parameters) and its
        /// locations (service, WSDL location, endpoint, server). The file is the one its callers
        /// write for it alone, and it is removed once read.
        /// </summary>
        public static DataSet ReadBinary(string path)
        {
            DataSet definition = new DataSet();
            using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.DeleteOnClose))
                definition.ReadXml(file, XmlReadMode.ReadSchema);
            return definition;
        }
    }
}
