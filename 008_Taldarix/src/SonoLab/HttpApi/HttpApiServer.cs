/*
 * Serves a small JSON-over-HTTP API on a background task, mapping query string requests onto
 * properties and methods of instrument objects. Start launches a listener on the configured
 * address and port and loops on blocking GetContext calls. GetRequests splits each GET into Query
 * and Method requests, ExecuteRequests runs them, and the results are serialized to a JSON object
 * keyed by each request's corrected text. Stop clears the loop flag and stops the listener under
 * the shared lock, which unblocks the waiting loop so the task can exit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.Common.Exceptions;
using Newtonsoft.Json;

namespace Taldarix.SonoLab.HttpApi
{

    public partial class HttpApiServer : IHttpApiServer
    {
        #region Constants

        /// <summary>
        /// The query string key that will result in property getter called from the respective object
        /// </summary>
        private const string QUERYSTRING_QUERY_KEY = "q";

        /// <summary>
        /// The query string key that will result in a method getter called from the respective object
        /// </summary>
        private const string QUERYSTRING_METHOD_KEY = "m";

        #endregion

        #region Private Definitions

        /// <summary>
        /// Cleared by Stop; the request loop checks it once per request, so the loop ends only
        /// after the current GetContext returns or throws.
        /// </summary>
        private bool _keepRunning = true;
        private object _lock = new object();
        /// <summary>
        /// Set under _lock once the listener has started, so Stop can reach it from another thread.
        /// </summary>
        private HttpListener _server;

        #endregion

        #region IHttpApiServer Implementation

        public bool IsRunning { get; private set; }

        public void Start()
        {
            // Returns without launching another listener task while the running task reports it is
            // running.
            if (IsRunning)
                return;


            Task.Run(() =>
            {
                Thread.CurrentThread.Name = "HttpApiServer";
                HttpListener server = new HttpListener();
                try
                {

                    lock (_lock)
                    {
                        string value = String.Format(@"http://{0}:{1}/",
                             InstrumentConfiguration.HttpApi_IPAddress,
                             InstrumentConfiguration.HttpApi_Port);
                        server.AuthenticationSchemes = AuthenticationSchemes.Anonymous;
                        server.Prefixes.Add(value);
                        server.Start();
                        _server = server;
                        _keepRunning = true;
                        IsRunning = true;
                        _logger.Info("HTTP API Server has started");
                    }

                    while (_keepRunning)
                    {
                        string responseString = null;
                        HttpListenerRequest request = null;
                        HttpListenerResponse response = null;

                        try
                        {
                            // When Stop stops the listener, this call throws while response is
                            // still null, so the catch below leaves the loop.
                            var context = server.GetContext(); //blocking call
                            request = context.Request;
                            response = context.Response;

                            response.ContentType = "application/json";

                            // Standard API responses are in the form: multiple request are allowed in a query, json object is returned

                            // Support queries for properties in the SonoLab API.
                            // Property query strings are in the form:
                            //    &q=object.Property,object.Property
                            // Note that multiple comma separated values are allowed
                            // The expected response - a json string

                            // Support call to methods in the SonoLab API
                            // Method query strings are in the form:                                
                            //      &m=object.Method(arguments)
                            // The expected response - a json string

                            // Depending upon the HttpMethod (i.e. Get, Head, Post), we might want to do different things
                            switch (request.HttpMethod.ToLower())
                            {
                                case "get":
                                    responseString = HandleGetRequest(request);
                                    break;

                                // HEAD gets an empty body with the default status.
                                case "head":
                                    responseString = "";
                                    break;

                                case "post":
                                    responseString = HandlePostRequest(request);
                                    break;

                                default:
                                    responseString = "Unsupported HTTP method type: " + request.HttpMethod;
                                    response.StatusCode = (int)HttpStatusCode.BadRequest;
                                    response.StatusDescription = responseString;
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            responseString = "Exception handling request: " + ex.Message;
                            _logger.Error("HTTP API Server exception handling a request", ex);

                            // Without a response there is nothing to reply to, so the loop ends
                            // and the listener is stopped below. A failure after the context was
                            // obtained instead answers with a 500 and the message.
                            if (response == null)
                                break;

                            response.StatusCode = (int)HttpStatusCode.InternalServerError;
                            response.StatusDescription = responseString;
                        }

                        // Each request that reaches this point gets exactly one body written here,
                        // which also closes its response.
                        SendResponse(response, responseString);
                    }

                    lock (_lock)
                    {
                        // Runs after the loop ends. For a Stop-triggered exit, Stop has already
                        // stopped the listener. IsRunning is cleared so Start can launch a new
                        // task.
                        server.Stop();
                        IsRunning = false;
                        _logger.Info("HTTP API Server has stopped");
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error("HTTP API Server exception", ex);
                }
            });
        }

        public void Stop()
        {
            lock (_lock)
            {
                _keepRunning = false;
                if (_server != null)
                    _server.Stop();
            }
        }

        #endregion

        #region Send Response

        private static void SendResponse(HttpListenerResponse response, string responseText)
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                // ContentLength64 must be set before the body is written, and closing the output
                // stream completes and sends the response. Write failures are logged by
                // ExceptionHandler rather than thrown into the request loop.
                byte[] buffer = Encoding.UTF8.GetBytes(responseText);
                response.ContentLength64 = buffer.Length;
                Stream output = response.OutputStream;
                output.Write(buffer, 0, buffer.Length);
                output.Close(); // includes flush
            }, _logger);
        }

        #endregion

        #region Handle requests

        private string HandleGetRequest(HttpListenerRequest request)
        {
            var requests = GetRequests(request.QueryString);
            var valueDictionary = ExecuteRequests(requests);
            var responseString = FormatResponse(valueDictionary);

            return responseString;
        }

        private string FormatResponse(Dictionary<string, object> valueDictionary)
        {            
            return JsonConvert.SerializeObject(valueDictionary);
        }

        private List<Request> GetRequests(System.Collections.Specialized.NameValueCollection queryString)
        {
            var requests = new List<Request>();

            // Collect all the requests that we need to process
            var query = queryString[QUERYSTRING_QUERY_KEY];
            if (!String.IsNullOrEmpty(query))
            {
                // Example: q=status.Temperature, config.Port gives two Query objects,
                // "status.Temperature" and "config.Port"; blank items from stray commas are
                // dropped.
                string[] propertyParts = query.Split(',');
                requests.AddRange(propertyParts
                    .Select(part => part.Trim())
                    .Where(part => !String.IsNullOrWhiteSpace(part))
                    .Select(part => new Query(part)));
            }

            var methodText = queryString[QUERYSTRING_METHOD_KEY];
            if (!String.IsNullOrEmpty(methodText))
            {
                // Splitting on ')' and restoring it afterwards lets several calls share one value.
                // m=a.B(1),c.D(2) splits into "a.B(1", ",c.D(2" and an empty tail; the leading
                // comma is stripped and the empty part dropped, leaving "a.B(1)" and "c.D(2)".
                // Queries are placed before methods in the list.
                string[] methodParts = methodText.Split(')');
                requests.AddRange(methodParts
                    .Select(part => part.Trim().TrimStart(','))
                    .Where(part => !String.IsNullOrWhiteSpace(part))
                    .Select(part => new Method(part + ")")));
            }

            return requests;
        }

        private Dictionary<string, object> ExecuteRequests(List<Request> requests)
        {
            var valueDictionary = new Dictionary<string, object>();
            foreach (var request in requests)
            {
                // Execute returns either the value or an error string, so a bad request still gets
                // its own entry rather than failing the whole response.
                var returnValue = request.Execute();
                // Keys must be unique: two requests with the same corrected text make Add throw,
                // and the request loop then answers with a 500.
                valueDictionary.Add(request.CorrectedText, returnValue);
            }

            return valueDictionary;
        }

        #endregion

        #region Private Definitions

        private static readonly ILogger _logger = LoggerManager.GetLogger();

        #endregion
    }
}
