/*
 * Mode flags combined with | for the grfMode argument of StgOpenStorageEx; STG_DIRECT, STG_READ
 * and STG_FAILIFTHERE are all 0, the implied defaults, so STG_READWRITE | STG_SHARE_EXCLUSIVE is 2
 * | 16 = 18.
 */
using System;

namespace RobotStudio.API.Persistence
{
    [FlagsAttribute]
    public enum STGM
    {
        STG_DIRECT = 0,
        STG_TRANSACTED = 65536,
        STG_SIMPLE = 134217728,
        STG_READ = 0,
        STG_WRITE = 1,
        STG_READWRITE = 2,
        STG_SHARE_DENY_NONE = 64,
        STG_SHARE_DENY_READ = 48,
        STG_SHARE_DENY_WRITE = 32,
        STG_SHARE_EXCLUSIVE = 16,
        STG_PRIORITY = 262144,
        STG_DELETEONRELEASE = 67108864,
        STG_NOSCRATCH = 1048576,
        STG_CREATE = 4096,
        STG_CONVERT = 131072,
        STG_FAILIFTHERE = 0,
        STG_NOSNAPSHOT = 2097152,
        STG_DIRECT_SWMR = 4194304
    }
}
