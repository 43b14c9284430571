/*
 * Saves and loads the device ID as a one-field XML document at OnlineDefinitions.SAVE_FILE. Both
 * methods swallow every exception: ReadXml then returns null and WriteXml returns quietly. A
 * missing or failed save therefore makes the next Connect register a new ID.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.IO;

namespace Online
{
	public static class Settings
	{
		public class SaveData
		{
			public string deviceID;
		}

		internal static SaveData ReadXml()
		{
			SaveData save_data = null;
			try
			{
				XmlSerializer ser = new XmlSerializer(typeof(SaveData));
				XmlReaderSettings settings = new XmlReaderSettings();
				using (XmlReader reader = XmlReader.Create(OnlineDefinitions.SAVE_FILE, settings))
				{
					save_data = (SaveData)ser.Deserialize(reader);
				}
			}
			catch 
            { 
            }
	
			return save_data;

		}
		internal static void WriteXml(string deviceID)
		{
			SaveData save_data = new SaveData();
			save_data.deviceID = deviceID;

			try
			{
				XmlSerializer ser = new XmlSerializer(typeof(SaveData));
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Indent = true;
				settings.IndentChars = "\t";
				settings.NewLineOnAttributes = true;
				using (XmlWriter writer = XmlWriter.Create(OnlineDefinitions.SAVE_FILE, settings))
				{
					ser.Serialize(writer, save_data);
				}
			}
			catch 
            {
            }

		}
	}
}
