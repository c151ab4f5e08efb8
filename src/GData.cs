/*
 * Creates one shared instance on first access to the instance property and keeps a WPers value
 * that the constructor fixes at NO_PERS_ENABLED, which callers can read or test.
 */
namespace com.renvolor.RFIDLibrary
{
    internal class GData
    {
        private static GData _instance;
        private readonly WPers _wpers;
        public static GData instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GData();
                }
                return _instance;
            }
        }

        public WPers getActiveWPers()
        {
            return _wpers;
        }

        public bool isWPersActive(WPers wpers)
        {
            // True when any bit of wpers is also set in the stored value, so with NO_PERS_ENABLED
            // (0) stored it always returns false.
            return (_wpers & wpers) > 0;
        }

        private GData()
        {
            _wpers = WPers.NO_PERS_ENABLED;
        }
    }
}
