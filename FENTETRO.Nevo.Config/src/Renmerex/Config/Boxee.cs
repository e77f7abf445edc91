using System;
using System.Collections.Generic;

namespace FENTETRO.Nevo.Config
{
    static public class BoxeeTV
    {
        /// <summary>
        /// Return the port to open for communicating with a Boxee device.
        /// </summary>
        static public int Port { get { return 4715; } }

        /// <summary>
        /// Given an outron, return the command to send to the boxee device.
        /// </summary>
        /// <param name="outron"></param>
        /// <returns></returns>
        static public string FormCommand(string outron)
        {
            string method;
            // A null outron throws; an unknown one leaves method null and gives null.
            pneumonics.TryGetValue(outron.ToUpper(),out method);
            if (string.IsNullOrEmpty(method)) return null;

            // Double braces escape literal braces, so "SEL" becomes
            // {"method":"pressSelectKey","id":"1",...}.
            return string.Format(template, method);
        }

        /// <summary>
        /// Handle a response from the boxee device and tell us whether it completed successfully.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        static public bool ParseResponse(string response)
        {
            // Always reports success; the response is not inspected.
            return true;
        }

        /// <summary>
        /// Keys must be upper case, because lookups upper-case the outron.
        /// </summary>
        static Dictionary<string,string> pneumonics = new Dictionary<string,string>() {
            { "PAU", "pause" },
            { "EXT", "pressBackKey" },
            { "DWN", "pressDownKey" },
            { "MEN", "pressHomeKey" },
            { "INF", "pressInfoKey" },
            { "LFT", "pressLeftKey" },
            { "RHT", "pressRightKey" },
            { "SEL", "pressSelectKey" },
            { "UPP", "pressUpKey" }
        };
        
        static string template = "{{\"method\":\"{0}\",\"id\":\"1\",\"params\":[],\"jsonrpc\":\"2.0\"}}";
    }

    static public class Boxee
    {
        /// <summary>
        /// Return the port to open for communicating with a Boxee device.
        /// </summary>
        static public int Port { get { return 9090; } }

        /// <summary>
        /// Given an outron, return the command to send to the boxee device.
        /// </summary>
        /// <param name="outron"></param>
        /// <returns></returns>
        static public string FormCommand(string outron)
        {
            string method;
            // Same contract as BoxeeTV: null for an unknown outron, throws for a null one.
            pneumonics.TryGetValue(outron.ToUpper(), out method);
            if (string.IsNullOrEmpty(method)) return null;

            return string.Format(template, method);
        }

        /// <summary>
        /// Handle a response from the boxee device and tell us whether it completed successfully.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        static public bool ParseResponse(string response)
        {
            // Always reports success; the response is not inspected.
            return true;
        }

        /// <summary>
        /// No pause entry here, unlike BoxeeTV, so PAU gives null.
        /// </summary>
        static Dictionary<string, string> pneumonics = new Dictionary<string, string>() {
            { "EXT", "Input.Back" },
            { "DWN", "Input.Down" },
            { "MEN", "Input.Home" },
            { "LFT", "Input.Left" },
            { "RHT", "Input.Right" },
            { "SEL", "Input.Select" },
            { "UPP", "Input.Up" }
        };

        static string template = "{{\"method\":\"{0}\",\"id\":\"1\",\"params\":[],\"jsonrpc\":\"2.0\"}}";
    }
}
