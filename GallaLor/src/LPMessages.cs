/*
 * Holds string keys shared by the senders and receivers of app messages. JournalWebViewPage
 * subscribes to NEWS_LOADED through MessagingCenter; that key is the only public one and the rest
 * are internal. Sender and subscriber must use the same field, because a different string counts
 * as a different message.
 */
namespace GallaLor
{
	public static class LPMessages
	{
		internal static readonly string DATA_LOADER = "dataLoaded";
		internal static readonly string ALERT_SERVIZI_KO = "alertDialogService";
		internal static readonly string ALERT_DATI_NON_PRESENTI = "alertDialogNoData";
		internal static readonly string ALERT_SERVIZI_KO_GOTO_HOME = "alertDialogWithRedirect";
		internal static readonly string GOTO_HOME = "goToHome";
		internal static readonly string MSG_NEWS_NOT_AVAIL = "newsDetailNotAvailable";
		internal static readonly string REGISTRAZIONE_COMPLETATA = "registrazioneCompletata";
		internal static readonly string NO_CONNESSIONE = "alertDialogNetwork";

		internal static readonly string SET_IS_BUSY = "SetIsBusy";
		internal static readonly string FETCH_DATA = "fetchDataFromList";
		internal static readonly string GOTO_PROFILE = "goToProfilePanel";
		internal static readonly string OPEN_MEDIAPICKER = "callChooseMediaPicker";

		internal static readonly string GOTO_NEXT_PAGE_VIEW_MODEL = "goToSinistriNextViewModel";
		internal static readonly string ALERT_GENERICO = "alertDialog";
		internal static readonly string GOTO_NEXT_PAGE = "goToSinistriNext";

		internal static readonly string GOTO_NEXT_STEP = "goToNextStepFromViewModel";
		/// <summary>
		/// Public, so code outside this assembly can send this message or subscribe to it.
		/// </summary>
		public static readonly string NEWS_LOADED = "newsLoaded";
	}
}
