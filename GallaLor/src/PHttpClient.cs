/*
 * Wraps one shared HttpClient for calls to the configured site, turning each GET, POST or byte
 * download into a GenericResponse whose Status and data callers inspect. Every request method
 * first sets or removes the Basic Authorization header on the shared client and then sends.
 * Transport failures, non-success codes and bodies that IsResponseContentInvalid rejects are
 * reported through MessagingCenter as ALERT_SERVIZI_KO, or as NO_CONNESSIONE when the exception
 * message equals ConfigProperties.TASK_CANCELLED. Query strings and multipart bodies are built
 * from the same string dictionaries.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Xamarin.Forms;

namespace GallaLor
{
	/// <summary>
	/// Reached only through Instance, because the constructor is private.
	/// </summary>
	public class PHttpClient
	{
		/// <summary>
		/// Holds the headers shared by every call, so the Authorization header set by one method
		/// stays in place until the next call sets or removes it.
		/// </summary>
		private HttpClient client;
		private static PHttpClient instance;

		private PHttpClient()
		{
			client = new HttpClient();
			client.Timeout = TimeSpan.FromMilliseconds(30000);
			// Relative service paths resolve against this base; outside production a trailing
			// slash is appended to the same site URL.
			client.BaseAddress = new Uri(ConfigProperties.Produzione ? ConfigProperties.URL_PROD_SITE : (ConfigProperties.URL_PROD_SITE + "/"));
		}


		/// <summary>
		/// Creates the instance lazily on first access and hands back that same object afterwards.
		/// </summary>
		public static PHttpClient Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new PHttpClient();
				}

				return instance;
			}
		}

		/// <summary>
		/// A client assigned here replaces the one built in the constructor, along with its timeout
		/// and base address.
		/// </summary>
		public HttpClient Client
		{
			get { return client; }
			set { client = value; }
		}

		/// <summary>
		/// Deserializes the JSON body into T, or with isRemoteDoc returns a PDF link taken from the
		/// body as a string; on any failure data is left unset.
		/// </summary>
		public async Task<GenericResponse> GetRequestAsync<T>(string servicePath, Dictionary<string,string> parameters, bool isRemoteDoc = false, bool requiredAuth = false)
		{
			GenericResponse response = new GenericResponse();
			string contentString = string.Empty;
			if (parameters == null)
			{
				parameters = new Dictionary<string, string>();
			}


			// When the flag equals NO_AUTH the header is dropped; any other value sends the
			// session's Basic token.
			if (requiredAuth == ConfigProperties.NO_AUTH)
			{
				client.DefaultRequestHeaders.Remove("Authorization");
			}
			else
			{
				this.client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", SessionObject.Instance.BasicToken);
			}


			try
			{
				// ToQueryString returns an empty string for an empty dictionary, so servicePath is
				// sent unchanged in that case.
				HttpResponseMessage responseM = await this.client.GetAsync(servicePath + ToQueryString(parameters, true));


				if (responseM.IsSuccessStatusCode)
				{
					contentString = responseM.Content.ReadAsStringAsync().Result;
					if (IsResponseContentInvalid(contentString))
					{
						response.Status = GenericResponse.StatusCode.INTERNAL_ERROR;
						MessagingCenter.Send<PHttpClient>(this, LPMessages.ALERT_SERVIZI_KO);
					}
					else
					{
						response.Status = GenericResponse.StatusCode.OK;
						// Example: the body "<a href='docs/a.PDF'>x</a>" splits into "<a " and
						// "docs/a.PDF'>x</a>"; the last piece cut at ".PDF" gives "docs/a", and
						// the suffix is put back to give "docs/a.PDF". The match on ".PDF" is
						// case-sensitive.
						if (isRemoteDoc)
						{
							// returning url
							string[] parts = contentString.Split(new string[] { "href='" }, StringSplitOptions.RemoveEmptyEntries);
							string lastpart = parts[parts.Length - 1];
							string[] parts2 = lastpart.Split(new string[] { ".PDF" }, StringSplitOptions.RemoveEmptyEntries);
							string url = parts2[0];
							contentString = url + ".PDF";
							response.data = contentString;
						}
						else
						{
							response.data = JsonConvert.DeserializeObject<T>(contentString);
						}

					}
				}
				else
				{
					// Every non-success code sends the same alert, and Status keeps the value
					// GenericResponse starts with.
					switch (responseM.StatusCode)
					{
						case System.Net.HttpStatusCode.Unauthorized:
							MessagingCenter.Send<PHttpClient>(this, LPMessages.ALERT_SERVIZI_KO);
							break;
						case System.Net.HttpStatusCode.NotFound:
							MessagingCenter.Send<PHttpClient>(this, LPMessages.ALERT_SERVIZI_KO);
							break;


						default:
							MessagingCenter.Send<PHttpClient>(this, LPMessages.ALERT_SERVIZI_KO);
							break;
					}
				}
			}
			catch (System.Exception ex)
			{
				// The branch is chosen by comparing the exception text with TASK_CANCELLED.
				if (ex.Message.Equals(ConfigProperties.TASK_CANCELLED))
				{
					MessagingCenter.Send<PHttpClient>(this, LPMessages.NO_CONNESSIONE);
				}
				else
				{
					MessagingCenter.Send<PHttpClient>(this, LPMessages.ALERT_SERVIZI_KO);
				}
			}

			return response;
		}

		/// <summary>
		/// Same flow as GetRequestAsync, but the body is read as XML whose root element is named by
		/// xmlRootAttribute rather than by T.
		/// </summary>
		public async Task<GenericResponse> GetRequestAsyncXml<T>(string servicePath, Dictionary<string, string> parameters,string xmlRootAttribute, bool requiredAuth = false)
		{
			GenericResponse response = new GenericResponse();
			if (parameters == null)
			{
				parameters = new Dictionary<string, string>();
			}


			if (requiredAuth == ConfigProperties.NO_AUTH)
			{
				client.DefaultRequestHeaders.Remove("Authorization");
			}
			else
			{
				this.client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", SessionObject.Instance.BasicToken);
			}

			try
			{
				HttpResponseMessage responseM = await this.client.GetAsync(servicePath + ToQueryString(parameters, true));

				if (responseM.IsSuccessStatusCode)
				{
					string contentString = responseM.Content.ReadAsStringAsync().Result;
					if (IsResponseContentInvalid(contentString))
					{
						response.Status = GenericResponse.StatusCode.INTERNAL_ERROR;
						MessagingCenter.Send<PHttpClient>(this, LPMessages.ALERT_SERVIZI_KO);
					}
					else
					{
						// The string is turned back into UTF-8 bytes because XmlSerializer reads
						// from a stream.
						byte[] byteArray = Encoding.UTF8.GetBytes(contentString);
						MemoryStream stream = new MemoryStream(byteArray);
						XmlSerializer ser = new XmlSerializer(typeof(T), new XmlRootAttribute(xmlRootAttribute));
						response.data = (T)ser.Deserialize(stream);

						response.Status = GenericResponse.StatusCode.OK;
						stream.Dispose();

					}
				}
				else
				{
					switch (responseM.StatusCode)
					{
						case System.Net.HttpStatusCode.Unauthorized:
							MessagingCenter.Send<PHttpClient>(this, LPMessages.ALERT_SERVIZI_KO);
							break;
						case System.Net.HttpStatusCode.NotFound:
							MessagingCenter.Send<PHttpClient>(this, LPMessages.ALERT_SERVIZI_KO);
							break;


						default:
							MessagingCenter.Send<PHttpClient>(this, LPMessages.ALERT_SERVIZI_KO);
							break;
					}
				}
			}
			catch (JsonSerializationException)
			{
				MessagingCenter.Send<PHttpClient>(this, LPMessages.ALERT_SERVIZI_KO);
				response.Status = GenericResponse.StatusCode.INTERNAL_ERROR;
			}
			catch (System.Exception ex)
			{
				if (ex.Message.Equals(ConfigProperties.TASK_CANCELLED))
				{
					MessagingCenter.Send<PHttpClient>(this, LPMessages.NO_CONNESSIONE);
				}
				else
				{

					MessagingCenter.Send<PHttpClient>(this, LPMessages.ALERT_SERVIZI_KO);
				}
			}

			return response;
		}

		/// <summary>
		/// Unlike the GET methods, this one sends the Basic token by default.
		/// </summary>
		public async Task<GenericResponse> PostRequestAsync<T>(string servicePath, Dictionary<string,string> parameters, bool requiredAuth = true)
		{
			GenericResponse response = new GenericResponse();
			string contentString = string.Empty;
			if (parameters == null)
			{
				parameters = new Dictionary<string, string>();
			}

			if (requiredAuth == ConfigProperties.NO_AUTH)
			{
				client.DefaultRequestHeaders.Remove("Authorization");
			}
			else
			{
				this.client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", SessionObject.Instance.BasicToken);
			}

            IEnumerable<string> alle = parameters.Select(kvp => kvp.Key + ": " + kvp.Value.ToString());
            string allKeys = string.Join(";", alle);


			try
			{
				// Each parameter becomes one form-data part named by its key.
				HttpResponseMessage responseM = await this.client.PostAsync(servicePath,DictionaryToMultipartContent(parameters));

				if (responseM.IsSuccessStatusCode)
				{
					contentString = responseM.Content.ReadAsStringAsync().Result;
					if (IsResponseContentInvalid(contentString))
					{
						response.Status = GenericResponse.StatusCode.INTERNAL_ERROR;
						MessagingCenter.Send<PHttpClient>(this, LPMessages.ALERT_SERVIZI_KO);
					}
					else
					{
						response.Status = GenericResponse.StatusCode.OK;
						try{
						response.data = JsonConvert.DeserializeObject<T>(contentString);
						}
						catch (Exception ex)
						{
							// data then holds a message string instead of a T, so the response is
							// marked as failed and the alert is sent.
							response.data = "Messaggio errore drappato : " + ex.Message;
							response.Status = GenericResponse.StatusCode.INTERNAL_ERROR;
							MessagingCenter.Send<PHttpClient>(this, LPMessages.ALERT_SERVIZI_KO);
						}
					}
				}
				else
				{
					switch (responseM.StatusCode)
					{
							case System.Net.HttpStatusCode.Unauthorized:
							MessagingCenter.Send<PHttpClient>(this, LPMessages.ALERT_SERVIZI_KO);
							break;

							default:
							MessagingCenter.Send<PHttpClient>(this, LPMessages.ALERT_SERVIZI_KO);
							break;
					}
				}
			}
			catch (System.Exception ex)
			{
				if (ex.Message.Equals(ConfigProperties.TASK_CANCELLED))
				{
					MessagingCenter.Send<PHttpClient>(this, LPMessages.NO_CONNESSIONE);
				}
				else
				{
					 MessagingCenter.Send<PHttpClient>(this, LPMessages.ALERT_SERVIZI_KO);
				}
			}

			return response;
		}

		/// <summary>
		/// Downloads raw bytes from path; data is null when the download throws and an empty array
		/// when the body is empty.
		/// </summary>
		public async Task<GenericResponse> GetByteArrayAsync(string path, bool isAOLDoc = true, bool requiredAuth = false)
		{
			byte[] byteArray = null;

			GenericResponse response = new GenericResponse();

			if (requiredAuth == ConfigProperties.NO_AUTH)
			{
				client.DefaultRequestHeaders.Remove("Authorization");
			}
			else
			{
				this.client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", SessionObject.Instance.BasicToken);
			}

			try
			{

				byteArray = await this.client.GetByteArrayAsync(path);

				// An empty body counts as an error even on a successful download.
				if (byteArray.Length == 0)
				{
					response.Status = GenericResponse.StatusCode.INTERNAL_ERROR;
				}
				else
				{
					response.Status = GenericResponse.StatusCode.OK;
				}

			}
			catch (System.Exception ex)
			{
				if (ex.Message.Equals(ConfigProperties.TASK_CANCELLED))
				{
					MessagingCenter.Send<PHttpClient>(this, LPMessages.NO_CONNESSIONE);
				}
				else
				{
					MessagingCenter.Send<PHttpClient>(this, LPMessages.ALERT_SERVIZI_KO);
				}
			}

			// Assigned after the try block, so data is set on every path.
			response.data = byteArray;
			return response;
		}




		/// <summary>
		/// A body containing "&lt;status&gt;1&lt;/status&gt;" is always accepted. Otherwise it is
		/// rejected when empty, when it is "{}" once spaces are removed (for example "{ }"), or
		/// when it exactly equals the JSON literal in the final test.
		/// </summary>
		private bool IsResponseContentInvalid(string contentString)
		{
			if (contentString.Contains ("<status>1</status>"))
				return false;
			else
				return (string.IsNullOrEmpty (contentString) || contentString.Replace (" ", string.Empty).Equals ("{}") || contentString.Equals ("{\"InOrdine\":\"\",\"Running\":[]}"));
		}

		string Base64Decode(string base64EncodedData)
		{
			var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
			return System.Text.Encoding.UTF8.GetString(base64EncodedBytes,0,base64EncodedBytes.Length);
		}

		/// <summary>
		/// True only for 200 or 202; exceptions from GetAsync reach the caller because nothing here
		/// catches them.
		/// </summary>
		public async Task<bool> CheckRemoteStatusOk(string servicePath)
		{
			bool res = false;

			var responseMessage = await client.GetAsync(servicePath);
			if (responseMessage.StatusCode == System.Net.HttpStatusCode.OK || responseMessage.StatusCode == System.Net.HttpStatusCode.Accepted)
				{
					res = true;
				}
			return res;
		}

		/// <summary>
		/// Trims, percent-escapes, then strips that one escaped sequence, which has to be matched
		/// in its escaped form.
		/// </summary>
		private string UrlEncodeParameter(string paramToEncode)
		{
			string param = string.Empty;
			param = paramToEncode.Trim();
			param = EscapeUri(param).Replace("%E2%80%8E", string.Empty);
			return param;
		}

		/// <summary>
		/// Example: {"a":"b c"} with the question mark gives "?a=b%20c". Only values are escaped;
		/// keys are inserted as given.
		/// </summary>
		private string ToQueryString(Dictionary<string, string> nvc, bool withQuestionMark)
		{
			if (nvc == null)
			{
				return string.Empty;
			}

			// Keys and Values of the same unchanged Dictionary enumerate in matching order, so
			// index i pairs each key with its value.
			string[] keys = nvc.Keys.ToArray();
			string[] values = nvc.Values.ToArray();
			List<string> result = new List<string>();

			for (int i = 0; i < keys.Length; i++)
			{
				result.Add(string.Format("{0}={1}", keys[i], UrlEncodeParameter(values[i])));
			}

			string res = string.Format("{0}", withQuestionMark ? "?" : string.Empty) + string.Join("&", result);

			// An empty dictionary leaves only "?", which is dropped so no bare question mark is
			// appended.
			if (res.Length == 1)
			{
				res = string.Empty;
			}
			return res;
		}

		/// <summary>
		/// A null dictionary yields an empty multipart body rather than an exception.
		/// </summary>
		private MultipartFormDataContent DictionaryToMultipartContent (Dictionary<string, string> nvc)
		{
			var res = new MultipartFormDataContent();

			if (nvc == null)
			{
				return res;
			}

			string[] keys = nvc.Keys.ToArray();
			string[] values = nvc.Values.ToArray();


			for (int i = 0; i < keys.Length; i++)
			{
				res.Add (new StringContent (values [i]), keys [i]);
			}

			return res;		 
		}


		/// <summary>
		/// Strings of 32000 characters or more are escaped in 32000-character slices and the
		/// results are joined.
		/// </summary>
		public static string EscapeUri(string stringToEscape)
		{
			if (stringToEscape.Length < 32000)
			{
				return Uri.EscapeDataString(stringToEscape);
			}
			var sb = new StringBuilder();
			// Example: 70000 characters gives loops = 2: slices 0–31999 and 32000–63999, then the
			// remaining 6000 from index 64000. An exact multiple such as 64000 ends with an empty
			// final slice.
			int loops = stringToEscape.Length / 32000;
			for (int i = 0; i <= loops; i++)
			{
				if (i < loops)
				{
					sb.Append(Uri.EscapeDataString(stringToEscape.Substring(32000 * i, 32000)));
				}
				else
				{
					sb.Append(Uri.EscapeDataString(stringToEscape.Substring(32000 * i)));
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns T itself instead of a GenericResponse, with default(T) on every failure, and
		/// always sends without Authorization.
		/// </summary>
		public async Task<T> PostCustomerRequestAsync<T>(string servicePath, Dictionary<string, string> parameters)
		{

			if (parameters == null)
			{
				parameters = new Dictionary<string, string>();
			}
			T response = default(T);
			client.DefaultRequestHeaders.Remove("Authorization");
			HttpResponseMessage responseM = null;
			try
			{
				responseM = await this.client.PostAsync(servicePath, DictionaryToMultipartContent(parameters));
			}
			catch (System.Exception ex)
			{
				if (ex.Message.Equals(ConfigProperties.TASK_CANCELLED))
				{
					MessagingCenter.Send<PHttpClient>(this, LPMessages.NO_CONNESSIONE);
				}
				else
				{
					MessagingCenter.Send<PHttpClient>(this, LPMessages.ALERT_SERVIZI_KO);
				}
				// Without a response there is nothing to read, so the method stops here.
				return response;
			}

			try
			{
				string contentString = responseM.Content.ReadAsStringAsync().Result;
				// Compares the status enum's name, so only a name containing "OK" goes on to
				// deserialization; a 201, named "Created", returns default.
				if (contentString.Contains("Result") || !responseM.StatusCode.ToString().Contains("OK"))
				{
					return response;
				}


                response = JsonConvert.DeserializeObject<T>(contentString);

			}
			catch (System.Exception ex)
			{
				if (ex.Message.Equals(ConfigProperties.TASK_CANCELLED))
				{
					MessagingCenter.Send<PHttpClient>(this, LPMessages.NO_CONNESSIONE);
				}
				else
				{
					MessagingCenter.Send<PHttpClient>(this, LPMessages.ALERT_SERVIZI_KO);
				}
			}
			return  response;
		}
	}
}
