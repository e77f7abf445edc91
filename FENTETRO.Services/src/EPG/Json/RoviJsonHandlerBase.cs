/*
 * Defines the operations an EPG JSON handler must supply, each taking a request URL and returning
 * its model result and a timestamp through out parameters. The one concrete member,
 * GetWebResponse, is the shared blocking HTTP GET that subclasses call to get the raw response
 * text before parsing it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.NevoCommon.Utils;
using FENTETRO.Services.EPG.Model;
using FENTETRO.Services.Rovi;

namespace FENTETRO.Services.EPG.Json
{
    public abstract class RoviJsonHandlerBase
    {
        public abstract void GetServices(string url, out Service[] result, out DateTime rdt);
        public abstract void GetServiceDetails(string url, out List<TvChannel> result, out DateTime rdt);
        public abstract void GetProgramDetails(string url, string programId, out TvProgramDetails program, out DateTime rdt);
        public abstract void GetProgramDetailsImage(string url, string programId, out TvProgramDetails program, out DateTime rdt);
        public abstract void GetGridChannelImages(string url, out List<ChannelImages> imageInfo, out DateTime rdt);
        public abstract void GetLinearSchedule(string url, int serviceId, int[] skipIds, out TvSchedule result, out DateTime rdt);
        public abstract void GetGridSchedule(string url, int[] skipIds, out TvAiringEx[] airingsList, out DateTime rdt);
        public abstract void GetCelebrityInfo(string url, out CelebrityInfo celebrity, out DateTime rdt);

        /// <summary>
        /// Sends a GET and returns the full decompressed body as a string; the call blocks until
        /// the whole body is read.
        /// </summary>
        protected string GetWebResponse(string url)
       {
            Debug.DebugWriteLine(string.Format("*** Rovi JSON api: url: {0}", url));
            var startTime = DateTime.Now;

            var request = (HttpWebRequest) WebRequest.Create(url);
            request.Method = "GET";
            // Lets the response stream be transparently inflated when the server compresses it
            // with gzip or deflate.
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            request.ContentType = "application/json";

            string responseText;

            // The stacked using blocks dispose reader, stream and response once reading ends, even
            // if ReadToEnd throws. GetResponse throws WebException for error statuses, and that
            // exception propagates to the caller.
            using (var webResponse = (HttpWebResponse) request.GetResponse())
            using (var responseStream = webResponse.GetResponseStream())
            using (var streamReader = new StreamReader(responseStream))
            {
                responseText = streamReader.ReadToEnd();
                Debug.DebugWriteLine(string.Format("*** Rovi JSON api: received response, seconds: {0}", TimeUtils.Elapsed(startTime)));
            }

            return responseText;
        }
    }
}
