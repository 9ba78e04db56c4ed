/*
 * Loads and saves the program's settings as XML through XmlSerializer, keeping them in the static
 * ConfigurationData that the rest of the program reads and changes in place. The default file is
 * config.xml in the user's roaming application data folder. Load and save both report failure by
 * returning false and never throw.
 */
using System;
using System.IO;
using LandaLix.Models;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace LandaLix
{
	/// <summary>
	/// Serialized shape of config.xml. The list fields are written inside the named wrapper
	/// elements. The Default values seed new connections, and InputsCount, NetIP, NetPort and
	/// CBDCardIndex are overwritten from the active wall when layouts are saved.
	/// </summary>
	public class Configuration
	{
		[XmlArray("Walls")]
		[XmlArrayItem("Wall")]
		public List<WallConnectionData> WallConnections;

		[XmlArray("Users")]
		[XmlArrayItem("User")]
		public List<UserData> Users;

		[XmlArray("Tasks")]
		[XmlArrayItem("Task")]
		public List<TaskData> Tasks;
		
		[XmlArray("Resolutions")]
		[XmlArrayItem("Resolution")]
		public List<ResolutionData> Resolutions;

		public string ServiceProcessName { get; set; }
		public string ServicePath { get; set; }

		public int ScreenWidth { get; set; }
		public int ScreenHeight { get; set; }

		public int DefaultCBDCardsCount { get; set; }
		public int DefaultInputsCount { get; set; }
		public int DefaultColumnsCount { get; set; }
		public int DefaultRowsCount { get; set; }
		
		public int NetDelay { get; set; }
		
		public string DefaultComName { get; set; }
		public int DefaultComRate { get; set; }
		public string DefaultNetIP { get; set; }
		public int DefaultNetPort { get; set; }
		
		public string LayoutsFileName { get; set; }

		public int InputsCount { get; set; }
		public string NetIP { get; set; }
		public int NetPort { get; set; }
		public int CBDCardIndex { get; set; }
	}

	public class Configurator
	{
		public static readonly string ConfigFileName = 
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "config.xml");

		public static Configuration ConfigurationData { get; set; }

		/// <summary>
		/// If opening or deserializing throws, false is returned and ConfigurationData keeps
		/// whatever it held before, which on a first load is null.
		/// </summary>
		public static bool LoadConfiguration(string configFileName)
		{
			try
			{
				var serializer = new XmlSerializer(typeof(Configuration));

				using (var stream = new FileStream(configFileName, FileMode.Open, FileAccess.Read))
				{
					ConfigurationData = (Configuration)serializer.Deserialize(stream);
				}

				// Replaces a null result with an empty Configuration, so a successful load always
				// leaves a non-null object.
				if (ConfigurationData == null)
				{
					ConfigurationData = new Configuration();
				}

				return true;
			}
			catch (Exception)
			{
			}

		    return false;
		}

		public static bool SaveConfiguration(string configFileName)
		{
		    try
		    {
		        var serializer = new XmlSerializer(typeof(Configuration));

		        // FileMode.Create replaces any existing file. A serializer failure can therefore
		        // leave it truncated, and the method then returns false.
		        using (var stream = new FileStream(configFileName, FileMode.Create, FileAccess.Write))
		        {
		            serializer.Serialize(stream, ConfigurationData);
		        }

		        return true;
		    }
		    catch (Exception)
		    {
		    }

		    return false;
		}
	}
}
