/*
 * Builds and tracks replicas, each of which wraps a caller's file service in a local cache rooted
 * under "Replica" and hands it to a RobViewReplica. The factory also serves as a static hub whose
 * internal On* methods forward replica events to subscribers and log any exception a handler
 * throws. Replicas are indexed by name through weak references. Stale entries are removed only
 * when CreateReplica or GetReplica meets them. Deletion raises the removal event, drops the cache,
 * recursively clears the replica's temp storage, and then forgets the name.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Replica
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.ComponentModel;

  using DRAVEVIO.Robotics.Paint.IO.FileSystem;
  using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache;
  using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git;
  using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Local;
  using DRAVEVIO.Robotics.Paint.RobView.Replica.TempStorage;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

  public class RobViewReplicaFactory
  {
    /// <summary>
    /// Keyed by replica name; weak references do not keep a replica alive, so an entry can point at
    /// a collected object until it is next looked up.
    /// </summary>
    private static Dictionary<string, WeakReference> _replicas;

    public static event EventHandler<ReplicaCreatedOrRemovedEventArgs> ReplicaCreatedOrRemoved;
    public static event EventHandler<ReplicaUpdateEventArgs> BeforePut;
    public static event EventHandler<ReplicaUpdateEventArgs> AfterPut;
    public static event EventHandler<ReplicaUpdateEventArgs> BeforeGet;
    public static event EventHandler<ReplicaUpdateEventArgs> AfterGet;
    public static event EventHandler<ReplicaUpdateEventArgs> BeforeDelete;
    public static event EventHandler<ReplicaUpdateEventArgs> AfterDelete;
    public static event EventHandler<ReplicaUpdateEventArgs> BeforeRename;
    public static event EventHandler<ReplicaUpdateRenameEventArgs> AfterRename;
    public static event EventHandler<LocalCacheDeletionPathEventArgs> LocalCacheDeletionPath;

    static RobViewReplicaFactory()
    {
      _replicas = new Dictionary<string, WeakReference>();
      // Reads RobViewTempStorage.Current once during type initialization; the value is not kept.
      RobViewTempStorage theRobViewTempStorage = RobViewTempStorage.Current;
    }

    /// <summary>
    /// For every replica in temp storage, asks the converter for a cache matching the current
    /// watcher setting; a null result leaves that replica untouched, otherwise replication is
    /// stopped around the swap so it never runs on a half-replaced cache.
    /// </summary>
    public static void GitCacheChanger()
    {
      GitCacheConverter.BeforeGitCacheConverter();
      foreach (RobViewReplica replica in RobViewTempStorage.RobviewReplicasList)
      {
        CacheFileService cfs = GitCacheConverter.Convert(GitSettingsManager.WatcherOn, replica.CacheFileService);
        if (cfs != null)
        {
          replica.StopReplication();
          replica.CacheFileService = cfs;
          replica.StartReplication();
        }
      }
      GitCacheConverter.AfterGitCacheConverter();
    }

    internal static void OnReplicaCreatedOrRemoved(object sender, ReplicaCreatedOrRemovedEventArgs e)
    {
      // A throwing handler stops the rest of the multicast invocation list and is only logged, so
      // callers never see subscriber failures; the other On* methods below follow the same
      // pattern.
      try
      {
        if (ReplicaCreatedOrRemoved != null)
        {
          ReplicaCreatedOrRemoved(sender, e);
        }
      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
      }
    }

    internal static void OnBeforePut(object sender, ReplicaUpdateEventArgs e)
    {
      try
      {
        if (BeforePut != null)
        {
          BeforePut(sender, e);
        }
      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
      }
    }

    internal static void OnAfterPut(object sender, ReplicaUpdateEventArgs e)
    {
      try
      {
        if (AfterPut != null)
        {
          AfterPut(sender, e);
        }
      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
      }
    }

    internal static void OnBeforeGet(object sender, ReplicaUpdateEventArgs e)
    {
      try
      {
        if (BeforeGet != null)
        {
          BeforeGet(sender, e);
        }
      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
      }
    }

    internal static void OnAfterGet(object sender, ReplicaUpdateEventArgs e)
    {
      try
      {
        if (AfterGet != null)
        {
          AfterGet(sender, e);
        }
      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
      }
    }

    internal static void OnBeforeDelete(object sender, ReplicaUpdateEventArgs e)
    {
      try
      {
        if (BeforeDelete != null)
        {
          BeforeDelete(sender, e);
        }
      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
      }
    }

    internal static void OnAfterDelete(object sender, ReplicaUpdateEventArgs e)
    {
      try
      {
        if (AfterDelete != null)
        {
          AfterDelete(sender, e);
        }
      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
      }
    }

    internal static void OnBeforeRename(object sender, ReplicaUpdateEventArgs e)
    {
      try
      {
        if (BeforeRename != null)
        {
          BeforeRename(sender, e);
        }
      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
      }
    }

    internal static void OnAfterRename(object sender, ReplicaUpdateRenameEventArgs e)
    {
      try
      {
        if (AfterRename != null)
        {
          AfterRename(sender, e);
        }
      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
      }
    }

    /// <summary>
    /// The type check is exact, so a subclass of CacheFileService passes; only a plain
    /// CacheFileService is rejected, whichever factory is chosen.
    /// </summary>
    private static CacheFileService GetCacheFileService(FileService fileService, string replicaName, string root)
    {
      // When WatcherOn converts to true, the Git factory builds the cache; otherwise the plain
      // cache factory does, both under root\Replica with the replica name.
      if (System.Convert.ToBoolean(GitSettingsManager.WatcherOn))
      {
        if (fileService.GetType() == typeof(CacheFileService))
        {
          throw new ArgumentException("Argument of type CacheFileService is not valid");
        }
        else
        {
          return GitFactory.Current.CreateLocalCache(fileService, replicaName, Path.Combine(root, "Replica"), false);
        }
      }
      else
      {
        if (fileService.GetType() == typeof(CacheFileService))
        {
          throw new ArgumentException("Argument of type CacheFileService is not valid");
        }
        else
        {
          return CacheFactory.Current.CreateLocalCache(fileService, replicaName, Path.Combine(root, "Replica"), false);
        }
      }
    }

    public static IReplica CreateReplica(FileService fileService, IMachine machine, string replicaName, ReplicatorElement replicaElement, string root, params string[] exclusionFilter)
    {
      CacheFileService cfs = GetCacheFileService(fileService, replicaName, root);
      // Each exclusion entry is added as given; an empty params array adds none.
      foreach (string directory in exclusionFilter)
      {
        cfs.AddExclusionFilter(directory);
      }
      // Debug messages keep the cache's default unless the API and its config are both available.
      if ((RobView.API != null) && (RobView.API.Config != null))
        cfs.ShowDebugMessages = RobView.API.Config.ShowReplicatorDebugMessages;

      RobViewReplica replica = new RobViewReplica(cfs, machine, root, replicaElement);  
      OnReplicaCreatedOrRemoved(null, new ReplicaCreatedOrRemovedEventArgs(replica, true));
      WeakReference existing;
      // A dead entry under the same name is dropped first, so a name can be reused once its
      // earlier replica has been collected.
      if (_replicas.TryGetValue(replicaName, out existing) && !existing.IsAlive)
      {
        _replicas.Remove(replicaName);
      }
      // Dictionary.Add throws on a live duplicate replicaName, and by then the created event has
      // already been raised.
      _replicas.Add(replicaName, new WeakReference(replica));
      return replica;
    }

    public static IReplica GetReplica(string replicaId)
    {
      // Returns null for an unknown id and for a collected one, removing the dead entry in that
      // case.
      if (_replicas.ContainsKey(replicaId))
      {
        WeakReference wr = _replicas[replicaId];
        if (!wr.IsAlive)
        {
          _replicas.Remove(replicaId);
        }
        else
        {
          return _replicas[replicaId].Target as IReplica;
        }
      }
      return null;
    }

    public static void DeleteReplica(IReplica replica)
    {
      // The replica must be a RobViewReplica: the "as" gives a null replica in the event args
      // otherwise, and the direct cast on the next line then throws after the event has already
      // been raised.
      OnReplicaCreatedOrRemoved(null, new ReplicaCreatedOrRemovedEventArgs(replica as RobViewReplica, false));
      CacheFactory.Current.DeleteCache(((RobViewReplica)replica).CacheId);
      DeleteTempStorage(replica);
      // The name is removed last, after the cache and temp storage deletion have returned.
      _replicas.Remove(replica.Name);
    }

    private static void DeleteTempStorage(IReplica replica)
    {      
      if (Directory.Exists(replica.TempStorage.Root))
      {        
        DeleteDirectory(replica.TempStorage.Root);       
      }
    }

    public static void DeleteDirectory(string target_dir)
    {
      // The handler list is snapshotted once per call; every recursive call takes its own
      // snapshot.
      EventHandler<LocalCacheDeletionPathEventArgs> realStub = LocalCacheDeletionPath;
      if (realStub != null)
      {
        // The directory is announced with true and each file with false before deletion. Example:
        // A holding file f and subfolder B with file g yields A(true), f(false), B(true),
        // g(false), then g, B and A are deleted.
        realStub(null, new LocalCacheDeletionPathEventArgs(target_dir, true));
      }
      string[] files = Directory.GetFiles(target_dir);
      string[] dirs = Directory.GetDirectories(target_dir);

      foreach (string file in files)
      {
        if (realStub != null)
        {
          realStub(null, new LocalCacheDeletionPathEventArgs(file, false));
        }
        // Attributes are reset to Normal so read-only files can be deleted.
        System.IO.File.SetAttributes(file, FileAttributes.Normal);
        System.IO.File.Delete(file);
      }

      foreach (string dir in dirs)
      {
        DeleteDirectory(dir);
      }

      // Non-recursive delete succeeds only because the loops above have already emptied the
      // directory.
      Directory.Delete(target_dir, false);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void DeleteReplica(string cacheId)
    {
      OnReplicaCreatedOrRemoved(null, new ReplicaCreatedOrRemovedEventArgs(cacheId, false));
      CacheFactory.Current.DeleteCache(cacheId);
    }
  }
}
