/*
 * Caches an IPS's data-access tag metadata and the channel info of its brush devices, and does so
 * only while the IPS is connected. OnUpdateCache starts a tag browse whose callback,
 * OnBrowseTagsComplete, replaces the tag list, then rebuilds the brush list from BrushDevices. The
 * base class reads and swaps the stored data through the CacheData property.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Cache;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System.Collections.Generic;
using System.Linq;
namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
  public class IPSCache : CacheBase
  {
    private IPS _IPS;
    private IPSCacheData _cacheData = new IPSCacheData();
    public IPSCache(string cachePath, IPS ips) : base(cachePath)
    {
      _IPS = ips;
    }
    protected override void OnUpdateCache()
    {
      if (_IPS.Connected)
      {
        PluginAPI.Logger.Internal.LogDebugMessage(_IPS.Name, "Started caching DataAccessTags");
        // The tag list is filled in by the callback, not here, and the brush info below is rebuilt
        // apart from it.
        _IPS.DataServer.BrowseTags(null, OnBrowseTagsComplete);

        // fetch BrushChannelInfo for applicators
        _cacheData.BrushDeviceInfo.Clear();
        if (_IPS.BrushDevices != null)
        {
          foreach (var applicator in _IPS.BrushDevices)
          {
            var channels = new List<BrushChannelInfo>();
            foreach (var channel in applicator.Channels)
            {
              channels.Add(new BrushChannelInfo(channel.Name, channel.Unit, channel.Min, channel.Max));
            }
            // Path comes from a cast to BrushDevice, so every entry in BrushDevices must be of
            // that type.
            _cacheData.BrushDeviceInfo.Add(new BrushDeviceInfo(applicator.Name, ((BrushDevice)applicator).Path, channels));
          }
        }
      }
    }
    private void OnBrowseTagsComplete(IDataServer server, IEnumerable<TagMetadata> tags, SearchResult result)
    {
      _cacheData.DataAccessTags = tags.ToList<TagMetadata>();
      PluginAPI.Logger.Internal.LogDebugMessage(_IPS.Name, "Finished caching DataAccessTags - returned {0} tags", tags.Count());
    }
    protected override CacheData CacheData
    {
      get { return _cacheData; }
      // A value that is not an IPSCacheData is stored as null, because the cast uses as.
      set { _cacheData = value as IPSCacheData; }
    }
    internal IList<BrushDeviceInfo> BrushDeviceInfo
    {
      // Read from the cache file the first time, as DataAccessTags is. Callers get a read-only
      // view, so they cannot alter the cached brush data.
      get { Load(); return _cacheData.BrushDeviceInfo.AsReadOnly(); }
    }
  }
}
