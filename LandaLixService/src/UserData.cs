/*
 * Defines the shapes XmlSerializer maps the configuration file onto. Configuration is the root,
 * holding users, tasks with begin and end times, and screen resolutions as wrapped lists alongside
 * scalar settings. Each type keeps a public parameterless constructor because XmlSerializer needs
 * one to create instances while reading.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace LandaLixService
{

	public class UserData
	{
		public string Name { get; set; }
		public string Passsword { get; set; }

		public UserData() { }

		public UserData(string name, string password)
		{
			Name = name;
			Passsword = password;
		}

		/// <summary>
		/// Hashes the ASCII bytes of s and returns the 16-byte MD5 digest; characters outside ASCII
		/// become '?' first, so different non-ASCII strings can hash alike.
		/// </summary>
		public static byte[] GetMD5(string s)
		{
			var md5 = System.Security.Cryptography.MD5.Create();
			return md5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(s));
		}
	}


	public class TaskData
	{
		public string Name { get; set; }
		public string LayoutName { get; set; }
		public DateTime BeginTime { get; set; }
		public DateTime EndTime { get; set; }

		public TaskData() { }

		public TaskData(string name, string layoutName, DateTime beginTime, DateTime endTime)
		{
			Name = name;
			LayoutName = layoutName;
			BeginTime = beginTime;
			EndTime = endTime;
		}

	}

	public class ResolutionData
	{
		public int Width { get; set; }
		public int Height { get; set; }

		/// <summary>
		/// Serialized as a Default attribute on the Resolution element rather than a child element,
		/// e.g. &lt;Resolution Default="true"&gt;.
		/// </summary>
		[XmlAttribute("Default")]
		public bool IsDefault { get; set; }

		public ResolutionData() { }
	}


	public class Configuration
	{
		public int InputsCount { get; set; }
		public string SerialPortName { get; set; }
		public string SerialPortRate { get; set; }
		public string ServiceProcessName { get; set; }
		/// <summary>
		/// Written as a Users element holding one User element per entry; Tasks and Resolutions
		/// below follow the same pattern.
		/// </summary>
		[XmlArray("Users")]
		[XmlArrayItem("User")]
		public List<UserData> Users;
		[XmlArray("Tasks")]
		[XmlArrayItem("Task")]
		public List<TaskData> Tasks;
		[XmlArray("Resolutions")]
		[XmlArrayItem("Resolution")]
		public List<ResolutionData> Resolutions;
		public string ServicePath { get; set; }
		public string NetIP { get; set; }
		public string NetPort { get; set; }
		public int NetDelay { get; set; }
		public int ScreenWidth { get; set; }
		public int ScreenHeight { get; set; }
		public int RowsCount { get; set; }
		public int ColumnsCount { get; set; }
		public bool CBDModeActive { get; set; }
		public int CBDCardsCount { get; set; }
		public int CBDCardIndex { get; set; }
		public int CBDInputIndex { get; set; }
		public string LayoutsFileName { get; set; }
	}
}
