/*
 * Method repository that works on the template folder, under the templates root and named after
 * the instrument family. The template info cache reads from the same place. EnsureTemplateFiles
 * fills that folder from the configured default template texts on a background task.
 */
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
    public class MethodTemplateRepository : MethodRepository, IMethodTemplateRepository
    {
        static private readonly ILogger _logger = LoggerManager.GetLogger();

        protected override string MethodsFolderPath
        {
            get
            {
                return $@"{Common.Standards.Instance.SonoLab10MethodTemplatesDirectory}\{Common.InstrumentConfiguration.Instrument.GetInstrumentFamily()}";
            }
        }

        public MethodTemplateRepository(
            IEventAggregator eventAggregator, IHolderRepository holderRepository,
            ICurrentUserManager currentUserManager, IMethodAndPlateTemplateInfoCache methodAndPlateInfoCache)
            : base(eventAggregator, holderRepository, currentUserManager, methodAndPlateInfoCache)
        {
        }

		/// <summary>
		/// Writes factory default template files to the template directory, if they don't already exist
		/// </summary>
		public void EnsureTemplateFiles()
        {
            // With no configured templates there is nothing to write, so no background task is
            // started.
            if (InstrumentConfiguration.Method_DefaultTemplates == null ||
                InstrumentConfiguration.Method_DefaultTemplates.Count == 0)
                return;

			// The caller returns at once; failures inside the task are logged by the exception
			// handler and not thrown back.
			Task.Run(() => ExceptionHandler.ExecuteAndLogException(() =>
            {
                if (!Directory.Exists(MethodsFolderPath))
                {
	                Directory.CreateDirectory(MethodsFolderPath);
                }
                Stopwatch sw = Stopwatch.StartNew();
                MethodSerializer serializer = new MethodSerializer();
                foreach (string methodTemplateText in InstrumentConfiguration.Method_DefaultTemplates)
                {
                    // Each template is wrapped on its own, so one that fails to deserialize or
                    // write does not stop the rest.
                    ExceptionHandler.ExecuteAndLogException(() =>
                    {
                        StringReader sr = new StringReader(methodTemplateText);
                        IMethod method;
                        MethodValidationResult result = serializer.Deserialize(sr, out method);
                        // Only templates that deserialize to a loadable method are written; the
                        // others are skipped without a file.
                        if (result.IsLoadableMethod())
                        {
                            // The file name comes from the deserialized method's name plus the
                            // standard method extension, not from the template text's position in
                            // the list.
                            string defaultMethodFileName = Path.Combine(MethodsFolderPath, method.Name + "." + Standards.Instance.MethodExtension);
                            // A file that already exists under that name is kept as it is,
                            // whatever its content.
                            if (!File.Exists(defaultMethodFileName))
                            {
                                serializer.Serialize(method, defaultMethodFileName);
                            }
                        }
                    }, _logger);
                }
                Trace.WriteLine($"EnsureTemplateFiles elapsed={sw.Elapsed}");
            }, _logger));
        }
	}
}
