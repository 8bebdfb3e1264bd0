// Stands in for UnityEngine.WWW: a real HTTP GET in the background (none while the device is offline); yielding it waits until it is done.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly Task<byte[]> _request;
        private string _error;

        public WWW(string url)
        {
            _request = Get(url);
        }

        public bool isDone
        {
            get { return _request.IsCompleted; }
        }

        // As Unity: null on success, the status ("404 Not Found") or the network failure otherwise.
        public string error
        {
            get { return isDone ? _error : null; }
        }

        public byte[] bytes
        {
            get { return isDone && _request.Status == TaskStatus.RanToCompletion ? _request.Result : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        private async Task<byte[]> Get(string address)
        {
            // With the device offline (Host.Device.Online) no request goes out.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                _error = "Cannot resolve destination host";
                return new byte[0];
            }
            try
            {
                using (var response = await Client.GetAsync(address).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                    return body;
                }
            }
            catch (Exception e)
            {
                _error = e is HttpRequestException && e.InnerException != null ? e.InnerException.Message : e.Message;
                return new byte[0];
            }
        }

        // A coroutine that yields this waits while the request runs.
        public override bool keepWaiting
        {
            get { return !isDone; }
        }
    }
}
