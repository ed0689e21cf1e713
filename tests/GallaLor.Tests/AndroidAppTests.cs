using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using GallaLor.Droid;
using GallaLor.Droid.Services;
using GallaLor.Utils;
using Xamarin.Forms;
using Xunit;

namespace GallaLor.Tests
{
	public class AndroidAppTests
	{
		/// <summary>
		/// The storage is looked up again on every use and is never cached, so after a second Phone
		/// is built it returns whatever DependencyService holds at that point.
		/// </summary>
		static SimpleStorage Storage => DependencyService.Get<SimpleStorage>();

		[Fact]
		public void StartShowsTheMenuAndTheCarsGroupedByMake()
		{
			var busy = new System.Collections.Generic.List<bool>();
			var subscriber = new object();
			// The subscription is made before the start, so every busy flag sent while starting is
			// recorded; the subscriber object is the token that Unsubscribe needs.
			MessagingCenter.Subscribe<XLabs.Forms.Mvvm.ViewModel, bool>(subscriber, LPMessages.SET_IS_BUSY, (s, value) => busy.Add(value));
			using (var phone = Phone.Started()) {
				// Unsubscribing straight after the start keeps the later screen and menu commands
				// out of the list, so exactly one true followed by one false is expected.
				MessagingCenter.Unsubscribe<XLabs.Forms.Mvvm.ViewModel, bool>(subscriber, LPMessages.SET_IS_BUSY);
				Assert.Equal(new[] { true, false }, busy);
				Assert.IsType<MainActivity>(phone.Device.Top);
				var home = phone.Do("screen");
				// Cars are nested under their make by indentation, and both the order of the makes
				// and the order within each make are part of the expected text.
				Assert.Contains("GallaLor usato\n    Fiat\n      [Panda 1.2 Easy — 7.900 €]\n      [500 1.0 Hybrid — 11.200 €]\n    Volkswagen\n      [Golf 1.6 TDI — 13.500 €]\n", home);

				var menu = phone.Do("menu");
				Assert.Contains("[home]\n    [garanzia]\n    [contatti]\n    [promozioni e novità]", menu);
				Assert.Empty(phone.Device.Errors);
				Assert.Equal("gallalor-android", Xamarin.Insights.ApiKey);
			}
		}

		[Fact]
		public void StorageSurvivesASecondStart()
		{
			string dataDir;
			using (var phone = Phone.Started()) {
				Storage.SetString("key_salt", "c2FsZQ==");
				Storage.SetBool("user_trattamento_dati", true);
				// The data folder is kept so that the second phone reads the same files.
				dataDir = phone.DataDir;
			}
			// This Phone is built without Started, so Launch has to be called before the storage
			// is read.
			using (var again = new Phone(dataDir)) {
				again.Device.Launch();
				Assert.Equal("c2FsZQ==", Storage.GetString("key_salt"));
				Assert.True(Storage.GetBool("user_trattamento_dati"));
				// A key that was never written reads as an empty string and as false, not as null.
				Assert.Equal(string.Empty, Storage.GetString("mai_scritto"));
				Assert.False(Storage.GetBool("mai_scritto"));
			}
		}

		[Fact]
		public void CryptoRoundTripsThroughTheStoredSalt()
		{
			using (var phone = Phone.Started()) {
				var encrypted = Crypto.EncryptAesCustom("targa AB123CD", "segreto");
				var salt = Storage.GetString("key_salt");

				Assert.Equal(16, Convert.FromBase64String(salt).Length);
				// The 13-character plaintext fits in one 16-byte block after PKCS7 padding.
				Assert.Equal(16, encrypted.Length);
				Assert.Equal("targa AB123CD", Crypto.DecryptAesCustom(encrypted, "segreto"));
				// Decrypting reuses the stored salt and does not replace it, and DecryptAes with
				// that same salt gives the same text.
				Assert.Equal(salt, Storage.GetString("key_salt"));
				Assert.Equal("targa AB123CD", Crypto.DecryptAes(encrypted, "segreto", Convert.FromBase64String(salt)));
				// A wrong key fails the padding check, or now and then passes it with other bytes.
				string wrong = null;
				try { wrong = Crypto.DecryptAesCustom(encrypted, "sbagliato"); } catch (CryptographicException) { }
				// If decryption throws, wrong stays null, which also passes.
				Assert.NotEqual("targa AB123CD", wrong);
			}
		}

		[Fact]
		public void UtilsRulesReadAndWriteTheProfile()
		{
			using (var phone = Phone.Started()) {
				Assert.Equal(ConfigProperties.URL_PROD_SITE + "/news/42.html", Utils.Utils.getNewsDetailURL("dettaglio?id=42"));

				SessionObject.Instance.isUserLogged = true;
				Storage.SetString("user_list_for_targa", "AB123CD");
				Storage.SetString("user_list_for_ordini", ",,");
				// With the user logged in, an orders list made only of commas counts as empty. The
				// preview is then false and there is no order page, but the plate still gives the
				// vehicle page.
				Assert.False(Utils.Utils.ShowPreviewTargaAndOrderLists());
				Assert.Null(Utils.Utils.ShowOrderPage());
				Assert.Equal("AB123CD", Utils.Utils.ShowVehiclePage());
				Storage.SetString("user_list_for_ordini", "77");
				Assert.True(Utils.Utils.ShowPreviewTargaAndOrderLists());
				Storage.SetString("user_list_for_targa", string.Empty);
				// Once the plate list is empty, the order page gives the stored order. After
				// logout it gives null even though orders are stored.
				Assert.Equal("77", Utils.Utils.ShowOrderPage());
				SessionObject.Instance.isUserLogged = false;
				Assert.Null(Utils.Utils.ShowOrderPage());

				// Null arguments and this email text are stored as empty strings, and the final
				// true sets user_trattamento_dati.
				Utils.Utils.SaveProfilePreference("C1", null, "Anna", "Neri", "SBIANCO PER BLOCCO INVIO MAIL", "333", "", true);
				Assert.Equal(new[] { "C1", "", "", "Anna", "Neri", "", "333", "" },
					new[] { "user_codice_cliente", "user_targa_nordine", "user_targa", "user_name", "user_surname", "user_email", "user_tel_number", "user_ragioneSociale" }.Select(Storage.GetString));
				Assert.True(Storage.GetBool("user_trattamento_dati"));
				// A different text that starts with the same word in lower case also clears the
				// email, while an ordinary address is stored as given.
				Utils.Utils.SaveProfilePreference(null, null, null, null, "sbianco forzato per test", null, null, false);
				Assert.Equal(string.Empty, Storage.GetString("user_email"));
				Utils.Utils.SaveProfilePreference(null, null, null, null, "anna@example.com", null, null, false);
				Assert.Equal("anna@example.com", Storage.GetString("user_email"));

				// A null password is stored as an empty string.
				Utils.Utils.SaveLoginPreferences("anna", null, "sale");
				Assert.Equal(new[] { "anna", "", "sale" }, new[] { "user_username", "user_pwd", "user_salt" }.Select(Storage.GetString));
			}
		}

		[Fact]
		public void SessionObjectRules()
		{
			using (var phone = Phone.Started()) {
				Storage.SetString("user_name", "Anna");
				// Setting the non-public static field to null makes the next Instance call build a
				// new session, and building it clears user_name.
				typeof(SessionObject).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
				var session = SessionObject.Instance;
				Assert.Equal(string.Empty, Storage.GetString("user_name"));
				Assert.Same(session, SessionObject.Instance);

				session.isUserLogged = false;
				Assert.True(session.userLoginStatusChanged);
				// Reading userLoginStatusChanged resets it, so it is true once after the
				// assignment and false on the next read.
				Assert.False(session.userLoginStatusChanged);

				// DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds. Moving the
				// start back by CACHE_MILLIS plus 1000 puts it one second outside the window.
				session.CacheStart = DateTime.Now.Ticks / 10000L;
				Assert.True(session.IsCacheValid());
				session.CacheStart -= ConfigProperties.CACHE_MILLIS + 1000;
				Assert.False(session.IsCacheValid());
			}
		}

		[Fact]
		public async Task AuthorizationComesFromTheBasicToken()
		{
			using (var phone = Phone.Started()) {
				SessionObject.Instance.BasicToken = "YW5uYTpwd2Q=";
				await PHttpClient.Instance.GetRequestAsync<ConfigModel.RootObject>(ConfigProperties.Draralin_Contatti, null, requiredAuth: true);
				// The header is set on the shared Client, so each request changes it for the next
				// one.
				Assert.Equal("Basic YW5uYTpwd2Q=", PHttpClient.Instance.Client.DefaultRequestHeaders.Authorization.ToString());

				// A call without requiredAuth clears the header again.
				await PHttpClient.Instance.GetRequestAsync<ConfigModel.RootObject>(ConfigProperties.Draralin_Contatti, null);
				Assert.Null(PHttpClient.Instance.Client.DefaultRequestHeaders.Authorization);

				await PHttpClient.Instance.GetByteArrayAsync("garanzia.html", requiredAuth: true);
				Assert.Equal("Basic YW5uYTpwd2Q=", PHttpClient.Instance.Client.DefaultRequestHeaders.Authorization?.ToString());
			}
		}

		[Fact]
		public void DeviceInfoAndScreenSizesComeFromTheDevice()
		{
			using (var phone = Phone.Started()) {
				var info = DependencyService.Get<IInfoService>();
				Assert.IsType<InfoService>(info);
				Assert.Equal(new[] { "gallalor.droid", "1.0", "1", "Android", "6.0", phone.Device.AndroidId, phone.Device.Model, phone.Device.Manufacturer },
					new[] { info.PackageName, info.AppVersionName, info.AppVersionCode, info.SystemName, info.SystemVersion, info.DeviceId, info.DeviceModel, info.DeviceVendor });
				Assert.Equal((1080d, 1920d), (info.DeviceScreenWidth, info.DeviceScreenHeight));
				// The screen is 1080 by 1920 pixels; at density 3 that gives 1080/3 = 360 by
				// 1920/3 = 640.
				Assert.Equal((360f, 640f, 3f), (DeviceManager.getWidth(), DeviceManager.getHeight(), DeviceManager.getDensity()));
				Assert.Equal("file:///android_asset", DependencyService.Get<IBaseUrl>().Get());
			}
		}

		[Fact]
		public void OnlyCertificatesWithoutErrorsAreTrusted()
		{
			using (var phone = Phone.Started())
			using (var key = RSA.Create(2048)) {
				// Each call makes a self-signed certificate for the given subject, valid for one
				// day and signed with the same RSA key.
				X509Certificate2 Certificate(string subject) => new CertificateRequest(subject, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddDays(1));
				// The callback is read after the start, so these checks test whatever callback the
				// start left installed.
				var callback = System.Net.ServicePointManager.ServerCertificateValidationCallback;

				Assert.False(callback(null, Certificate("CN=www.gallalor.it"), null, System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors));
				Assert.True(callback(null, Certificate("CN=www.example.com"), null, System.Net.Security.SslPolicyErrors.None));
				// A null certificate is refused even when the policy errors are None.
				Assert.False(callback(null, null, null, System.Net.Security.SslPolicyErrors.None));
			}
		}
	}
}
