namespace GallaLor
{
	/// <summary>
	/// The app's settings. URL_PROD_SITE defaults to the web service stand-in on this machine; the
	/// page addresses follow it.
	/// </summary>
	public static class ConfigProperties
	{
		public static bool Produzione = false;
		public static string URL_PROD_SITE = "http://127.0.0.1:5080";
		public const bool NO_AUTH = false;

		// The message HttpClient gives when its 30 s timeout cancels a request.
		public static readonly string TASK_CANCELLED = "The request was canceled due to the configured HttpClient.Timeout of 30 seconds elapsing.";
		public static readonly long CACHE_MILLIS = 5 * 60 * 1000;

		public static readonly string Draralin_Vetrina = "vetrina";
		public static readonly string Draralin_Contatti = "contatti";
		public static readonly string Draralin_RichiediInfo = "richiediInfo";

		public static string URL_GARANZIE => URL_PROD_SITE + "/garanzia.html";
		public static string URL_CONDIZIONI => URL_PROD_SITE + "/promozioni.html";
		public static string NEWS_BASE_URL => URL_PROD_SITE + "/news/";
		public static readonly string NEWS_EXTENSION = ".html";

		public static readonly bool CRASHREPORT_ENABLED = true;
		public static readonly string CRASH_REPORT_KEY_ANDR = "gallalor-android";
	}
}
