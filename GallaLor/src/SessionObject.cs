/*
 * Holds app-wide session state in one lazily created shared object: login and navigation flags,
 * tokens, target values for later pages, and a cache start time that other code reads and writes
 * directly. Building that object also resets the saved profile preferences through
 * Utils.SaveProfilePreference. The login flag is paired with a one-shot change flag that reading
 * clears.
 */
using System;
using GallaLor.Utils;

namespace GallaLor
{
    public class SessionObject
    {
        public enum LPPagePath
        {
            NONE,
            MIO_VEICOLO,
            HOME
        }

        /// <summary>
        /// Private, so Instance is the only way to create it; the preference reset runs once, on
        /// the first access to Instance.
        /// </summary>
        private SessionObject()
        {
            OpenUrl = null;
            firstTimeUpload = true;
            openFormCustomerFromLink = false;
            Utils.Utils.SaveProfilePreference(null, null, null, null, null, null, null, false, null);
        }

        private static SessionObject instance;

        public static SessionObject Instance
        {
            get
            {
                // Built on first read; every later read returns the same object.
                if (instance == null)
                {
                    instance = new SessionObject();
                }

                return instance;
            }
        }

        private bool _IsItemTapped;

        public bool IsItemTapped
        {
            get
            {
                return _IsItemTapped;
            }
            set
            {
                _IsItemTapped = value;
            }
        }

        private bool _isUserLogged;
        public bool isUserLogged
        { 
            get
            {
                return _isUserLogged;
            }
            set
            {
				_isUserLogged = value; 
                // Any assignment marks a change, even one that repeats the current value.
                _userLoginStatusChanged = true;
            }
        }

        private bool _userLoginStatusChanged;

        public bool userLoginStatusChanged {
            get {
                // One-shot: true only on the first read after isUserLogged is set, then false
                // until the next set.
                var temp = _userLoginStatusChanged;
                _userLoginStatusChanged = false;
                return temp;
            } 
        }

        private bool _isShortcut;
        public bool IsShortcut
        {
            get { return _isShortcut; }
            set { _isShortcut = value; }
        }

        public string OpenUrl;
        public string PushToken;
        public bool firstTimeUpload;
        public string TargaPerSinistriApriNuovo;

        internal long CacheStart;

        public bool IsCacheValid()
        {
            // CacheStart must hold DateTime.Now ticks divided the same way.
            var now = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            // The bound is inclusive: if CacheStart is 5000 ms ago, the cache is valid only when
            // CACHE_MILLIS is at least 5000. While CacheStart is still 0, the gap is the whole
            // tick count in milliseconds.
            return now - CacheStart <= ConfigProperties.CACHE_MILLIS;
        }
        public LPPagePath NavPath;
        public bool openFormCustomerFromLink;
        public string TargaPerSinistriList;
        public string TargaPerTicketList;
        public string IdOrdinePerTicketList;

        public void GetChatPage()
        {
        }

        public void GetTracciaRichiesta()
        {
            // Sets the flag on the shared instance, which is this object whenever it is reached
            // through Instance.
            Instance.openFormCustomerFromLink = true;
        }

        internal byte[] DocumentData = null;
		internal string BasicToken;
        internal bool ClickNewsBlocked;

        internal string Username;
	    internal bool IsIntentDetail;

	    internal bool IsIntro;
    }
}
