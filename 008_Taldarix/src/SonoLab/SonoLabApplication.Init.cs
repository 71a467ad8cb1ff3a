using System;
using System.Threading.Tasks;
using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Events;
using Taldarix.SonoLab.History;
using Taldarix.SonoLab.MethodManager;
using Taldarix.SonoLab.Scheduler;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.Scripting.Core;
using Unity;

namespace Taldarix.SonoLab
{
    public abstract partial class SonoLabApplication
    {
        /// <summary>
        /// After Preinitialize: registers the classes, checks and applies the cluster instrument's settings, points the logs
        /// and board settings at their folders, and resolves the services the start and the application use.
        /// </summary>
        public virtual void Initialize()
        {
            ResolveClusterRepository();
            if (!ValidateClusterParameters())
                return;
            if (InstrumentConfiguration.IsClusterInstrument)
                ConfigureForClusterMode();

            SetLoggingAndBoardSettingsRoot(out string loggingRoot, out string boardSettingsRoot);
            LoggerManager.Configure(loggingRoot, boardSettingsRoot);
            CurrentActivityManager.Initialize(_eventAggregator);

            _keyValueRepository = _container.Resolve<IKeyValueRepository>();
            _keyValueRepository.GetInstrumentName += GetInstrumentNameFromKey;
            _lastStartTimeCache = new DateTimeWriteThroughCache(_keyValueRepository, DatabaseKey.LastSonoLabStartTime);
            _lastStartTimeCache.Value = DateTime.Now;

            _instrumentStatus = _container.Resolve<IInstrumentStatus>();
            _sonoLabSettingsRepository = _container.Resolve<ISonoLabSettingsRepository>();
            _messageManager = _container.Resolve<IMessageManager>();
            _currentUserManager = _container.Resolve<ICurrentUserManager>();
            _permissionsManager = _container.Resolve<IPermissionsManager>();
            _boardSettings = _container.Resolve<IBoardSettingsValidation>();
            _consumableUsageRepository = _container.Resolve<IConsumableUsageRepository>();
            _methodTemplateRepository = _container.Resolve<IMethodTemplateRepository>();
            _currentMethodManager = _container.Resolve<ICurrentMethodManager>();
            _scheduleRepository = _container.Resolve<IScheduleRepository>();
            _methodRunner = _container.Resolve<IMethodRunner>();
            _remainingTreatmentTimeManager = _container.Resolve<IRemainingRunTimeManager>();
            _deviceStatusManager = _container.Resolve<IDeviceStatusManager>();
            _invalidEncoderPositionManager = _container.Resolve<InvalidEncoderPositionManager>();
            _periodicTaskRunner = _container.Resolve<IPeriodicTaskRunner>();
            _limsFileWriter = _container.Resolve<ILimsFileWriter>();
            _historyFileWriter = _container.Resolve<IHistoryFileWriter>();
            _methodRunSummaryWriter = _container.Resolve<IMethodRunSummaryFileWriter>();
            _barcodesFileWriter = _container.Resolve<IBarcodesFileWriter>();
            _rfidScansFileWriter = _container.Resolve<IRFIDScansFileWriter>();
            _remoteApi = _container.Resolve<IRemoteApi>();
            _httpApiServer = _container.Resolve<IHttpApiServer>();
            _eventAggregator.GetEvent<StatusRestartRequested>().Subscribe(HandleRestartApplication);
            _eventAggregator.GetEvent<ScriptStarting>().Subscribe(LatchLightCurtainCrossed);
        }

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
                _instrumentScripter = _container.Resolve<IScriptInstrumentControl>();
                new ScriptingCustomization().CustomizeScriptVariables(_instrument, _instrumentStatus, this, _instrumentScripter);
                var instrumentStatus = _container.Resolve<IInstrumentStatus>();
                await _instrument.Init();

                // ManField runs with acoustics or motion missing: Instrument230.Init throws what it treats as fatal
                bool manField = InstrumentConfiguration.Taldarix_ManField_Standalone;
                if (!manField && !instrumentStatus.AcousticsConnected)
                {
                    result.Result = InitInstrumentResultType.AcousticInitCommunicationFailure;
                }
                else if (!manField && InstrumentConfiguration.Motion_System != MotionSystem.None && !instrumentStatus.MotionConnected.MotionSubsystemConnected())
                {
                    result.Result = InitInstrumentResultType.MotionInitCommunicationFailure;
                }
            }
            catch (ManFieldInitException ex)
            {
                _logger.Error("Instrument initialization: no subsystem responding", ex);
                result.Result = InitInstrumentResultType.NoSubsystemsResponding;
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
