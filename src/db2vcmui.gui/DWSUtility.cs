using System.Data;

namespace IBM.Data.Tools.db2vcmui.gui
{
    public static class DWSUtility
    {
        /// <summary>
        /// A data web service's definition as SYSWS.DTWSPRJ95 keeps it in SVCINFO (the data set
        /// written with its schema): its operations (name, statement, parameters) and its
        /// locations (service, WSDL location, endpoint, server).
        /// </summary>
        public static DataSet ReadBinary(string path)
        {
            DataSet definition = new DataSet();
            definition.ReadXml(path, XmlReadMode.ReadSchema);
            return definition;
        }
    }
}
