using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using NetFwTypeLib;
using Taldarix.Common.Interfaces;


namespace Taldarix.Common.Helpers
{
    public static class NetworkHelpers
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        public class FirewallRuleMessage
        {
            public FirewallRuleMessage(string text, bool isWarning)
            {
                this.Text = text;
                this.IsWarning = isWarning;
            }

            public string Text { get; set; }
            public bool IsWarning { get; set; }

            public override string ToString()
            {
                return Text;
            }
        }

        private const string ALLOW_FIREWALL_RULES_STARTS_WITH = "Allow SonoLab 10.";
        private const string BLOCK_FIREWALL_RULES_CONTAINS = "traffic to Taldarix";


        public static List<string> GetAdaptersIp()
        {
            // Get host name
            IPHostEntry hostname = Dns.GetHostEntry(Dns.GetHostName());

            // Find IP address
            List<string> addressStrings = hostname.AddressList.Select(x => x.ToString()).Where(y => !y.Contains(":")).ToList();
            addressStrings.Add(IPAddress.Loopback.ToString());
            return addressStrings;
        }

        public static bool PingHost(string nameOrAddress)
        {
            bool pingable = false;
            Ping pinger = null;

            try
            {
                pinger = new Ping();
                PingReply reply = pinger.Send(nameOrAddress);
                pingable = reply.Status == IPStatus.Success;
            }
            catch (PingException)
            {
                // Discard PingExceptions and return false;
            }
            finally
            {
                if (pinger != null)
                {
                    pinger.Dispose();
                }
            }

            return pingable;
        }

        public static List<FirewallRuleMessage> CheckForFirewallRules(bool displayInUI=false)
        {
            //To Check If Firewall is Turned on or off
            Type NetFwMgrType = Type.GetTypeFromProgID("HNetCfg.FwMgr");
            INetFwMgr objNetFwMgr = (INetFwMgr)Activator.CreateInstance(NetFwMgrType);
            Boolean IsFirewallEnabled = objNetFwMgr.LocalPolicy.CurrentProfile.FirewallEnabled;

            //Create a list of messages to return
            List<FirewallRuleMessage> messages = new List<FirewallRuleMessage>();

            //Check Firewall Rules
            INetFwPolicy2 oFwPolicy;
            oFwPolicy = (INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));

            List<Tuple<string, bool>> ruleStatus_ALLOW = new List<Tuple<string, bool>>();
            List<Tuple<string, bool>> ruleStatus_BLOCK = new List<Tuple<string, bool>>();
            foreach (INetFwRule oFwRule in oFwPolicy.Rules)
            {
                if (null != oFwRule && oFwRule.Name.Contains(ALLOW_FIREWALL_RULES_STARTS_WITH)) //e.g. "Allow SonoLab 10.3.5.1 to any port"
                {
                    ruleStatus_ALLOW.Add(new Tuple<string, bool>(oFwRule.Name, oFwRule.Enabled));
                }
                else if (null != oFwRule && oFwRule.Name.Contains(BLOCK_FIREWALL_RULES_CONTAINS)) //e.g. "Block 10.3.5.1 traffic to Taldarix MFD
                {
                    ruleStatus_BLOCK.Add(new Tuple<string, bool>(oFwRule.Name, oFwRule.Enabled));
                }
            }

            //Create result message
            string lineBreakTag = displayInUI ? Environment.NewLine : string.Empty;
            string firewallStatus = IsFirewallEnabled ? "ENABLED" : "DISABLED";
            messages.Add(new FirewallRuleMessage("The Windows Firewall is " + firewallStatus + "." + lineBreakTag, (!IsFirewallEnabled)));

            if(ruleStatus_ALLOW.Count == 0 && ruleStatus_BLOCK.Count == 0 )
            {
                messages.Add(new FirewallRuleMessage("No Taldarix Firewall Rules are installed." + lineBreakTag, true));
            }
            else
            {
                if(ruleStatus_ALLOW.Count > 0 && ruleStatus_BLOCK.Count > 0)
                {
                    messages.Add(new FirewallRuleMessage("BOTH Allow and Block Firewall Rules are installed. Only one set of rules should be installed." + lineBreakTag, true));
                }

                //Show the list of rules that were found
                messages.Add((new FirewallRuleMessage("The following Taldarix firewall rules are installed:", false)));

                foreach (var rule in ruleStatus_ALLOW)
                {
                    var enabled = rule.Item2;
                    var enabledString = enabled ? "Enabled" : "Disabled";
                    messages.Add(new FirewallRuleMessage("Rule: " + rule.Item1 + "  Status: " + enabledString, !enabled));
                }
                foreach (var rule in ruleStatus_BLOCK)
                {
                    var enabled = rule.Item2;
                    var enabledString = enabled ? "Enabled" : "Disabled";
                    messages.Add(new FirewallRuleMessage("Rule: " + rule.Item1 + "  Status: " + enabledString, !enabled));
                }
            }

            if (!displayInUI)
            {
                messages.Add((new FirewallRuleMessage("It is recommended to have the firewall enabled and Taldarix firewall rules (ALLOW or BLOCK) installed and enabled." + Environment.NewLine +
                    "This can prevent certain types of connection issues." + Environment.NewLine +
                    "Please run either the powershell script CreateFirewallBlockingRules.ps1 to setup the BLOCKING rules or CreateAllowSonoLab10FirewallRule.ps1 to setup the ALLOW rules." + Environment.NewLine +
                    "The scripts can be found here:  C:\\Users\\Public\\Documents\\Taldarix\\SonoLab 10\\Scripts", false)));
            }
            return messages;
        }

        public static void LogFirewallRulesWarnings()
        {
            List <FirewallRuleMessage> messages = CheckForFirewallRules(false);
            //Log the results
            if(messages != null)
            {
                foreach (var msg in messages)
                {
                    _logger.Log(msg.IsWarning ? LogAction.Warn : LogAction.Info, msg.Text);
                }
            }
        }

        public static void LogInstalledNetworkAdapters()
        {
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            if (networkInterfaces.Length > 0)
            {
                _logger.Info($"Number of installed Network Adapters: {networkInterfaces.Length}");

                foreach (NetworkInterface ni in networkInterfaces)
                {
                    string ipAssignmentString = string.Empty;
                    if (ni.Supports(NetworkInterfaceComponent.IPv4))
                    {
                        IPInterfaceProperties ipProperties = ni.GetIPProperties();
                        IPv4InterfaceProperties ipv4Props = ipProperties.GetIPv4Properties();
                        ipAssignmentString = ipv4Props.IsDhcpEnabled ? "IP Assignment=Automatic" : "IP Assignment=Static";
                    }

                    var niInfo = $"Network Adapter Name={ni.Name} Description={ni.Description} InterfaceType={ni.NetworkInterfaceType} {ipAssignmentString} PhysicalAddress={ni.GetPhysicalAddress()} Status={ni.OperationalStatus}";
                    _logger.Info(niInfo);
                }
            }
            else
            {
                _logger.Warn("No network adapters are installed");
            }
        }
    }

}
