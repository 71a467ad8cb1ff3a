/*
 * Sends HTTP GET commands to the bit converter to check that it can be reached, to set a new
 * static address, or to restart it. Each public method first checks the emulation flag in
 * InstrumentConfiguration; when the flag is set, the method only logs and returns without making a
 * request. Otherwise the method formats a URL from a template and passes it to SendURL, which adds
 * Basic authentication, waits synchronously for the response and throws on failure unless errors
 * are ignored. ChangeIPAddress and RestartBitConverter both send to the address currently
 * configured.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.RFIDManager
{
    public class RFIDHTTPComm : IRFIDHTTPComm
    {
        /// <summary>
        /// {0} is the device's current address and {1} to {4} are the four parts of the new one;
        /// the mask and gateway are fixed in the template.
        /// </summary>
        private const string SET_IP_URL = "http://{0}/ip.cgi?staticip=1&sip1={1}&sip2={2}&sip3={3}&sip4={4}&mip1=255&mip2=255&mip3=255&mip4=0&gip1=192&gip2=168&gip3=0&gip4=1";
        private const string RESTART_URL = "http://{0}/login.cgi?restart";
        private const string CHECK_CONNECTION_URL = "http://{0}";

        /// <summary>
        /// Joined as name:password and Base64-encoded for the Basic authorization header in
        /// SendURL.
        /// </summary>
        private const string USERNAME = "<username>";
        private const string PASSWORD = "<password>";

        // Shareable system HttpClient
        private HttpClient _httpClient = new HttpClient();
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        public RFIDHTTPComm()
        {
        }

        public void CheckConnection(string ipAddress)
        {
            if (InstrumentConfiguration.Taldarix_EmulateRFIDComm)
            {
                _logger.Info("Sending HTTP Message to test connection to Bit Converter IP address at " + ipAddress +
                             " (Emulated RFID Comm)");
                return;
            }

            string url = string.Format(CHECK_CONNECTION_URL, ipAddress);
            _logger.Info("Sending HTTP Message to test connection to Bit Converter IP address at " + ipAddress +
                         Environment.NewLine +
                         "cmd=" + url);

            SendURL(url);
        }

        public void ChangeIPAddress(string newIP)
        {
            if (InstrumentConfiguration.Taldarix_EmulateRFIDComm)
            {
                _logger.Info("Sending HTTP Message to change Bit Converter IP address from " + InstrumentConfiguration.RFID_IP_Address + " to " + newIP + 
                    " (Emulated RFID Comm)");
                return;
            }

            // First break up the new IP address into sections
            string[] ipSections = newIP.Split('.');

            // Needs at least four dot-separated parts: fewer throws IndexOutOfRangeException
            // before any request is sent, and any extra parts are dropped. No part is checked to
            // be a number.
            string url = string.Format(SET_IP_URL,
                InstrumentConfiguration.RFID_IP_Address,
                ipSections[0], ipSections[1], ipSections[2], ipSections[3]);

            _logger.Info("Sending HTTP Message to change Bit Converter IP address from " + InstrumentConfiguration.RFID_IP_Address + " to " + newIP +
                         Environment.NewLine +
                         "cmd=" + url);

            SendURL(url);
        }

        public void RestartBitConverter()
        {
            if (InstrumentConfiguration.Taldarix_EmulateRFIDComm)
            {
                _logger.Info("Sending HTTP Message to restart Bit Converter with new IP address (Emulated RFID Comm)");
                return;
            }

            string url = string.Format(RESTART_URL, InstrumentConfiguration.RFID_IP_Address);

            _logger.Info("Sending HTTP Message to restart Bit Converter with new IP address");

            // Restart failures, including a non-success status, are logged but not thrown.
            SendURL(url, true);
        }

        private void SendURL(string url, bool ignoreErrors = false)
        {
            try
            {
                var header = Convert.ToBase64String(Encoding.ASCII.GetBytes(USERNAME + ":" + PASSWORD));
                HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, url);
                httpRequest.Headers.Authorization = new AuthenticationHeaderValue("Basic", header);

                // Open the HTTP connection and transceive the data
                Task<HttpResponseMessage> response = _httpClient.SendAsync(httpRequest);
                // Blocks the calling thread; a failed send surfaces as an AggregateException and
                // goes to the catch.
                response.Wait();

                HttpResponseMessage responseMessage = response.Result;

                if (!ignoreErrors)
                {
                    // A non-success status throws HttpRequestException, which the catch logs and
                    // rethrows.
                    responseMessage.EnsureSuccessStatusCode();
                }
            }
            catch (Exception ex)
            {                
                _logger.Error("Unable to send URL to the RFID Bit Converter." + 
                    Environment.NewLine + "URL=" + url,
                    ex);
                if (!ignoreErrors)
                {
                    throw;
                }
            }
        }
    }
}
