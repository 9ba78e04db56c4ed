/*
 * Answers the contract's GET requests from settings the constructor copies out of Configurator.
 * Each operation builds an XML fragment and wraps it in a response root through GetXmlResponse. On
 * any exception, it returns the escaped error message in the same wrapper instead of faulting.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Xml;
using System.IO;
using System.Security;


namespace LandaLixService
{
	[ServiceBehavior]
	public class LandaLixService : ILandaLixService
	{
		public int HDMICount { private set; get; }
		public string WallIP { private set; get; }
		public string PortNumber { private set; get; }
		public int CBDCardIndex { private set; get; }

		public LandaLixService()
		{
			// If loading fails the properties keep their defaults, so GetWallSettings reports 0
			// for both counts and empty ip and port elements.
			if (Configurator.LoadConfiguration(Configurator.ConfigFileName))
			{
				HDMICount = Configurator.ConfigurationData.InputsCount;
				WallIP = Configurator.ConfigurationData.NetIP;
				PortNumber = Configurator.ConfigurationData.NetPort;
				CBDCardIndex = Configurator.ConfigurationData.CBDCardIndex;
			}
		}

		private XmlElement GetXmlResponse(string data)
		{
			XmlDocument doc = new XmlDocument();
			// The added root lets several sibling elements parse as one document, and a fragment
			// that is not well-formed makes Load throw.
			doc.Load(new StringReader(string.Format("<response>{0}</response>", data)));
			return doc.DocumentElement;
		}

		[OperationBehavior]
		public XmlElement GetWallSettings(string clientId)
		{
			try
			{
				return GetXmlResponse(string.Format(@"<hdmi>{0}</hdmi><ip>{1}</ip><port>{2}</port><cbdcardindex>{3}</cbdcardindex>",
					HDMICount.ToString(), WallIP, PortNumber, CBDCardIndex.ToString()));
			}
			catch (Exception exp)
			{
				// Escaping keeps characters like < or & in the message from making the wrapper
				// itself unparsable.
				return GetXmlResponse(SecurityElement.Escape(exp.Message));
			}
		}

		[OperationBehavior]
		public XmlElement GetAllLayers(string clientId)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				// The name is resolved inside the application-data folder; if configuration never
				// loaded, ConfigurationData is null and that exception becomes the error response.
				doc.Load(Path.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
					Configurator.ConfigurationData.LayoutsFileName));
				return GetXmlResponse(doc.DocumentElement.OuterXml);
			}
			catch (Exception exp)
			{
				return GetXmlResponse(SecurityElement.Escape(exp.Message));
			}
		}
	}
}
