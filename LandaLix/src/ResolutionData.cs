/*
 * Width and height pair serialized to XML, with IsDefault written as a "Default" attribute.
 */
using System.Xml.Serialization;

namespace LandaLix
{
	public class ResolutionData
	{
		public int Width { get; set; }
		public int Height { get; set; }

		[XmlAttribute("Default")]
		public bool IsDefault { get; set; }
	}
}
