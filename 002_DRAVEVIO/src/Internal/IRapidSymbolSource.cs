/*
 * A named, Url-bound RAPID symbol source that also exposes its task and its block Url.
 */
using System.ComponentModel;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;

namespace Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal interface IRapidSymbolSource : IUrlBoundObject, INamedObject
    {
        RapidTask Task { get; }

        Url BlockUrl { get; }
    }
}
