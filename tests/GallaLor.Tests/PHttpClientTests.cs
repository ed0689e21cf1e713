/*
 * Exercises the shared PHttpClient.Instance against the local web service from Support.cs,
 * covering JSON, XML, multipart POST, byte download, remote-document and status-check requests,
 * and the alerts the client publishes through MessagingCenter when a call fails. Tests that need
 * other content swap a data file with Server.Data inside a using block, so the earlier content is
 * put back when the block ends. Posted fields are checked by parsing the last line of the
 * service's request log as a JSON object. Tests run one at a time because the assembly turns off
 * parallelization, and the singleton client, the shared data folder and the static subscriptions
 * all depend on that.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GallaLor.Models;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace GallaLor.Tests
{
	public class PHttpClientTests
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so this runs before each one; Start returns
		/// early while a service is already running, so only the first call copies the data and
		/// picks a port.
		/// </summary>
		public PHttpClientTests()
		{
			Server.Start();
		}

		/// <summary>
		/// Collects the names of the service-failure and no-connection alerts in the order the
		/// client sends them. A fresh subscriber object is handed back through the out parameter,
		/// and the caller must unsubscribe both messages with it, or later tests would keep adding
		/// to a stale list.
		/// </summary>
		static List<string> Messages(out object subscriber)
		{
			var seen = new List<string>();
			subscriber = new object();
			// Each handler ignores the sender and records only which message arrived.
			MessagingCenter.Subscribe<PHttpClient>(subscriber, LPMessages.ALERT_SERVIZI_KO, _ => seen.Add(LPMessages.ALERT_SERVIZI_KO));
			MessagingCenter.Subscribe<PHttpClient>(subscriber, LPMessages.NO_CONNESSIONE, _ => seen.Add(LPMessages.NO_CONNESSIONE));
			return seen;
		}

		[Fact]
		public async Task JsonGetReadsTheCarsWithTheirAddresses()
		{
			// The served data holds four cars, and the first Url is expected to be URL_PROD_SITE
			// plus the car's path, so the client must hand back absolute addresses.
			var response = await PHttpClient.Instance.GetRequestAsync<List<CarItem>>(ConfigProperties.Draralin_Vetrina, null);

			Assert.Equal(GenericResponse.StatusCode.OK, response.Status);
			var cars = (List<CarItem>)response.data;
			Assert.Equal(4, cars.Count);
			Assert.Equal(ConfigProperties.URL_PROD_SITE + "/auto/1.html", cars[0].Url);
		}

		[Fact]
		public async Task XmlGetReadsTheRootElement()
		{
			using (Server.Data("stato.xml", "<stato><CODE>0</CODE><TEXT>attivo</TEXT></stato>")) {
				// The third argument names the root element to read; the padded value " a b " goes
				// in as a query parameter, and the request must still succeed.
				var response = await PHttpClient.Instance.GetRequestAsyncXml<ConfigModel.STATUS>("stato.xml", new Dictionary<string, string> { ["q"] = " a b " }, "stato");

				Assert.Equal(GenericResponse.StatusCode.OK, response.Status);
				Assert.Equal("attivo", ((ConfigModel.STATUS)response.data).TEXT);
			}
		}

		[Fact]
		public async Task MultipartPostReachesTheServer()
		{
			// Eight fields, one of them a single space; the test compares the service's log with
			// this exact dictionary, so no field may be trimmed, dropped or renamed on the way.
			var fields = new Dictionary<string, string> { ["i"] = "http://auto/9", ["n"] = "Anna", ["c"] = "Neri", ["e"] = "anna@example.com", ["t"] = "3331234567", ["k"] = "iddevice", ["d"] = "AN", ["o"] = " " };

			var response = await PHttpClient.Instance.PostRequestAsync<VetrinaRichiediResponseModel>(ConfigProperties.Draralin_RichiediInfo, fields, ConfigProperties.NO_AUTH);

			Assert.Equal(string.Empty, ((VetrinaRichiediResponseModel)response.data).ErrCode);
			// Requests() reads the service's log file, and the last line is the JSON it wrote for
			// this post.
			var seen = JObject.Parse(Server.Requests().Last());
			Assert.Equal(fields, seen.Properties().ToDictionary(p => p.Name, p => (string)p.Value));
		}

		[Fact]
		public async Task MultipartPostWithoutRequiredFieldsGetsTheErrorCode()
		{
			// With only one field sent, the service answers ERR001, and the client still has to
			// deserialize that reply into the model rather than treat it as a failure.
			var response = await PHttpClient.Instance.PostRequestAsync<VetrinaRichiediResponseModel>(ConfigProperties.Draralin_RichiediInfo, new Dictionary<string, string> { ["n"] = "Anna" }, ConfigProperties.NO_AUTH);

			Assert.Equal("ERR001", ((VetrinaRichiediResponseModel)response.data).ErrCode);
		}

		[Fact]
		public async Task ByteDownloadGivesTheFileBytes()
		{
			var bytes = new byte[] { 0x25, 0x50, 0x44, 0x46, 0, 255, 7 };
			// Written straight into the data folder rather than through Server.Data, so the file
			// stays for the rest of the run; the bytes include 0 and 255, so any text decoding
			// along the way would change them.
			File.WriteAllBytes(Path.Combine(Server.DataDir, "libretto.pdf"), bytes);

			var response = await PHttpClient.Instance.GetByteArrayAsync("libretto.pdf");

			Assert.Equal(GenericResponse.StatusCode.OK, response.Status);
			Assert.Equal(bytes, (byte[])response.data);
		}

		[Fact]
		public async Task RemoteDocumentGivesItsPdfLink()
		{
			using (Server.Data("documento.html", "<p><a href='uno.PDF'>uno</a> <a href='doc/Libretto.PDF'>libretto</a></p>")) {
				// With isRemoteDoc set, the client returns a PDF link from the page instead of the
				// page itself; the page holds two upper-case .PDF links, and the second one,
				// doc/Libretto.PDF, is expected.
				var response = await PHttpClient.Instance.GetRequestAsync<string>("documento.html", null, isRemoteDoc: true);

				Assert.Equal("doc/Libretto.PDF", response.data);
			}
		}

		[Fact]
		public async Task StatusCheckIsTrueOnlyForAnAnsweringAddress()
		{
			// garanzia.html exists in the data folder and mancante.html does not, so the check is
			// true only when the address answers with success.
			Assert.True(await PHttpClient.Instance.CheckRemoteStatusOk("garanzia.html"));
			Assert.False(await PHttpClient.Instance.CheckRemoteStatusOk("mancante.html"));
		}

		[Fact]
		public async Task ErrorStatusSendsTheServiceAlert()
		{
			var seen = Messages(out var subscriber);

			// An unknown path gives INTERNAL_ERROR and exactly one ALERT_SERVIZI_KO, with no
			// NO_CONNESSIONE.
			var response = await PHttpClient.Instance.GetRequestAsync<List<CarItem>>("mancante", null);

			Assert.Equal(GenericResponse.StatusCode.INTERNAL_ERROR, response.Status);
			Assert.Equal(new[] { LPMessages.ALERT_SERVIZI_KO }, seen);
			MessagingCenter.Unsubscribe<PHttpClient>(subscriber, LPMessages.ALERT_SERVIZI_KO);
			MessagingCenter.Unsubscribe<PHttpClient>(subscriber, LPMessages.NO_CONNESSIONE);
		}

		[Fact]
		public async Task EmptyObjectOrRefusedConnectionSendTheServiceAlert()
		{
			var seen = Messages(out var subscriber);

			// Three failures in a row, each expected to send one ALERT_SERVIZI_KO: an empty JSON
			// object where a model is wanted, a refused connection, and a JSON array where an
			// object is wanted.
			using (Server.Data("vuoto.json", " { } ")) {
				var empty = await PHttpClient.Instance.GetRequestAsync<ConfigModel.RootObject>("vuoto", null);
				Assert.Equal(GenericResponse.StatusCode.INTERNAL_ERROR, empty.Status);
			}
			// Nothing listens on loopback port 1, so the connection is refused; the data comes
			// back null, and this still counts as a service alert, not NO_CONNESSIONE.
			var refused = await PHttpClient.Instance.PostRequestAsync<VetrinaRichiediResponseModel>("http://127.0.0.1:1/richiediInfo", null, ConfigProperties.NO_AUTH);
			Assert.Null(refused.data);
			using (Server.Data("esito.json", "[\"KO\"]")) {
				var notTheModel = await PHttpClient.Instance.PostRequestAsync<VetrinaRichiediResponseModel>("esito", null, ConfigProperties.NO_AUTH);
				Assert.Equal(GenericResponse.StatusCode.INTERNAL_ERROR, notTheModel.Status);
			}

			Assert.Equal(new[] { LPMessages.ALERT_SERVIZI_KO, LPMessages.ALERT_SERVIZI_KO, LPMessages.ALERT_SERVIZI_KO }, seen);
			MessagingCenter.Unsubscribe<PHttpClient>(subscriber, LPMessages.ALERT_SERVIZI_KO);
			MessagingCenter.Unsubscribe<PHttpClient>(subscriber, LPMessages.NO_CONNESSIONE);
		}

		[Fact]
		public void ErrorMessageGivesTheCodesTextOrTheGenericOne()
		{
			// An exact known code gives its own resource text, while a lower-case code or a code
			// with no resource falls back to ERRGENERICO, so the lookup is case-sensitive. The
			// NotEqual check makes sure the fallback assertions could actually fail.
			Assert.Equal(Resx.AppResources.ERR005, BaseResponseModel.ErrorMessage("ERR005"));
			Assert.NotEqual(Resx.AppResources.ERRGENERICO, Resx.AppResources.ERR005);
			Assert.Equal(Resx.AppResources.ERRGENERICO, BaseResponseModel.ErrorMessage("err005"));
			Assert.Equal(Resx.AppResources.ERRGENERICO, BaseResponseModel.ErrorMessage("ERR011"));
		}

		[Fact]
		public async Task CustomerPostGivesTheModelOrNothing()
		{
			var fields = new Dictionary<string, string> { ["n"] = "Anna", ["c"] = "Neri", ["e"] = "anna@example.com", ["t"] = "333" };

			// PostCustomerRequestAsync returns the model itself rather than a GenericResponse, and
			// a reply holding only Result KO gives null.
			var answer = await PHttpClient.Instance.PostCustomerRequestAsync<VetrinaRichiediResponseModel>(ConfigProperties.Draralin_RichiediInfo, fields);
			Assert.Equal(string.Empty, answer.ErrCode);
			using (Server.Data("esito.json", "{\"Result\":\"KO\"}"))
				Assert.Null(await PHttpClient.Instance.PostCustomerRequestAsync<VetrinaRichiediResponseModel>("esito", fields));
		}
	}
}
