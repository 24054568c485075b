/*
 * Sends HTTP requests and turns JSON response bodies into typed objects with Json.NET. Both
 * methods accept gzip or deflate responses and read the whole body as text before deserializing; a
 * POST first serializes its payload to UTF-8 JSON and writes it as the request body.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Drabelor.HybridizerExtension.Professional.Models
{
    public class WebRequestExecutor : IWebRequestExecutor
    {
        public async Task<TResult> GetAsync<TResult>(string url)
        {
            var webRequest = (HttpWebRequest)HttpWebRequest.Create(url);
            webRequest.Method = "GET";
            webRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            // GetResponseAsync throws WebException for error statuses, so a non-success reply
            // never reaches deserialization.
            HttpWebResponse webResponse = (HttpWebResponse)await webRequest.GetResponseAsync();
            using (Stream receiveStream = webResponse.GetResponseStream())
            {
                using (StreamReader reader = new StreamReader(receiveStream))
                {
                    string response = reader.ReadToEnd();
                    return JsonConvert.DeserializeObject<TResult>(response);
                }
            }
        }
        public async Task<TResult> PostAsync<TResult, TData>(string url, TData data)
        {
            var webRequest = (HttpWebRequest)HttpWebRequest.Create(url);
            webRequest.Method = "POST";
            webRequest.ContentType = "application/json";
            byte[] postBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data));
            // ContentLength must be the byte count, not the character count, because UTF-8 can use
            // several bytes per character.
            webRequest.ContentLength = postBytes.Length;
            webRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            // The request stream has to be written and closed before the response is requested.
            using (Stream requestStream = webRequest.GetRequestStream())
            {
                requestStream.Write(postBytes, 0, postBytes.Length);
            }

            HttpWebResponse webResponse = (HttpWebResponse)await webRequest.GetResponseAsync();

            using (Stream receiveStream = webResponse.GetResponseStream())
            {
                using (StreamReader reader = new StreamReader(receiveStream))
                {
                    string response = reader.ReadToEnd();
                    return JsonConvert.DeserializeObject<TResult>(response);
                }
            }
        }
    }
}
