/*
 * Lists the RAPID tasks on the controller and gives each one a route back to the RAPID domain.
 * GetTasksAsync issues a fresh GET on every call, wraps each returned resource as a RobTask that
 * holds this domain, and sorts the tasks by self link. The form helpers only look up named forms
 * through the base class.
 */
using DRAVEVIO.Robotics.RobApi2.Parser;
using DRAVEVIO.Robotics.RobApi2.Parser.Forms;

using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2.Paint.Rapid.Symbol
{
    public class TaskDomain : ResourceBase<EventArgs>
    {
        private string _baseUrl;
        private RwsTransport _transport;
        private RapidDomain _rapidDomain;

        public string BaseUrl
        {
            get
            {
                return _baseUrl;
            }
            set
            {
                _baseUrl = value;
            }
        }

        /// <summary>
        /// Relative tasks URL, also returned by GetUrl.
        /// </summary>
        private string _url = "rw/rapid/tasks";

        internal TaskDomain(RapidDomain rapidDomain, RwsTransport transport) : base(transport)
        {
            _rapidDomain = rapidDomain;
            _transport = transport;
        }

        /// <summary>
        /// Tasks use this in GetTaskSymbolAsync to reach the shared symbol domain.
        /// </summary>
        public RapidDomain Rapid
        {
            get
            {
                return _rapidDomain;
            }
        }

        public async Task<IEnumerable<RobTask>> GetTasksAsync()
        {
            return await GetRobTaskList(GetUrl());
        }

        private async Task<Form> GetStartSpyFormAsync()
        {
            return await GetFormByName("start-spy");
        }

        private async Task<Form> GetStopSpyFormAsync()
        {
            return await GetFormByName("stop-spy");
        }

        private async Task<Form> GetActivateFormAsync()
        {
            return await GetFormByName("activate");
        }
        private async Task<Form> GetDeactivateFormAsync()
        {
            return await GetFormByName("deactivate");
        }

        private async Task<Form> GetSubSubscribeFormAsync()
        {
            return await GetFormByName("sub-subscribe");
        }


        /// <summary>
        /// No cache: each call builds a new sorted list, which is empty when the response is not a
        /// resource state. BaseUrl is updated from each response.
        /// </summary>
        private async Task<IList<RobTask>> GetRobTaskList(string url)
        {
            List<RobTask> symbols = new List<RobTask>();
            using (TransportResult res = await Transport.GetAsync(url))
            {
                Task<AppState> aRes = res.ResultToAppState();
                BaseUrl = aRes.Result.BaseUrl;
                ResourceState resourceState = aRes.Result.State as ResourceState;
                if (resourceState != null)
                {
                    foreach (Resource resource in resourceState.Resources)
                    {
                        symbols.Add(new RobTask(this, _transport, resource, BaseUrl));
                    }
                }
                symbols.Sort();
            }
            return symbols;
        }

        /// <summary>
        /// Task notifications are ignored.
        /// </summary>
        protected override void SubscriptionCallBack(AppState data)
        {
        }

        protected override EventArgs GetEventArgs()
        {
            return EventArgs.Empty;
        }

        protected override string GetUrl()
        {
            return _url;
        }
    }
}
