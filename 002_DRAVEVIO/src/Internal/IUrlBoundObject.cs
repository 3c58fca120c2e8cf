/*
 * An object addressed by a single Url.
 */
using System.ComponentModel;
using DRAVEVIO.Robotics;

namespace Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal interface IUrlBoundObject
    {
        Url Url { get; }
    }
}
