// Stand-in for UnityEngine.WWW: a GET of a URL, done at once (on loopback), yielded to like Unity's; error is null on
// success. Part of the plain stand-in of the Unity engine, written from the game's callers (ExploreLikeUtils).
using System;
using System.Net.Http;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(5) };

        public WWW(string url)
        {
            this.url = url;
            try
            {
                using (HttpResponseMessage answer = s_Client.GetAsync(url).GetAwaiter().GetResult())
                {
                    bytes = answer.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (!answer.IsSuccessStatusCode)
                        error = (int)answer.StatusCode + " " + answer.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            if (error != null)
                bytes = new byte[0];
        }

        public string url { get; private set; }
        public byte[] bytes { get; private set; }
        public string error { get; private set; }

        /// <summary>
        /// Always false, as the constructor already finished the GET; Unity's WWW waits until done.
        /// </summary>
        public override bool keepWaiting
        {
            get { return false; }
        }

        // the download is done in the constructor: nothing is left to release
        public void Dispose()
        {
        }
    }
}
