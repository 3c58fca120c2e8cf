/*
 * Groups two caches built from the same controller connection, one of cached information and one
 * of RAPID data. Both are created once in the constructor and exposed through read-only
 * properties.
 */
using RobotStudio.Services.RobApi;
namespace RobotStudio.Services.RobApi.Cached {
    public class RobCached {
        public RobCached(RobControllerConnection conn) {
            _information = new RobCachedInformation(conn);
            _robDataCache = new RobDataCache(conn);
        }

        private RobCachedInformation _information;
        private RobDataCache _robDataCache;
        public RobCachedInformation Information { get { return _information; } }
        public RobDataCache RobData { get { return _robDataCache; } }
    }
}
