/*
 * Declares the two HTTP GET operations the host exposes, each returning an XML element unwrapped
 * in the response body.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Xml;

namespace LandaLixService
{
	/// <summary>
	/// Operations carry their WebGet routes here, on the contract.
	/// </summary>
	[ServiceContract]
	public interface ILandaLixService
	{
		/// <summary>
		/// The path segment literally reads clientId= followed by the value, so a request to
		/// GetWallSettings/clientId=abc binds abc to clientId.
		/// </summary>
		[OperationContract]
		[WebGet(
			BodyStyle = WebMessageBodyStyle.Bare,
			ResponseFormat = WebMessageFormat.Xml,
			UriTemplate = "GetWallSettings/clientId={clientId}")]
		XmlElement GetWallSettings(string clientId);

		[OperationContract]
		[WebGet(
			BodyStyle = WebMessageBodyStyle.Bare,
			ResponseFormat = WebMessageFormat.Xml,
            UriTemplate = "GetAllLayers/clientId={clientId}")]
		XmlElement GetAllLayers(string clientId);

	}
}
