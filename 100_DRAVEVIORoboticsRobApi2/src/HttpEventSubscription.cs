/*
 * Records one event subscription: its URL, the handler to call, a priority starting at "1" and a
 * group that stays null until SetSubscriptionGroup assigns it.
 */
namespace DRAVEVIO.Robotics.RobApi2
{
    internal class HttpEventSubscription
    {
        public HttpEventSubscription(string url, HtmlEventHandler handler)
        {
            Handler = handler;
            Url = url;

        }
        public string Url { get; private set; }
        public string Priority { get; internal set; } = "1";
        public string Group { get; private set; }
        internal HtmlEventHandler Handler { get; private set; }

        internal void SetSubscriptionGroup(string group)
        {
            Group = group;
        }
       
    }
}
