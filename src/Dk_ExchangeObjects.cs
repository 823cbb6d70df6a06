using System.Xml.Linq;

namespace Dk_ExchangeObjects
{
    public class Dk_ExchangeObjects
    {
        /// <summary>
        /// The backup's record of one folder, kept in its .DK_ExchSyncData file as
        /// &lt;FolderData&gt;&lt;DataFullName&gt;...&lt;/DataFullName&gt;&lt;/FolderData&gt;.
        /// </summary>
        public class FolderData
        {
            string fileName = string.Empty;

            public string DataFullName = string.Empty;

            public FolderData(string FileName)
            {
                fileName = FileName;
            }

            public void Desrialize()
            {
                DataFullName = (string)XElement.Load(fileName).Element("DataFullName");
            }
        }
    }
}
