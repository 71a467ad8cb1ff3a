/*
 * The typed constructor stores the enum member's name as RequestType, a fresh GUID string as
 * RequestID, and an empty array in place of null args. ParseRequestType turns the stored text back
 * into the enum, giving Invalid when parsing fails.
 */
using System;

namespace Taldarix.SonoLab.APIClient.Interfaces
{
    public class Request
    {
        public string RequestType { get; set; }
        public string RequestID { get; set; }
        public string[] Args { get; set; }

        public Request()
        { }
        public Request(RequestType request, string[] args)
        {
            if (args == null)
            {
                args = new string[] { };
            }
            RequestType = request.ToString();
            RequestID = Guid.NewGuid().ToString();
            Args = args;
        }

        public RequestType ParseRequestType()
        {
            RequestType result;
            // The match is case-sensitive, and numeric text also parses, so "9" gives RunMethod.
            if (!Enum.TryParse(RequestType, out result))
            {
                result = Interfaces.RequestType.Invalid;
            }

            return result;
        }
    }
}
