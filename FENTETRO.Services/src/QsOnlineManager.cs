using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using FENTETRO.Services.Managers;
using System.Json;

namespace FENTETRO.Services
{
	public class QsOnlineManager
	{
		/// <summary>
		/// The nested holder class gives a lazily created, thread-safe singleton through static
		/// field initialization.
		/// </summary>
		class QsOnlineManagerHolder
		{
			public static readonly QsOnlineManager Instance = new QsOnlineManager();
		}

		object _lockObj = new object();
		private const int CheckOnlineInterval = 1000 * 60 * 5;
		private const string GoogleURL = "http://www.google.com";
		private int _lastCheckTick = 0;
		private const int WaitInterval = 3000;
		private bool _lastOnlineState = false;
		private string _quicksetUrl = null;
		private string _reportingUrl = null;
		private string _fentetroRc = null;

		/// <summary>
		/// Setting: where the availability probe goes. When set, IsOnlineAvailable probes this URL
		/// instead of the host its caller names (www.google.com, google.com, www.qsonline.example);
		/// it points at the local QuickSet online replacement (stubs/LocalServers), whose "/" answers.
		/// </summary>
		public static string ProbeUrl { get; set; } = "http://127.0.0.1:8081";

		private QsOnlineManager()
		{
		}

		public static QsOnlineManager Instance
		{
			get { return QsOnlineManagerHolder.Instance; }
		}

		public string QuicksetUrl
		{
			set { _quicksetUrl = value; }
		}

		public string ReportingUrl
		{
			set { _reportingUrl = value; }
		}

		/// <summary>
		/// Every call that sends fentetroRc must pass this check. The session value is set only by
		/// AuthenticateUser or CreateUser, once the service has answered.
		/// </summary>
		private void CheckIsAuthenticated()
		{
			CheckIsInitialized();
			if (string.IsNullOrEmpty(_fentetroRc))
			{
				throw new ApplicationException("Not authenticated - call AuthenticateUser method to start the online session!");
			}
		}

		/// <summary>
		/// Both URLs must be set through the write-only properties before any service call.
		/// SubmitReport uses _reportingUrl, and all other calls use _quicksetUrl.
		/// </summary>
		private void CheckIsInitialized()
		{
			if (string.IsNullOrEmpty(_quicksetUrl))
			{
				throw new ApplicationException("Not initialized - set the online Quickset URL!");
			}
			if (string.IsNullOrEmpty(_reportingUrl))
			{
				throw new ApplicationException("Not initialized - set the online reporting URL!");
			}
		}

		/// <summary>
		/// GetGetBytes: encodes the string as UTF-8 in blocks of up to 1024 chars, growing the
		/// result array as it goes. It returns null if any step throws, and ReadResponse then sends
		/// nothing.
		/// </summary>
		private byte[] GetBytes(string sContent)
		{
			try
			{
				System.Text.Encoder encoder = Encoding.UTF8.GetEncoder();
				int len = sContent.Length;
				int blockSize = 1024;
				// IsOnlineAvailable: the check runs on a worker task, and the lock makes callers
				// go through it one at a time. Wait(WaitInterval) limits how long the caller
				// blocks to 3000 ms. After that it returns whatever _lastOnlineState holds, which
				// may still be the value from an earlier check.
				int chars_used;
				int bytes_used;
				bool completed;
				int charsCount;
				int bytesCount;
				int thisByteCount;
				int offset = 0;
				int bytesOffset = 0;
				// blockSize is capped to the string length and then shrinks for the last partial
				// block. An empty string skips the loop and returns an empty array.
				if (blockSize > len) blockSize = len;
				byte[] ret = new byte[0];
				bytesCount = 0;
				while (offset < len)
				{
					charsCount = (len - offset);
					if (blockSize > charsCount) blockSize = charsCount;
					char[] chars = new char[blockSize];
					// get next block
					for (int i = offset, j = 0; i < (offset + blockSize); i++, j++)
					{
						chars[j] = sContent[i];
					}
					// The byte count for this block is worked out before converting so the output
					// array can grow to fit. For example, 1024 ASCII chars give 1024 bytes, but
					// 1024 three-byte chars give 3072.
					thisByteCount = encoder.GetByteCount(chars, 0, blockSize, true);
					bytesCount += thisByteCount;
					if (bytesCount > ret.Length)
					{
						byte[] retTemp = new byte[bytesCount];
						Buffer.BlockCopy(ret, 0, retTemp, 0, ret.Length);
						ret = retTemp;
					}
					// Convert is called with flush false while GetByteCount above used flush true.
					// A surrogate pair split across a block edge can leave chars_used below
					// blockSize, so offset moves on by chars_used, not by blockSize.
					encoder.Convert(chars, 0, blockSize, ret, bytesOffset, thisByteCount, false, out chars_used, out bytes_used, out completed);
					offset += chars_used;
					bytesOffset += bytes_used;
				}
				return ret;
			}
			catch(Exception e)
			{
				FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(e.ToString());
				return null;
			}
		}

		/// <summary>
		/// ReadResponse: POSTs the JSON body to the url and parses the reply. It returns null if
		/// the body is empty, if encoding fails, or on any network or parse error. Callers treat
		/// null as "no answer" and keep their default result of 1.
		/// </summary>
		private JsonValue ReadResponse(string url, JsonObject data)
		{
			JsonValue result = null;
			byte[] dataBytes = null;

			// Convert to UTF-8 byte array			
			try
			{
				string sData = data.ToString();
				if (!string.IsNullOrEmpty(sData))
				{
					dataBytes = GetBytes(sData);
				}
			}
			catch(Exception e)
			{
				FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(e.ToString());
				dataBytes = null;					
			}

			if (dataBytes != null)
			{
				try
				{
					// This sets a process-wide callback on ServicePointManager, so it affects
					// every HTTPS request in the app, not just this one. It accepts a certificate
					// only when there are no SSL policy errors.
					ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ServerCertificateValidationCallback);
					// Prepare the web request
					HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(url);
					webRequest.Method = "POST";
					webRequest.ContentType = "application/json";

					Logger.DebugWriteLine(string.Format("$$$ Call started: {0}", url));

					// ContentLength must be set before GetRequestStream opens the stream, and it
					// must match the number of bytes written below.
					webRequest.ContentLength = dataBytes.Length;

					// Write data
					using (Stream postStream = webRequest.GetRequestStream())
					{
						int blockSize = 1024;
						if (blockSize > dataBytes.Length)
						{
							blockSize = dataBytes.Length;
						}

						int offSet = 0;
						while (offSet < dataBytes.Length)
						{
							int remainingBytes = dataBytes.Length - offSet;
							if (blockSize > remainingBytes)
							{
								blockSize = remainingBytes;
							}
							postStream.Write(dataBytes, offSet, blockSize);
							offSet += blockSize;
						}
						postStream.Flush();
						postStream.Close();
					}

					// Read response
					using (HttpWebResponse httpResponse = (HttpWebResponse)webRequest.GetResponse())
					{
						using (Stream stream = httpResponse.GetResponseStream())
						{
							result = JsonValue.Load(stream);
						}
					}

					Logger.DebugWriteLine(string.Format("$$$ Call endeded: {0}", url));
				}
				catch(Exception e)
				{
					FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(e.ToString());
				}
			}

			return result;
		}

		private bool ServerCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslpolicyerrors)
		{
			return sslpolicyerrors == SslPolicyErrors.None;
		}

		/// <summary>
		/// ToIntArray: a null array gives null, not an empty array. The cast throws if an element
		/// is not a number.
		/// </summary>
		private int[] ToIntArray(JsonArray source)
		{
			int[] result = null;

			if (source != null)
			{
				result = new int[source.Count];
				for (int i = 0; i < source.Count; i++)
				{
					result[i] = (int)source[i];
				}
			}
			return result;
		}

		private string[] ToStringArray(JsonArray source)
		{
			string[] result = null;

			if (source != null)
			{
				result = new string[source.Count];
				for (int i = 0; i < source.Count; i++)
				{
					result[i] = (string)source[i];
				}
			}
			return result;
		}

		protected JsonValue RunServiceMethod(string url, string methodName, JsonObject data)
		{
			JsonValue result = null;

			try
			{
				// The method name is added as a path segment, for example "{url}/GetBrands".
				string targetUrl = string.Format("{0}/{1}", url, methodName);
				result = ReadResponse(targetUrl, data);
			}
			catch(Exception e)
			{
				FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(string.Format("Online service error: method: {0}", methodName));
				FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(e.ToString());
			}

			return result;
		}

		/// <summary>
		/// Authenticates the user.
		/// </summary>
		/// <param name="oemId">The oem id.</param>
		/// <param name="userId">The user id.</param>
		/// <param name="fentetroRc">The fentetro rc.</param>
		/// <returns></returns>
		public int AuthenticateUser(string oemId, string userId, out string fentetroRc)
		{
			CheckIsInitialized();

			// Run the service method
			JsonValue ret = this.RunServiceMethod(
				_quicksetUrl
				, "AuthenticateUser"
				, new JsonObject(
					new KeyValuePair<string, JsonValue>("oemId", oemId)
					, new KeyValuePair<string, JsonValue>("userId", userId)
				)
			);

			// 1 is the result used when there is no response. Otherwise the service's own result
			// code is returned.
			int result = 1;
			fentetroRc = null;

			// Proccess the results
			if (ret != null)
			{
				result = (int)ret["AuthenticateUserResult"];
				fentetroRc = (string)ret["fentetroRc"];
				// The session is replaced by whatever the service returns, even if that is null,
				// whatever the result code. A null value makes later calls fail
				// CheckIsAuthenticated.
				_fentetroRc = fentetroRc;
			}

			return result;
		}

		/// <summary>
		/// Creates the user.
		/// </summary>
		/// <param name="oemId">The oem id.</param>
		/// <param name="productId">The product id.</param>
		/// <param name="userId">The user id.</param>
		/// <param name="fentetroRc">The fentetro rc.</param>
		/// <returns></returns>
		public int CreateUser(string oemId, string productId, string userId, out string fentetroRc)
		{
			CheckIsInitialized();

			// Run the service method
			JsonValue ret = this.RunServiceMethod(
				_quicksetUrl
				, "CreateUser"
				, new JsonObject(
					new KeyValuePair<string, JsonValue>("oemId", oemId)
					, new KeyValuePair<string, JsonValue>("productId", productId)
					, new KeyValuePair<string, JsonValue>("userId", userId)
				)
			);

			int result = 1;
			fentetroRc = null;

			// Proccess the results
			if (ret != null)
			{
				result = (int)ret["CreateUserResult"];
				fentetroRc = (string)ret["fentetroRc"];
				_fentetroRc = fentetroRc;
			}

			return result;
		}

		/// <summary>
		/// Gets the brands.
		/// </summary>
		/// <param name="language">The language.</param>
		/// <param name="region">The region.</param>
		/// <param name="deviceTypes">The device types.</param>
		/// <param name="resultPageIndex">Index of the result page.</param>
		/// <param name="resultPageSize">Size of the result page.</param>
		/// <param name="brands">The brands.</param>
		/// <returns></returns>
		public int GetBrands(string language, int region, string deviceTypes, int resultPageIndex, int resultPageSize, out string[] brands)
		{
			CheckIsAuthenticated();

			// Run the service method
			JsonValue ret = this.RunServiceMethod(
				_quicksetUrl
				, "GetBrands"
				, new JsonObject(
					new KeyValuePair<string, JsonValue>("fentetroRc", _fentetroRc)
					, new KeyValuePair<string, JsonValue>("language", language)
					, new KeyValuePair<string, JsonValue>("region", region)
					, new KeyValuePair<string, JsonValue>("deviceTypes", deviceTypes)
					, new KeyValuePair<string, JsonValue>("resultPageIndex", resultPageIndex)
					, new KeyValuePair<string, JsonValue>("resultPageSize", resultPageSize)
				)
			);

			int result = 1;
			brands = null;

			// Proccess the results
			if (ret != null)
			{
				result = (int)ret["GetBrandsResult"];
				brands = ToStringArray((JsonArray)ret["brands"]);
			}

			return result;
		}

		/// <summary>
		/// Gets the brands like.
		/// </summary>
		/// <param name="region">The region.</param>
		/// <param name="deviceTypes">The device types.</param>
		/// <param name="brandsStartWith">The brands start with.</param>
		/// <param name="brands">The brands.</param>
		/// <returns></returns>
		public int GetBrandsLike(int region, string deviceTypes, string brandsStartWith, out string[] brands)
		{
			CheckIsAuthenticated();

			// Run the service method
			JsonValue ret = this.RunServiceMethod(
				_quicksetUrl
				, "GetBrandsLike"
				, new JsonObject(
					new KeyValuePair<string, JsonValue>("fentetroRc", _fentetroRc)
					, new KeyValuePair<string, JsonValue>("region", region)
					, new KeyValuePair<string, JsonValue>("deviceTypes", deviceTypes)
					, new KeyValuePair<string, JsonValue>("brandsStartWith", brandsStartWith)
					, new KeyValuePair<string, JsonValue>("resultPageIndex", 0)
					, new KeyValuePair<string, JsonValue>("resultPageSize", 10)
				)
			);

			int result = 1;
			brands = null;

			// Proccess the results
			if (ret != null)
			{
				result = (int)ret["GetBrandsLikeResult"];
				brands = ToStringArray((JsonArray)ret["brands"]);
			}

			return result;
		}

		/// <summary>
		/// Gets the code data.
		/// </summary>
		/// <param name="deviceType">Type of the device.</param>
		/// <param name="code">The code.</param>
		/// <param name="data">The data.</param>
		/// <returns></returns>
		public int GetCodeData(string deviceType, string code, out byte[] data)
		{
			CheckIsAuthenticated();

			// Run the service method
			JsonValue ret = this.RunServiceMethod(
				_quicksetUrl
				, "GetPicks"
				, new JsonObject(
					new KeyValuePair<string, JsonValue>("fentetroRc", _fentetroRc)
					, new KeyValuePair<string, JsonValue>("code", code)
					, new KeyValuePair<string, JsonValue>("deviceType", deviceType)
				)
			);

			int result = 1;
			data = null;

			// Proccess the results
			if (ret != null)
			{
				result = (int)ret["GetPicksResult"];
				string base64 = (string)ret["picks"];
				if (!string.IsNullOrEmpty(base64))
				{
					data = Convert.FromBase64String(base64);
				}
			}

			return result;
		}

		/// <summary>
		/// Gets the codes.
		/// </summary>
		/// <param name="language">The language.</param>
		/// <param name="region">The region.</param>
		/// <param name="deviceTypes">The device types.</param>
		/// <param name="brand">The brand.</param>
		/// <param name="codesToExclude">The codes to exclude.</param>
		/// <param name="provideIsInternal">if set to <c>true</c> [provide is internal].</param>
		/// <param name="resultPageIndex">Index of the result page.</param>
		/// <param name="resultPageSize">Size of the result page.</param>
		/// <param name="codes">The codes.</param>
		/// <param name="isInternalList">The is internal list.</param>
		/// <returns></returns>
		public int GetCodes(string language, int region, string deviceTypes, string brand, string codesToExclude, bool provideIsInternal, int resultPageIndex, int resultPageSize, out string[] codes, out int[] isInternalList)
		{
			CheckIsAuthenticated();

			// Run the service method
			JsonValue ret = this.RunServiceMethod(
				_quicksetUrl
				, "GetCodesEx"
				, new JsonObject(
					new KeyValuePair<string, JsonValue>("fentetroRc", _fentetroRc)
					, new KeyValuePair<string, JsonValue>("language", language)
					, new KeyValuePair<string, JsonValue>("region", region)
					, new KeyValuePair<string, JsonValue>("deviceTypes", deviceTypes)
					, new KeyValuePair<string, JsonValue>("brand", brand)
					, new KeyValuePair<string, JsonValue>("codesToExclude", codesToExclude)
					, new KeyValuePair<string, JsonValue>("provideIsInternal", provideIsInternal)
					, new KeyValuePair<string, JsonValue>("resultPageIndex", resultPageIndex)
					, new KeyValuePair<string, JsonValue>("resultPageSize", resultPageSize)
				)
			);

			int result = 1;
			codes = null;
			isInternalList = null;

			// Proccess the results
			if (ret != null)
			{
				result = (int)ret["GetCodesExResult"];
				codes = ToStringArray((JsonArray)ret["codes"]);
				isInternalList = ToIntArray((JsonArray)ret["isInternalList"]);
			}

			return result;
		}

		/// <summary>
		/// Gets the version of the application.
		/// </summary>
		/// <param name="url">Application web services url.</param>
		/// <param name="softwareId">Application id.</param>
		/// <returns>Result with version number and the resultcode=0 if all is ok or else resultcode != 0.</returns>
		public SoftwareVersion GetSoftwareVersion(string url, string softwareId)
		{
			// GetSoftwareVersion: starts with version 0 and an empty name. It only sets ResultCode
			// to 0 after a reply has been parsed. The reachability check is made against a fixed
			// host, not against the url passed in.
			var result = new SoftwareVersion(0, string.Empty);
			try
			{
				if (IsOnlineAvailable("www.qsonline.example"))
				{
					// Run the service method
					JsonValue ret = this.RunServiceMethod(
						url
						, "GetSoftwareVersion"
						, new JsonObject(
							new KeyValuePair<string, JsonValue>("softwareId", softwareId)
						)
					);

					// Proccess the results
					if (ret != null)
					{
						string versionName = (string)ret["versionName"];
						result = new SoftwareVersion((int)ret["versionCode"], versionName);
						result.ResultCode = 0;
					}
				}
			}
			catch(Exception e)
			{
				FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(e.ToString());
			}
			return result;
		}

		/// <summary>
		/// Gets the user configuration.
		/// </summary>
		/// <param name="email">The email.</param>
		/// <param name="label">The label.</param>
		/// <param name="data">The data.</param>
		/// <returns></returns>
		public int GetUserConfiguration(string email, string label, out byte[] data)
		{
			CheckIsAuthenticated();

			int result = 1;

			// Run the service method
			JsonValue ret = this.RunServiceMethod(
				_quicksetUrl
				, "GetUserConfiguration"
				, new JsonObject(
					new KeyValuePair<string, JsonValue>("fentetroRc", _fentetroRc)
					, new KeyValuePair<string, JsonValue>("email", email)
					, new KeyValuePair<string, JsonValue>("label", label)
				)
			);

			// Proccess the results
			if (ret != null)
			{
				result = (int)ret["GetUserConfigurationResult"];
				// A reply with no data, such as an error, leaves data null.
				string base64 = ret.ContainsKey("data") ? (string)ret["data"] : null;
				data = base64 == null ? null : Convert.FromBase64String(base64);
			}
			else
			{
				data = null;
			}

			return result;
		}

		public static bool IsConnectedToInternet()
		{
			return QsOnlineManagerHolder.Instance.IsOnlineAvailable(GoogleURL);
		}

		public bool IsOnlineAvailable(string url)
		{
			Logger.DebugWriteLine("checking is internet available: " + url);
			lock (_lockObj)
			{
				Task.Factory.StartNew(delegate()
				{
					// A real probe happens at most once every CheckOnlineInterval (1000 * 60 * 5 =
					// 300000 ms, five minutes). Math.Abs is there because Environment.TickCount
					// wraps to negative after about 24.9 days, so a wrapped difference still
					// counts as elapsed.
					if (Math.Abs(Environment.TickCount - _lastCheckTick) > CheckOnlineInterval)
					{
						// The state is cleared and the tick stamped before the request goes out.
						// If the request fails or runs past the wait, callers inside the next five
						// minutes see false. This lasts until a Wi-Fi check between probes sets it
						// back to true.
						_lastOnlineState = false;
						_lastCheckTick = Environment.TickCount;

						try
						{
							if (!string.IsNullOrEmpty(ProbeUrl))
							{
								url = ProbeUrl;
							}
							if (!url.StartsWith("http"))
							{
								url = "http://" + url;
							}

							HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(url);
							myReq.Timeout = WaitInterval;
							// The response is closed at once: left open it holds one of the few
							// connections to the host, and later calls to that host wait for it.
							WebResponse response = myReq.GetResponse();
							if (response != null)
							{
								response.Close();
								_lastOnlineState = true;
							}
						}
						catch (Exception e)
						{
							FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(e.ToString());
						}
					}
					else if (!_lastOnlineState && NevoWiFiManager.IsWiFiEnabled)
					{
						_lastOnlineState = true;
					}
				}
				).Wait(WaitInterval);
			}

			// The value logged and returned is read outside the lock. It may be changed by a probe
			// task that is still running past the wait.
			Logger.DebugWriteLine(string.Format("IsOnlineAvailable({0}) = {1}", url, _lastOnlineState));
			return _lastOnlineState;
		}

		/// <summary>
		/// Models the search.
		/// </summary>
		/// <param name="region">The region.</param>
		/// <param name="deviceTypes">The device types.</param>
		/// <param name="brand">The brand.</param>
		/// <param name="model">The model.</param>
		/// <param name="fuzzyThreshold">The fuzzy threshold.</param>
		/// <param name="provideIsInternal">if set to <c>true</c> [provide is internal].</param>
		/// <param name="resultPageIndex">Index of the result page.</param>
		/// <param name="resultPageSize">Size of the result page.</param>
		/// <param name="codes">The codes.</param>
		/// <param name="models">The models.</param>
		/// <param name="isInternalList">The is internal list.</param>
		/// <param name="fuzzyValues">The fuzzy values.</param>
		/// <returns></returns>
		public int ModelSearch(int region, string deviceTypes, string brand, string model, int fuzzyThreshold, bool provideIsInternal, int resultPageIndex, int resultPageSize, out string[] codes, out string[] models, out int[] isInternalList, out int[] fuzzyValues)
		{
			CheckIsAuthenticated();

			// Run the service method
			JsonValue ret = this.RunServiceMethod(
				_quicksetUrl
				, "ModelSearchEx"
				, new JsonObject(
					new KeyValuePair<string, JsonValue>("fentetroRc", _fentetroRc)
					, new KeyValuePair<string, JsonValue>("region", region)
					, new KeyValuePair<string, JsonValue>("deviceTypes", deviceTypes)
					, new KeyValuePair<string, JsonValue>("brand", brand)
					, new KeyValuePair<string, JsonValue>("model", model)
					, new KeyValuePair<string, JsonValue>("fuzzyThreshold", fuzzyThreshold)
					, new KeyValuePair<string, JsonValue>("provideIsInternal", provideIsInternal)
					, new KeyValuePair<string, JsonValue>("resultPageIndex", resultPageIndex)
					, new KeyValuePair<string, JsonValue>("resultPageSize", resultPageSize)
				)
			);

			int result = 1;
			codes = null;
			models = null;
			isInternalList = null;
			fuzzyValues = null;

			// Proccess the results
			if (ret != null)
			{
				result = (int)ret["ModelSearchExResult"];
				codes = ToStringArray((JsonArray)ret["codes"]);
				models = ToStringArray((JsonArray)ret["models"]);
				isInternalList = ToIntArray((JsonArray)ret["isInternalList"]);
				fuzzyValues = ToIntArray((JsonArray)ret["fuzzyValues"]);
			}

			return result;
		}

		/// <summary>
		/// Stores the user configuration.
		/// </summary>
		/// <param name="email">The email.</param>
		/// <param name="data">The data.</param>
		/// <param name="label">The label.</param>
		/// <returns></returns>
		public int StoreUserConfiguration(string email, byte[] data, string label)
		{
			CheckIsAuthenticated();
			int result = 1;

			string base64 = null;
			try
			{
				// If data is null, encoding fails here and the service is not called, so the
				// method returns 1. Empty data gives an empty string, which is also skipped.
				base64 = Convert.ToBase64String(data);
			}
			catch(Exception e)
			{
				FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(e.ToString());
			}

			if (!string.IsNullOrEmpty(base64))
			{
				// Run the service method
				JsonValue ret = this.RunServiceMethod(
					_quicksetUrl
					, "StoreUserConfiguration"
					, new JsonObject(
						new KeyValuePair<string, JsonValue>("fentetroRc", _fentetroRc)
						, new KeyValuePair<string, JsonValue>("email", email)
						, new KeyValuePair<string, JsonValue>("data", base64)
						, new KeyValuePair<string, JsonValue>("label", label)
					)
				);

				// Proccess the results
				if (ret != null)
				{
					result = (int)ret["StoreUserConfigurationResult"];
				}
			}

			return result;
		}

		/// <summary>
		/// Submits the report.
		/// </summary>
		/// <param name="reportType">Type of the report.</param>
		/// <param name="reportVersion">The report version.</param>
		/// <param name="reportId">The report id.</param>
		/// <param name="blasterId">The blaster id.</param>
		/// <param name="data">The consumption data bytes.</param>
		/// <returns></returns>
		public int SubmitReport(string reportType, int reportVersion, string reportId, string blasterId, byte[] data)
		{
			CheckIsAuthenticated();

			int result = 1;

			// Run the service method
			JsonValue ret = this.RunServiceMethod(
				_reportingUrl
				, "SubmitReport"
				, new JsonObject(
					new KeyValuePair<string, JsonValue>("fentetroRc", _fentetroRc)
					, new KeyValuePair<string, JsonValue>("reportType", reportType)
					, new KeyValuePair<string, JsonValue>("reportVersion", reportVersion)
					, new KeyValuePair<string, JsonValue>("reportId", reportId)
					, new KeyValuePair<string, JsonValue>("blasterId", blasterId)
					, new KeyValuePair<string, JsonValue>("data", Convert.ToBase64String(data))
				)
			);

			// Proccess the results
			if (ret != null)
			{
				result = (int)ret["SubmitReportResult"];
			}

			return result;
		}

	}
}
