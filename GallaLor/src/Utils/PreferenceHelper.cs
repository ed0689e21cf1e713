/*
 * Two static helpers work over the SimpleStorage key-value store obtained from DependencyService.
 * Crypto derives an AES key from a secret and a salt, then encrypts or decrypts UTF-8 text with
 * AES-CBC and PKCS7 padding; its Custom variants share one salt stored under "key_salt". Utils
 * builds news URLs, chooses which page to open from the stored comma-separated plate and order
 * lists, and writes profile and login fields to storage, storing null or empty values as empty
 * strings.
 */
using System;
using System.Text;
using Xamarin.Forms;

namespace GallaLor.Utils
{
	public static class Crypto
	{
		/// <summary>
		/// Returns lengthInBytes random bytes from the platform generator; the Custom methods ask
		/// for 16.
		/// </summary>
		public static byte[] CreateSalt (int lengthInBytes)
		{
			return PCLCrypto.WinRTCrypto.CryptographicBuffer.GenerateRandom (lengthInBytes);
		}

		/// <summary>
		/// The result is the same for the same password, salt, length and iterations, which is what
		/// lets decryption rebuild the encryption key. The default 32 bytes gives an AES-256 key.
		/// </summary>
		public static byte[] CreateDerivedKey (string password, byte[] salt, int keyLengthInBytes = 32, int iterations = 1000)
		{
			var key = PCLCrypto.NetFxCrypto.DeriveBytes.GetBytes (
				          password: password,     // Source of entropy.
				          salt: salt,             // Salt ensures each iteration is unique.
				          iterations: iterations, // Increase to increase cost of key generation.
				          cb: keyLengthInBytes    // Length of key in bytes.
			          );		

			return key;
		}

		/// <summary>
		/// Ciphertext is padded to whole 16-byte blocks: a 5-byte UTF-8 string gives 16 bytes, and
		/// a 16-byte string gives 32 because PKCS7 always adds padding.
		/// </summary>
		public static byte[] EncryptAes (string data, string secretKey, byte[] salt)
		{
			var derivedKey = CreateDerivedKey (secretKey, salt, keyLengthInBytes: 32, iterations: 1000);

			var algorithm = PCLCrypto.WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm (PCLCrypto.SymmetricAlgorithm.AesCbcPkcs7);
			var cryptoKey = algorithm.CreateSymmetricKey (derivedKey);

			var encrypted = PCLCrypto.WinRTCrypto.CryptographicEngine.Encrypt (
				key: cryptoKey,
				data: Encoding.UTF8.GetBytes (data),
				iv: null);		                      // Default initialization vector.

			return encrypted;
		}

		public static byte[] EncryptAesCustom (string data, string secretKey)
		{
			byte[] salt =  null;
			// When no salt is stored, the first Custom call of either kind creates a 16-byte salt
			// and stores it Base64-encoded. Later calls reuse that salt, so the derived key stays
			// the same across launches.
			var stSalt = DependencyService.Get<SimpleStorage> ().GetString ("key_salt");
			if (stSalt != null && !stSalt.Equals (string.Empty)) {
				salt = Convert.FromBase64String (stSalt);
			} else {
				salt = CreateSalt (16);
				DependencyService.Get<SimpleStorage> ().SetString ("key_salt", Convert.ToBase64String(salt));
                    
			}
			var derivedKey = CreateDerivedKey (secretKey, salt, keyLengthInBytes: 32, iterations: 1000);

			var algorithm = PCLCrypto.WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm (PCLCrypto.SymmetricAlgorithm.AesCbcPkcs7);
			var cryptoKey = algorithm.CreateSymmetricKey (derivedKey);

			var encrypted = PCLCrypto.WinRTCrypto.CryptographicEngine.Encrypt (
				key: cryptoKey,
				data: Encoding.UTF8.GetBytes (data),
				iv: null);		

			return encrypted;
		}

		public static string DecryptAes (byte[] data, string secretKey, byte[] salt)
		{
			var derivedKey = CreateDerivedKey (secretKey, salt, keyLengthInBytes: 32, iterations: 1000);

			var algorithm = PCLCrypto.WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm (PCLCrypto.SymmetricAlgorithm.AesCbcPkcs7);
			var cryptoKey = algorithm.CreateSymmetricKey (derivedKey);

			// Passes the same null iv as the encrypt methods, so both sides use one vector.
			var decrypted = PCLCrypto.WinRTCrypto.CryptographicEngine.Decrypt (
				                key: cryptoKey,
				                data: data,
				                iv: null);

			return Encoding.UTF8.GetString (decrypted, 0, decrypted.Length);
		}

		public static string DecryptAesCustom (byte[] data, string secretKey)
		{
			byte[] salt = null;
			var stSalt = DependencyService.Get<SimpleStorage> ().GetString ("key_salt");
			if (stSalt != null && !stSalt.Equals (string.Empty)) {
				salt = Convert.FromBase64String (stSalt);
			} else {
				// If the stored salt is missing here, a new one is created and stored, and data
				// encrypted under an earlier salt can no longer be decrypted with it.
				salt = CreateSalt (16);
				DependencyService.Get<SimpleStorage> ().SetString ("key_salt", Convert.ToBase64String(salt));

			}
			var derivedKey = CreateDerivedKey (secretKey, salt, keyLengthInBytes: 32, iterations: 1000);

			var algorithm = PCLCrypto.WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm (PCLCrypto.SymmetricAlgorithm.AesCbcPkcs7);
			var cryptoKey = algorithm.CreateSymmetricKey (derivedKey);

			var decrypted = PCLCrypto.WinRTCrypto.CryptographicEngine.Decrypt (
				                key: cryptoKey,
				                data: data,
				                iv: null);

			return Encoding.UTF8.GetString (decrypted, 0, decrypted.Length);
		}
	}

	public class Utils
	{



		public Utils ()
		{
		}

		/// <summary>
		/// Keeps only the text between the first and second '=': "a=17" gives NEWS_BASE_URL + "17"
		/// + NEWS_EXTENSION, and "a=17=x" also uses "17". An origin with no '=' makes list[1] throw
		/// IndexOutOfRangeException.
		/// </summary>
		public static string getNewsDetailURL(string origin){
			var finalUrl = string.Empty;

			string[] list = origin.Split('=');
			finalUrl = ConfigProperties.NEWS_BASE_URL + list [1] + ConfigProperties.NEWS_EXTENSION;

			return finalUrl;
		}


		/// <summary>
		/// Returns true for a logged-in user when either stored list has more than one entry, or
		/// when each list has exactly one. For example, plates "AB1,CD2" with no orders give true,
		/// while plate "AB1" with no orders gives false. A user who is not logged in, or any
		/// exception, gives false.
		/// </summary>
		public static bool ShowPreviewTargaAndOrderLists(){
			char[] delimiterChars = { ',' };
			bool showPreview = false;
			if (SessionObject.Instance.isUserLogged) {
				try{
					var myListTargaString =
						DependencyService.Get<SimpleStorage>().GetString("user_list_for_targa");
					string[] myListTarga = new string[]{};
					if (myListTargaString != null && myListTargaString.Length > 0) {
						// RemoveEmptyEntries drops blanks, so "x,,y" counts as 2 entries and ","
						// as 0; a null or empty stored string stays an empty array.
						myListTarga = myListTargaString.Split (delimiterChars, StringSplitOptions.RemoveEmptyEntries);
					}

					var myListOrdiniString =
						DependencyService.Get<SimpleStorage>().GetString("user_list_for_ordini");
					string[] myListOrdini = new string[]{};
					if (myListOrdiniString != null && myListOrdiniString.Length > 0) {
						myListOrdini = myListOrdiniString.Split (delimiterChars, StringSplitOptions.RemoveEmptyEntries);
					}

					if (myListTarga.Length > 1 || myListOrdini.Length > 1 || (myListOrdini.Length == 1 && myListTarga.Length == 1) ) {
						showPreview = true;
					}
				}catch(Exception exc){
					return false;
				}

			}
			return showPreview;
		}

		/// <summary>
		/// Returns the only order entry when there is exactly one order and no plate, and null
		/// otherwise. For a logged-in user this method, ShowVehiclePage and
		/// ShowPreviewTargaAndOrderLists never select together, and when both lists are empty none
		/// of them selects anything.
		/// </summary>
		public static string ShowOrderPage(){
			char[] delimiterChars = { ',' };
			string pageKey = null;
			if (SessionObject.Instance.isUserLogged) {
				try{
					var myListTargaString =
						DependencyService.Get<SimpleStorage>().GetString("user_list_for_targa");
					string[] myListTarga = new string[]{};
					if (myListTargaString != null && myListTargaString.Length > 0) {
						myListTarga = myListTargaString.Split (delimiterChars, StringSplitOptions.RemoveEmptyEntries);
					}

					var myListOrdiniString =
						DependencyService.Get<SimpleStorage>().GetString("user_list_for_ordini");
					string[] myListOrdini = new string[]{};
					if (myListOrdiniString != null && myListOrdiniString.Length > 0) {
						myListOrdini = myListOrdiniString.Split (delimiterChars, StringSplitOptions.RemoveEmptyEntries);
					}

					if (myListOrdini.Length == 1 && myListTarga.Length == 0 ) {
						pageKey = myListOrdini [0];
					}
				}catch(Exception exc){

				}

			}
			return pageKey;
		}

		/// <summary>
		/// Mirrors ShowOrderPage: returns the only plate when there is exactly one plate and no
		/// order, and null otherwise, including when reading storage throws.
		/// </summary>
		public static string ShowVehiclePage(){
			char[] delimiterChars = { ',' };
			string pageKey = null;
			if (SessionObject.Instance.isUserLogged) {
				try{
					var myListTargaString =
						DependencyService.Get<SimpleStorage>().GetString("user_list_for_targa");
					string[] myListTarga = new string[]{};
					if (myListTargaString != null && myListTargaString.Length > 0) {
						myListTarga = myListTargaString.Split (delimiterChars, StringSplitOptions.RemoveEmptyEntries);
					}

					var myListOrdiniString =
						DependencyService.Get<SimpleStorage>().GetString("user_list_for_ordini");
					string[] myListOrdini = new string[]{};
					if (myListOrdiniString != null && myListOrdiniString.Length > 0) {
						myListOrdini = myListOrdiniString.Split (delimiterChars, StringSplitOptions.RemoveEmptyEntries);
					}

					if (myListOrdini.Length == 0 && myListTarga.Length == 1 ) {
						pageKey = myListTarga [0];
					}
				}catch(Exception exc){
					
				}

			}
			return pageKey;
		}

		/// <summary>
		/// Every field is written on each call, so a null or empty argument clears the stored value
		/// instead of keeping the old one. Targa goes to "user_targa_nordine", and
		/// targaPerSinistri, empty by default, goes to "user_targa".
		/// </summary>
		public static void SaveProfilePreference(string CustomerCode, string Targa,string Name, string Surname, string email, string Telephone, string RagioneSociale, bool selectTrattamentoDati, string targaPerSinistri =""){
			if (!string.IsNullOrEmpty(CustomerCode)) {
				DependencyService.Get<SimpleStorage>().SetString("user_codice_cliente", CustomerCode);
			}else{
				DependencyService.Get<SimpleStorage>().SetString("user_codice_cliente", string.Empty);
			}

			if (!string.IsNullOrEmpty(Targa)) {
				DependencyService.Get<SimpleStorage>().SetString("user_targa_nordine", Targa);
			}else{
				DependencyService.Get<SimpleStorage>().SetString("user_targa_nordine", string.Empty);
			}

			if (!string.IsNullOrEmpty (targaPerSinistri)) {
				DependencyService.Get<SimpleStorage>().SetString("user_targa", targaPerSinistri);
			}else{
				DependencyService.Get<SimpleStorage>().SetString("user_targa", string.Empty);
			}

			if (!string.IsNullOrEmpty(Name)) {
				DependencyService.Get<SimpleStorage>().SetString("user_name", Name);
			}else{
				DependencyService.Get<SimpleStorage>().SetString("user_name", string.Empty);
			}

			if (!string.IsNullOrEmpty(Surname)) {
				DependencyService.Get<SimpleStorage>().SetString("user_surname", Surname);
			}else{
				DependencyService.Get<SimpleStorage>().SetString("user_surname", string.Empty);
			}

			// Either of the two exact marker strings is stored as empty, like a missing email; the
			// comparison is case-sensitive.
			if (!string.IsNullOrEmpty(email) && !email.Equals("SBIANCO PER BLOCCO INVIO MAIL") && !email.Equals("sbianco forzato per test")) {
				DependencyService.Get<SimpleStorage>().SetString("user_email", email);
			}else {
				DependencyService.Get<SimpleStorage>().SetString("user_email", string.Empty);
			}

			if (!string.IsNullOrEmpty(Telephone)) {
				DependencyService.Get<SimpleStorage>().SetString("user_tel_number", Telephone);
			}else{
				DependencyService.Get<SimpleStorage>().SetString("user_tel_number", string.Empty);
			}

			if (!string.IsNullOrEmpty(RagioneSociale)) {
				DependencyService.Get<SimpleStorage>().SetString("user_ragioneSociale", RagioneSociale);
			}else{
				DependencyService.Get<SimpleStorage>().SetString("user_ragioneSociale", string.Empty);
			}

			DependencyService.Get<SimpleStorage>().SetBool("user_trattamento_dati", selectTrattamentoDati);

		}

		/// <summary>
		/// Follows the same overwrite rule as SaveProfilePreference: each of the three keys is set
		/// on every call, and is stored empty when its argument is null or empty.
		/// </summary>
		public static void SaveLoginPreferences(string Username, string Password, string Salt)
		{

			if(!string.IsNullOrEmpty(Username)){
				DependencyService.Get<SimpleStorage>().SetString("user_username", Username);
			}else{
				DependencyService.Get<SimpleStorage>().SetString("user_username", string.Empty);
			}

			if (!string.IsNullOrEmpty(Password)) {
				DependencyService.Get<SimpleStorage>().SetString("user_pwd", Password);
			}else{
				DependencyService.Get<SimpleStorage>().SetString("user_pwd", string.Empty);
			}

			if (!string.IsNullOrEmpty(Salt)) {
				DependencyService.Get<SimpleStorage>().SetString("user_salt", Salt);
			}else{
				DependencyService.Get<SimpleStorage>().SetString("user_salt", string.Empty);
			}
		}
	}
}
