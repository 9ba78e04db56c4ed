using System.ServiceModel;
using System.ServiceModel.Web;
using System.Xml;

namespace LandaLixService
{
	/// <summary>
	/// Operations carry WebGet routes only on the implementing class.
	/// </summary>
	[ServiceContract]
	public interface ILandaLixService
	{
		[OperationContract]
		XmlElement GetWallSettings(string clientId);

		[OperationContract]
		XmlElement GetAllLayers(string clientId);

	}
}
