/*
 * Groups one run's instrument, software and run details with its holder and method into a single
 * record. The parameterless constructor creates only SoftwareSummary. The method-based constructor
 * fills in the method and its holder and starts with empty instrument, details and software parts.
 */
using Taldarix.Common.Interfaces;
using System.Xml.Serialization;
namespace Taldarix.SonoLab.History
{
    public class MethodRunSummary : IMethodRunSummary
    {
        public bool? WasConverted { get; set; }
        public InstrumentSummary InstrumentSummary { get; set; }
        public SoftwareSummary SoftwareSummary { get; set; }

        public MethodRunDetails MethodRunDetails { get; set; }

        public Common.Holder Holder { get; set; }
        public Taldarix.Common.Method Method { get; set; }

        public MethodRunSummary()
        {
            SoftwareSummary = new SoftwareSummary();
        }

        public MethodRunSummary(IMethod method)
        {
            // The casts require the concrete Common.Method and Common.Holder types; any other
            // implementation throws InvalidCastException.
            this.Method = (Common.Method)method;
            this.Holder = (Common.Holder)this.Method.Holder;
            this.InstrumentSummary = new InstrumentSummary();
            this.MethodRunDetails = new MethodRunDetails();
            this.SoftwareSummary = new SoftwareSummary();
        }
    }
}
