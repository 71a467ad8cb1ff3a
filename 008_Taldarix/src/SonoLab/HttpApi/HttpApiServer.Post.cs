using System.IO;
using System.Net;
using System.Web;

namespace Taldarix.SonoLab.HttpApi
{
    public partial class HttpApiServer
    {
        /// <summary>
        /// A POST carries the same q= and m= requests as a GET, in its form-encoded body.
        /// </summary>
        private string HandlePostRequest(HttpListenerRequest request)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                body = reader.ReadToEnd();
            }

            var requests = GetRequests(HttpUtility.ParseQueryString(body));
            var valueDictionary = ExecuteRequests(requests);
            return FormatResponse(valueDictionary);
        }
    }
}
