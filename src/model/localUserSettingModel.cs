/*
 * Keeps the user's machine identity and app values, including the stored sign-in token, and moves
 * them between memory and a UTF-8 XML file at Constants.LocalUserSettingPath. Loading replaces the
 * shared Constants.localUserSetting with a fresh object. Saving always writes that shared object,
 * not the instance the method is called on, and overwrites the whole file.
 */
using SolriVia.common;
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace SolriVia.model
{
    [XmlRoot("localUserSetting")]
    public class LocalUserSettingModel
    {
        public class UserProfile
        {
            /// <summary>
            /// These defaults are read from the environment whenever an instance is built. During
            /// deserialization, values present in the XML then replace them.
            /// </summary>
            public string userName { get; set; } = Environment.UserName;
            public string machineName { get; set; } = Environment.MachineName;
            public string hostName { get; set; } = Environment.UserDomainName;
            public string hostName_Dns { get; set; } = System.Net.Dns.GetHostName();
        }

        public class AppSetting
        {
            public string userId { get; set; } = "";
            public string tenantId { get; set; } = "";
            public string departmentName { get; set; } = "";
            public string accessToken { get; set; } = "";
        }

        public UserProfile userProfile { get; set; } = new UserProfile();
        public AppSetting appSettings { get; set; } = new AppSetting();

        public void setLocalUserSetting()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(LocalUserSettingModel));

            using (StreamReader sr = new StreamReader(Constants.LocalUserSettingPath, Encoding.UTF8))
            {
                // The shared reference is swapped for a new object, so code still holding the old
                // instance keeps stale values.
                LocalUserSettingModel info = (LocalUserSettingModel)serializer.Deserialize(sr);
                Constants.localUserSetting = info;
            }
        }
        public void updLocalUserSetting()
        {
            // localUserSetingファイルにloacUserSettingのxmlを書き込む
            XmlSerializer serializer = new XmlSerializer(typeof(LocalUserSettingModel));
            // Passing false truncates any existing file rather than appending to it.
            StreamWriter sw = new StreamWriter(Constants.LocalUserSettingPath, false, Encoding.UTF8);
            serializer.Serialize(sw, Constants.localUserSetting);
            sw.Flush();
            sw.Close();
        }
    }
}
