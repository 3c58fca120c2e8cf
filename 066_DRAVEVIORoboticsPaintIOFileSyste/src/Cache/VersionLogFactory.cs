/*
 * Holds the process-wide version log settings behind a lazily created instance. Each GetVersionLog
 * call builds a new IVersionLog from those settings. Configure replaces the settings object: logs
 * already built keep the paths they were given, while CmdVersionLog rereads the script path from
 * Current on every process start.
 */
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git;
using System;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    public class VersionLogFactory
    {
        private VersionLogSettings _settings = new VersionLogSettings();
        private static VersionLogFactory _current;

        public static VersionLogFactory Current
        {
            get
            {
                if (_current== null)
                {
                    _current = new VersionLogFactory();
                }
                return _current;
            }
        }

        private VersionLogFactory()
        {
        }

        internal VersionLogSettings Settings
        {
            get
            {
                return _settings;
            }
        }

        public IVersionLog GetVersionLog()
        {
            // Type is matched case-insensitively, so git, File and CMD all work; the default None
            // and any unknown value give EmptyVersionLog. A null Type throws here.
            switch (_settings.Type.ToUpper())
            {
                case "GIT":
                    return new DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git.GitVersionLog();
                case "FILE":
                    return GetFileChangeLog();
                case "CMD":
                    return GetCmdChangeLog();
                default:
                    return new EmptyVersionLog();
            }
        }

        private IVersionLog GetCmdChangeLog()
        {
            return new CmdVersionLog(this._settings.CmdProcessPath, this._settings.CmdScriptUseFile);
        }

        private IVersionLog GetFileChangeLog()
        {
            // One log per cache, since each log writes its own cache's id; they share the file.
            return new FileChangeLog(_settings.PlantStructurePath);
        }

        public IVersionLogHistory GetVersionLogHistory(CacheFileService fileServices)
        {
            // Returns the service's own log when it supports history, otherwise null; no separate
            // history object is created.
            if(fileServices.VersionLog is IVersionLogHistory logHistory)
            {
                return logHistory;
            }
            else
            {
                return null;
            }
        }


        public void Configure(VersionLogSettings settings)
        {
            _settings = settings;
        }
    }
}
