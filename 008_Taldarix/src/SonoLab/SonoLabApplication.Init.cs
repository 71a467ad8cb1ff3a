using System;
using System.Threading.Tasks;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Unity;

namespace Taldarix.SonoLab
{
    public abstract partial class SonoLabApplication
    {
        /// <summary>
        /// Resolves the instrument and opens its communication (acoustics, motion, RFID); a failure becomes the
        /// result the start reports (and may offer emulation for).
        /// </summary>
        protected virtual async Task<InitInstrumentResult> InitInstrument()
        {
            var result = new InitInstrumentResult { Result = InitInstrumentResultType.InitSuccess };
            try
            {
                _instrument = _container.Resolve<IInstrument>();
                var instrumentStatus = _container.Resolve<IInstrumentStatus>();
                await _instrument.Init();

                if (!instrumentStatus.AcousticsConnected)
                {
                    result.Result = InitInstrumentResultType.AcousticInitCommunicationFailure;
                }
                else if (InstrumentConfiguration.Motion_System != MotionSystem.None && !instrumentStatus.MotionConnected.MotionSubsystemConnected())
                {
                    result.Result = InitInstrumentResultType.MotionInitCommunicationFailure;
                }
            }
            catch (SonoLabUnsupportedInstrumentException ex)
            {
                _logger.Error("Instrument initialization: unsupported instrument", ex);
                result.Result = InitInstrumentResultType.InitInvalidInstrumentFailure;
                result.Message = ex.Message;
            }
            catch (SonoLabMotionException ex)
            {
                _logger.Error("Instrument initialization: motion failure", ex);
                result.Result = InitInstrumentResultType.MotionInitOtherFailure;
                result.Message = ex.Message;
            }
            catch (SonoLabAcousticException ex)
            {
                _logger.Error("Instrument initialization: acoustic failure", ex);
                result.Result = InitInstrumentResultType.AcousticInitCommunicationFailure;
                result.Message = ex.Message;
            }

            _logger.Info($"Instrument initialization result: {result.Result}");
            return result;
        }
    }
}
