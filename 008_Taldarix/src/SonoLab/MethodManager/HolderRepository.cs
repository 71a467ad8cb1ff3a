/*
 * Finds, loads, caches, validates and saves holder definitions. Each public operation branches on
 * the configured holder type, handles only plates and throws for any other type. Names become
 * paths in the plate definitions directory, with the plate extension appended when it is missing.
 * Loaded plates are kept in a cache keyed by path. A missing file evicts its entry, a cached plate
 * is revalidated on request or when it is no longer the cached instance, and a newly deserialized
 * plate is cached before validation. Saving stamps the dates, optionally signs the plate and
 * serializes it to the derived path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
    public class HolderRepository : IHolderRepository
    {
        /// <summary>
        /// A dot plus the configured plate extension, used for suffix checks that ignore case.
        /// </summary>
        private readonly string PLATE_FILE_EXTENSION = "." + Standards.Instance.PlateExtension;

        /// <summary>
        /// Deserialized plates keyed by full plate path; created by this instance and emptied by
        /// ClearCache.
        /// </summary>
        private PlateCache _plateCache;
        private IMethodAndPlateInfoCache _methodAndPlateInfoCache;

        public HolderRepository(IMethodAndPlateInfoCache methodAndPlateInfoCache)
        {
            _methodAndPlateInfoCache = methodAndPlateInfoCache;
            _plateCache = new PlateCache();
        }

        /// <summary>
        /// Lists the holder files for the configured holder type; only Plate is handled.
        /// </summary>
        public virtual List<FileInfo> GetHoldersFileInfo()
        {
            switch (InstrumentConfiguration.HolderType)
            {
                case HolderType.Plate:
                    return GetPlatesFileInfo();
                default:
                    throw new Exception($"HolderType not supported: {InstrumentConfiguration.HolderType}");
            }
        }

        /// <summary>
        /// Accepts a bare name or a name with the extension; holder receives whatever plate
        /// LoadPlate produced, so callers must check the returned result rather than assume a valid
        /// plate.
        /// </summary>
        public virtual MethodValidationResult GetHolder(string holderNameOrPath, out IHolder holder,
            bool revalidateIfCached = false)
        {
            if (String.IsNullOrEmpty(holderNameOrPath))
                throw new ArgumentNullException("holderName");

            holder = null;
            switch (InstrumentConfiguration.HolderType)
            {
                case HolderType.Plate:
                    MethodValidationResult result = GetPlate(holderNameOrPath, out Plate plate, revalidateIfCached);
                    holder = plate;
                    return result;
                default:
                    throw new Exception($"HolderType not supported: {InstrumentConfiguration.HolderType}");
            }
        }

        /// <summary>
        /// Casts to Plate, so under the Plate holder type any other IHolder throws an invalid cast.
        /// </summary>
        public void SaveHolder(IHolder holder, bool sign, bool isNew)
        {
            if (holder == null)
                throw new ArgumentNullException(nameof(holder));

            switch (InstrumentConfiguration.HolderType)
            {
                case HolderType.Plate:
                    SavePlate((Plate) holder, sign, isNew);
                    break;
                default:
                    throw new Exception($"HolderType not supported: {InstrumentConfiguration.HolderType}");
            }
        }

        public virtual bool HolderExists(string holderName)
        {
            if (String.IsNullOrEmpty(holderName))
                throw new ArgumentNullException(nameof(holderName));
            
            switch (InstrumentConfiguration.HolderType)
            {
                case HolderType.Plate:
                    return PlateExists(holderName);
                default:
                    throw new Exception($"HolderType not supported: {InstrumentConfiguration.HolderType}");
            }
        }

        /// <summary>
        /// Determines whether the specified filename is a plate file name.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="plateName">If filename is a plate file name returns the plate name.</param>
        /// <returns>If filename is a plate file </returns>
        public bool IsPlateFileName(string filename, out string plateName)
        {
            bool isPlateName = false;
            plateName = null;

            // Only the suffix is checked, ignoring case; for "dir\Abc" plus the plate extension,
            // plateName becomes "Abc" without directory or extension.
            if (filename.EndsWith(PLATE_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase))
            {
                plateName = Path.GetFileNameWithoutExtension(filename);
                isPlateName = true;
            }

            return isPlateName;
        }

        /// <summary>
        /// Drops every cached plate, so the next load of any plate reads it from disk again.
        /// </summary>
        public void ClearCache()
        {
            _plateCache.Clear();
        }

        /// <summary>
        /// Determines whether the specified holder is the current one in the PlateCache.
        /// </summary>
        /// <param name="holder">The holder to check</param>
        /// <returns>True if the specified holder is the same instance as in the PlateCache for the same arbitrary id.</returns>
        public bool IsCurrent(IHolder holder)
        {
            if (holder == null)
                throw new ArgumentNullException(nameof(holder));
            // Compares by reference with the cache entry for the path derived from the plate's
            // Name.
            return IsCurrent((Plate) holder);
        }

        private List<FileInfo> GetPlatesFileInfo()
        {
            List<FileInfo> filePaths = new List<FileInfo>();
            DirectoryInfo directory = new DirectoryInfo(Standards.Instance.SonoLab10PlateDefinitionsDirectory);
            // Searches only the top level of the directory; DirectoryInfo.GetFiles throws if the
            // directory does not exist.
            FileInfo[] files = directory.GetFiles("*." + Standards.Instance.PlateExtension);
            foreach (var file in files)
            {
                filePaths.Add(file);
            }

            return filePaths;
        }

        /// <summary>
        /// Gets the specified plate.
        /// </summary>
        /// <param name="plateName">The plate path or name.</param>
        /// <param name="plate">If successful, outputs an instance of the specified plate, otherwise outputs null.</param>
        /// <returns>The validation result of the plate.</returns>
        private MethodValidationResult GetPlate(string plateName, out Plate plate, bool revalidateIfCached)
        {
            // Works for a bare name or one already ending in the extension, because GetPlatePath
            // appends the extension only when it is missing.
            string platePath = GetPlatePath(plateName);
            return LoadPlate(platePath, out plate, revalidateIfCached);

        }

        private MethodValidationResult LoadPlate(string platePath, out Plate plate, bool revalidateIfCached)
        {
            if (platePath == null)
                throw new ArgumentNullException(nameof(platePath));

            plate = null;
            // Existence is checked before the cache, so a deleted file is evicted and reported as
            // MissingPlateFile even when it is still cached.
            if (!File.Exists(platePath))
            {
                _plateCache.Remove(platePath);
                return MethodValidationResult.MissingPlateFile;
            }

            if (_plateCache.TryGetCachedPlate(platePath, out plate))
            {
                // IsCurrent looks the plate up again by the path built from its Name, so a cached
                // plate whose Name no longer maps to this path is revalidated.
                if (revalidateIfCached || !IsCurrent(plate))
                {
                    plate.ValidationResult = MethodValidation.ValidatePlate(plate);
                }

                return plate.ValidationResult;
            }

            PlateSerializer serializer = new PlateSerializer();
            // When deserializing fails, the result is returned and nothing is cached, so the next
            // call tries the disk again.
            MethodValidationResult result = serializer.DeserializeFromPath(platePath, out plate, true);
            if (!result.IsValid())
                return result;

            // Cached before validation, so an invalid plate stays cached and later calls return
            // its stored ValidationResult.
            _plateCache.Add(platePath, plate);
            plate.ValidationResult = MethodValidation.ValidatePlate(plate);
            return plate.ValidationResult;
        }

        private void SavePlate(Plate plate, bool sign, bool isNew)
        {
            if (plate == null)
                throw new ArgumentNullException(nameof(plate));

            // Uses local time; a new plate's CreationDate is set to exactly the same value.
            plate.EditDate = DateTime.Now;
            if (isNew)
            {
                plate.CreationDate = plate.EditDate;
            }

            if (sign)
            {
                PlateSigner.Sign(plate, 10f);
            }

            plate.SoftwareVersion = "SonoLab 10";
            Save(plate);
        }

        /// <summary>
        /// Writes to the path built from plate.Name and leaves the cache untouched, so any cached
        /// instance for that path stays in place.
        /// </summary>
        protected virtual void Save(Plate plate)
        {
            string platePath = GetPlatePath(plate.Name);
            PlateSerializer serializer = new PlateSerializer();
            serializer.Serialize(plate, platePath);
        }

        private bool PlateExists(string plateName)
        {
            if (plateName == null)
                throw new ArgumentNullException(nameof(plateName));

            string platePath = GetPlatePath(plateName);
            return File.Exists(platePath);
        }

        /// <summary>
        /// Determines whether the specified plate is the current one in the PlateCache.
        /// </summary>
        /// <returns>True if the specified plate is the same instance as in the PlateCache for the same plate name.</returns>
        private bool IsCurrent(Plate plate)
        {
            if (plate == null)
                throw new ArgumentNullException(nameof(plate));

            Plate cachedPlate;
            // Example: a plate named "A" is compared with the cache entry for "A" plus the
            // extension in the plate directory; a different instance or no entry gives false.
            if (_plateCache.TryGetCachedPlate(GetPlatePath(plate.Name), out cachedPlate))
                return plate == cachedPlate;
            return false;
        }

        private string GetPlatePath(string plateName)
        {
            // Path.Combine returns plateName unchanged when it is rooted, so a full path passes
            // through and only the extension check applies.
            string platePath = Path.Combine(Standards.Instance.SonoLab10PlateDefinitionsDirectory, plateName);
            if (platePath.EndsWith(PLATE_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase))
                return platePath;
            return platePath + "." + Standards.Instance.PlateExtension;
        }
    }
}
