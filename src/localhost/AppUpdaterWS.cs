/*
 * SOAP client for the update check. CheckForUpdate sends the product name and version as a wrapped
 * document-literal request and splits the reply into a flag and an update URL. Url starts at a
 * localhost address and, being a public property, can be set before a call.
 */
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace ASPNETVersionSwitcher.localhost
{
	/// <summary>
	/// Proxy of the web reference "localhost" for the update web service AppUpdaterWS.asmx.
	/// </summary>
	[WebServiceBinding(Name="AppUpdaterWSSoap", Namespace="http://tempuri.org/")]
	public class AppUpdaterWS : SoapHttpClientProtocol
	{
		public AppUpdaterWS()
		{
			this.Url = "http://localhost/AppUpdater/AppUpdaterWS.asmx";
		}

		[SoapDocumentMethod("http://tempuri.org/CheckForUpdate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public bool CheckForUpdate(string productName, string version, out string updateUrl)
		{
			// Invoke returns the return value first and any out parameters after it, so index 1 is
			// updateUrl. A SOAP fault raises an exception here instead of returning.
			object[] results = this.Invoke("CheckForUpdate", new object[] {productName, version});
			updateUrl = (string)results[1];
			return (bool)results[0];
		}
	}
}
