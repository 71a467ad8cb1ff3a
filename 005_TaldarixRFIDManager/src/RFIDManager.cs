/*
 * Wraps an IRFIDComm to scan a tag or to read a bare tag ID, and turns expected failures into
 * results. ScanTag maps a SonoLabException to a ScanFailure result and marks a tag that reports
 * itself as not programmed as PlateNotProgrammed; ReadTagID returns an empty string on any
 * exception.
 */
using System;
using System.Threading.Tasks;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.RFIDManager
{
    public class RFIDManager
    {
        private IRFIDComm _rfidComm;
        private readonly ILogger _logger = LoggerManager.GetLogger();

        public RFIDManager(IRFIDComm rfidComm)
        {
            _rfidComm = rfidComm;
        }

        public async Task<IRFIDScanResult> ScanTag()
        {            
            var tag = (IRFIDTag)null;
            ScanOutcome scanOutcome;
            RFIDScanResult result;

            try
            {
                var task = _rfidComm.ScanTag();
                await task;
                // The cast expects a concrete RFIDScanResult; the catch below handles only
                // SonoLabException, so other errors reach the caller.
                result = (RFIDScanResult)task.Result;
            }
            catch (SonoLabException slEx)
            {                
                _logger.Warn("Exception while trying to scan tag", slEx);
                return new RFIDScanResult(tag, ScanOutcome.ScanFailure);                
            }
                        
            scanOutcome = result.Outcome;
            // Cancelled scans and scans without a tag are returned unchanged and are not logged.
            if (scanOutcome == ScanOutcome.Cancelled || result.Tag == null)
            {
                return result;
            }

            if (!result.Tag.IsProgrammed())
            {
                scanOutcome = ScanOutcome.PlateNotProgrammed;
            }            

            _logger.Info("Scan tag returned a result of " + scanOutcome.ToDescription());
            return new RFIDScanResult(result.Tag, scanOutcome);
        }

        public string ReadTagID()
        {
            try
            {
                // The bool result is ignored; the out value is trimmed as it is, and if Trim
                // throws on a null value the result is still an empty string.
                _rfidComm.TryReadTagID(out string id);
                return id.Trim();
            }
            catch (SonoLabRFIDException ex)
            {
                _logger.Warn("RFID exception while trying to read tag ID", ex);
                return string.Empty;
            }    
            catch (Exception ex)
            {
                _logger.Warn("Exception while trying to read tag ID", ex);
                return string.Empty;
            }
        }
    }
}
