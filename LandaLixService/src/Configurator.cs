/*
 * Loads the service's settings from config.xml in the application-data folder into one static
 * Configuration shared by all callers. LoadConfiguration must return true before ConfigurationData
 * can be relied on.
 */
using System;
using System.IO;
using System.Xml.Serialization;


namespace LandaLixService
{
	public class Configurator
	{
		public static readonly string ConfigFileName = Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"config.xml");

		public static Configuration ConfigurationData { get; set; }

		public static bool LoadConfiguration(string configFileName)
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(Configuration));

				using (FileStream stream = new FileStream(configFileName, FileMode.Open, FileAccess.Read))
				{
					ConfigurationData = (Configuration)serializer.Deserialize(stream);
				}

				// A null deserialization result is replaced with defaults, so later reads get
				// zeros and nulls rather than an exception.
				if (ConfigurationData == null)
					ConfigurationData = new Configuration();

				return true;
			}
			catch (Exception) { }

			return false;
		}
	}
}
