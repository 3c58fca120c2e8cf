/*
 * Storage format codes passed as the stgfmt argument of StgOpenStorageEx.
 */
namespace RobotStudio.API.Persistence
{
    public enum STGFMT
    {
        STGFMT_STORAGE = 0,
        STGFMT_FILE = 3,
        STGFMT_ANY = 4,
        STGFMT_DOCFILE = 5
    }
}
