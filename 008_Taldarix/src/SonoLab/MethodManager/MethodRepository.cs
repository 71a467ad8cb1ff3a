using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Method = Taldarix.Common.Method;

namespace Taldarix.SonoLab.MethodManager
{
    public class MethodRepository: IMethodRepository, IExists
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        protected IEventAggregator _eventAggregator;
        protected IHolderRepository _holderRepository;
        private ICurrentUserManager _currentUserManager;
        private IMethodAndPlateInfoCache _methodAndPlateInfoCache;

        private MethodCache _methodCache;

        protected virtual string MethodsFolderPath { get; } = Standards.Instance.SonoLab10MethodsDirectory;
        private readonly string METHOD_FILE_EXTENSION = "." + Standards.Instance.MethodExtension;

        #region Constructor
        public MethodRepository(IEventAggregator eventAggregator, IHolderRepository holderRepository,
            ICurrentUserManager currentUserManager, IMethodAndPlateInfoCache methodAndPlateInfoCache)
        {
            _eventAggregator = eventAggregator;
            _holderRepository = holderRepository;
            _currentUserManager = currentUserManager;
            _methodAndPlateInfoCache = methodAndPlateInfoCache;

            // Setup caches
            _methodCache = new MethodCache();

            _eventAggregator.GetEvent<StatusHandheldRFIDConnectedChanged>().Subscribe(_ => ClearCache());
            _eventAggregator.GetEvent<UseHandheldRFIDSelectionChanged>().Subscribe(_ => ClearCache());
            _eventAggregator.GetEvent<HandheldRFIDIsSupportedChanged>().Subscribe(_ => ClearCache());
        }

        public virtual List<string> GetMethodNames()
        {
            return
                _methodAndPlateInfoCache.GetAllMethodInfo().Select(methodInfo => methodInfo.Name).ToList();
        }

        /// <summary>
        /// Gets a FileInfo object for all Methods.
        /// </summary>
        public virtual IEnumerable<FileInfo> GetMethodsFileInfo()
        {
            var directory = new DirectoryInfo(MethodsFolderPath);
            return directory.GetFiles("*." + Standards.Instance.MethodExtension);
        }

        public virtual MethodValidationResult GetMethod(string methodName, out IMethod method, bool revalidateIfCached = false)
        {
            if (methodName == null)
                throw new ArgumentNullException("methodName");

            MethodValidationResult methodValidationResult = MethodValidationResult.NoError;
            IMethod methodInner = null;
            ExcessiveDurationHelper.LogIfExcessiveDuration(() => { 
                string methodPath = GetMethodPath(methodName);
                methodValidationResult = Load(methodPath, out methodInner, revalidateIfCached); }, "MethodRepository.GetMethod", _logger);

            method = methodInner;

            if (method != null)
            {
                method.MethodValidationResult = methodValidationResult;
            }
            return methodValidationResult;
        }

        public virtual void DeleteMethod(string methodName)
        {
            if (methodName == null)
                throw new ArgumentNullException("methodName");

            string methodPath = GetMethodPath(methodName);

            // Remove method from cache
            _methodCache.Remove(methodPath);

            // Remove method file
            if (File.Exists(methodPath))
            {
                File.Delete(methodPath);
                _eventAggregator.GetEvent<MethodDeleted>().Publish(methodName);
            }
        }

        public virtual void ArchiveMethod(string methodName, bool archiveAsCopy = false)
        {
            if (methodName == null) throw new ArgumentNullException("methodName");

            var methodPath = GetMethodPath(methodName);

            if (archiveAsCopy)
            {
                methodName = methodName + "_copy";
            }
            var archivePath = GetMethodArchivePath(methodName); 

            // Create archive directory
            if (!Directory.Exists(Standards.Instance.SonoLab10MethodsArchiveDirectory))
            {
                var di = Directory.CreateDirectory(Standards.Instance.SonoLab10MethodsArchiveDirectory);
            }

            // Remove method from cache
            _methodCache.Remove(methodPath);

            // Move method file
            if (File.Exists(methodPath))
            { 
                // delete fir any existing archived copy
                if (File.Exists(archivePath))
                {
                    File.Delete(archivePath);
                }

                //Move method
                File.Move(methodPath, archivePath); 
            }
        }

        public virtual bool IsMethodArchived(string methodName)
        {
            var archivePath = GetMethodArchivePath(methodName);
            return File.Exists(archivePath);
        }
        #endregion


        /// <summary>
        /// Setting a sign value to true greatly reduces performance and should only be done when saving a new method
        /// or modifying on an existing method.
        /// </summary>
        /// <param name="iMethod"></param>
        /// <param name="sign"></param>
        public void SaveMethod(IMethod iMethod, bool sign, bool isNew)
        {
            var method = (Method)iMethod;
            if (method == null) throw new ArgumentNullException("method");

            // Remove .plt from holder name, if it has it (user could have copied from an older method).
            if (InstrumentConfiguration.Instrument.UsesPlates())
            {
                if (!string.IsNullOrEmpty(method.HolderName) && Path.GetExtension(method.HolderName).Equals(".plt", StringComparison.OrdinalIgnoreCase))
                    method.HolderName = Path.GetFileNameWithoutExtension(method.HolderName);
            }

            method.LastEditedOn = DateTime.Now;
            method.LastEditedBy = _currentUserManager.CurrentUsername;

            if (isNew)
            {
                method.CreatedOn = method.LastEditedOn;
                method.CreatedBy = method.LastEditedBy;
            }

            if (sign)
            {
                MethodSigner.Sign(method, 4f);
            }

            // Save the method
            Save(method);
        }

        protected virtual void Save(Method method)
        {
            string methodPath = GetMethodPath(method.Name);

            MethodSerializer methodSerializer = new MethodSerializer();
            methodSerializer.Serialize(method, methodPath);
        }

        public virtual bool Exists(string methodName)
        {
            if (methodName == null)
                throw new ArgumentNullException("methodName");

            string methodPath = GetMethodPath(methodName);
            return File.Exists(methodPath);
        }

        public bool IsMethodFilename(string filename, out string methodName)
        {
            if (filename.EndsWith(METHOD_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase))
            {
                methodName = Path.GetFileNameWithoutExtension(filename);
                if (!string.IsNullOrEmpty(methodName))
                    return true;
            }
            methodName = null;
            return false;
        }

        /// <summary>
        /// Clear the cache, so methods will be reloaded from the files when accessed next time.
        /// </summary>
        public void ClearCache()
        {
            _methodCache.Clear();

            // Holders should be cleared from cache here too
            _holderRepository.ClearCache();
        }

        #region IMethodRepository members
        /// <summary>
        /// Test is method cache is current.
        /// A cached method is current if it is the exact same reference in the dictionary as the method passed in.
        /// </summary>
        public virtual bool IsCurrent(IMethod method)
        {
            if (method == null)
                throw new ArgumentNullException("method");

            IMethod getMethod;
            if (_methodCache.TryGetCachedMethod(GetMethodPath(method.Name), out getMethod))
            {
                if (!(method == getMethod))
                    return false;

                // Method in cache is current, now test the holder
                if (InstrumentConfiguration.Instrument.UsesPlates())
                {
                    if (method.Holder != null)
                        return _holderRepository.IsCurrent(method.Holder);
                }
                else
                    return true; // Safely return true because we don't have Holder for Hamilton at this point 
            }
            return false;
        }
        #endregion

        private string GetMethodPath(string methodName)
        {
            return Path.Combine(MethodsFolderPath, methodName) + METHOD_FILE_EXTENSION;
        }

        private string GetMethodArchivePath(string methodName)
        {
            return Path.Combine(Standards.Instance.SonoLab10MethodsArchiveDirectory, methodName) + METHOD_FILE_EXTENSION;
        }

        private MethodValidationResult Load(string methodPath, out IMethod method, bool revalidateIfCached)
        {
            method = null;
            MethodValidationResult validationResult;

            // File must exist
            if (!File.Exists(methodPath))
            {
                _methodCache.Remove(methodPath);
                return MethodValidationResult.MissingMethodFile;
            }
            else if (_methodCache.TryGetCachedMethod(methodPath, out method))
            {
                // If the holder returned to us is different, then we need to
                // re-run the methodValidator for this method
                bool holderChanged = UpdateHolder(method, revalidateIfCached);

                // If method needs validated, validate it, otherwise if holder changed, validate it
                if (revalidateIfCached || !IsCurrent(method) || holderChanged)
                {
                    method.MethodValidationResult = MethodValidation.ValidateMethod(method, false);
                }

                UpdateMethodValidationResultFromHolder(method);
                return method.MethodValidationResult;
            }
            else
            {
                // Case insensitive file matching on Windows
                methodPath = Directory.GetFiles(Path.GetDirectoryName(methodPath), Path.GetFileName(methodPath)).First();

                // Deserialize method
                validationResult = MethodValidationResult.NoError;
                IMethod deserializedMethod = null;
                ExcessiveDurationHelper.LogIfExcessiveDuration(() => {
                    MethodSerializer serializer = new MethodSerializer();
                    validationResult = serializer.DeserializeFromPath(methodPath, out deserializedMethod); }, "MethodRepository.Load Read method file", _logger);

                if (!validationResult.IsValid())
                    return validationResult;

                method = deserializedMethod;
                ConformMethodToInstrument(method);

                // Make sure you can't get a 1.0 instruments method on a 2.X and vice versa
                if (!method.IsInCurrentInstrumentFamily())
                    return MethodValidationResult.IncompatibleInstrumentFamily;

                // For backward compatibility, remove .plt from method's holder name
                if (!string.IsNullOrEmpty(method.HolderName))
                {
                    if (Path.GetExtension(method.HolderName).Equals(".plt", StringComparison.OrdinalIgnoreCase))
                        method.HolderName = Path.GetFileNameWithoutExtension(method.HolderName);
                }

                // Exclude filename extension.
                method.Name = Path.GetFileNameWithoutExtension(methodPath);

                // Update cache
                _methodCache.Add(methodPath, method);                

                UpdateHolder(method, revalidateIfCached);
                method.MethodValidationResult = MethodValidation.ValidateMethod(method, false);

                UpdateMethodValidationResultFromHolder(method);
                return method.MethodValidationResult;
            }
        }

        /// <summary>
        /// Clear dither radii that the current instrument does not support.
        /// </summary>
        /// <param name="method">The method whose process steps are adjusted.</param>
        private void ConformMethodToInstrument(IMethod method)
        {
            method.VisitSteps(step =>
            {
                var processStep = step as ProcessStep;
                if (processStep != null)
                {
                    if (!InstrumentConfiguration.Method_ADitherSupported)
                        processStep.ADitherRadius = 0f;
                    if (!InstrumentConfiguration.Method_BDitherSupported)
                        processStep.BDitherRadius = 0f;
                    if (!InstrumentConfiguration.Method_CDitherSupported)
                        processStep.CDitherRadius = 0f;
                }
                return true;
            });
        }

        /// <summary>
        /// Update Holder associated with method.
        /// </summary>
        /// <param name="method">The method for which the holder is associated.</param>
        /// <returns>True if holder has been updated, false otherwise.</returns>
        private bool UpdateHolder(IMethod method, bool revalidateIfCached)
        {
            // Hamilton doesn't have holders.
            if (InstrumentConfiguration.Instrument.UsesPlates())
            {
                bool holderUpdated = false;
                if (string.IsNullOrEmpty(method.HolderName))
                {
                    method.HolderValidationResult = MethodValidationResult.PlateFileNotSpecified;
                    method.Holder = null;
                }
                else
                {
                    if (method.Holder == null || !_holderRepository.IsCurrent(method.Holder))
                        holderUpdated = true;

                    method.HolderValidationResult = _holderRepository.GetHolder(method.HolderName, out var holder, revalidateIfCached);
                    method.Holder = holder;
                }
                return holderUpdated;
            }
            return false;            
        }

        /// <summary>
        /// I method validation result is not an error, use Method Validation Result of the holder.
        /// </summary>
        /// <param name="method"></param>
        private void UpdateMethodValidationResultFromHolder(IMethod method)
        {
            if (method.MethodValidationResult.IsValid())
            {
                method.MethodValidationResult = method.HolderValidationResult;
            }
        }
    }
}
