/*
 * Builds the ordered list of niblets for a run. As niblets are added, it inserts extra dither and
 * motion niblets so the holder does not dither at one position for too long. Add passes each
 * niblet through a state tracker before appending it. The tracker remembers the last process
 * niblet, the last dither niblet, the current position and the seconds spent there. Treatment and
 * delay niblets can trigger an insertion, and process and end-process niblets reset the state.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Taldarix.SonoLab.MethodManager
{
    public class NibletList : INibletList
    {
        private readonly ILogger _logger = LoggerManager.GetLogger();
        private List<INiblet> _niblets;
        /// <summary>
        /// H12 is the position assumed at the start and after each process or end-process niblet.
        /// </summary>
        private HolderPosition _lastPosition = HolderPosition.H12;
        private ProcessNiblet _lastProcessNiblet = null;
        private DitherNiblet _lastDitherNiblet = null;
        /// <summary>
        /// Seconds of treatment and delay added since the last position change or the last inserted
        /// motion.
        /// </summary>
        private float _secondsAtLastPosition = 0;

        public NibletList()
        {
            _niblets = new List<INiblet>();
        }

        public int Count { get { return _niblets.Count; } }
        public int AFACount => _niblets.Count(n => n is AFANiblet);
        public int ProcessScanCount => _niblets.Count(n => n is ProcessNiblet || n is ScanNiblet);
        public int InstanceCount => _niblets.Count(n => n is AFANiblet || n is DelayNiblet);

        public void Add(INiblet niblet)
        {
            // The inserted niblets must come before the new one, so the treatment or delay that
            // triggered them runs after dithering has been stopped and restarted.
            InsertMotionNibletsIfNeeded(niblet);
            _niblets.Add(niblet);
        }

        private void InsertMotionNibletsIfNeeded(INiblet niblet)
        {
            switch (niblet)
            {
                case ProcessNiblet processNiblet:
                    _lastProcessNiblet = processNiblet;
                    _lastDitherNiblet = null;
                    _lastPosition = HolderPosition.H12;
                    _secondsAtLastPosition = 0;
                    break;
                case EndProcessNiblet _:
                    _lastDitherNiblet = null;
                    _lastProcessNiblet = null;
                    _lastPosition = HolderPosition.H12;
                    _secondsAtLastPosition = 0;
                    break;
                case TreatmentNiblet nibletTreatment:
                    InsertMotionNibletsIfNeeded(nibletTreatment.Duration);
                    // The duration is added after the check, so when an insertion resets the
                    // counter, only this niblet's time is counted.
                    _secondsAtLastPosition += nibletTreatment.Duration;
                    break;
                case DelayNiblet nibletDelay:
                    InsertMotionNibletsIfNeeded(nibletDelay.Duration);
                    _secondsAtLastPosition += nibletDelay.Duration;
                    break;
                case MotionNiblet nibletMotion:
                    // A motion to the same position does not reset the counter.
                    if (nibletMotion.Position != _lastPosition)
                    {
                        _lastPosition = nibletMotion.Position;
                        _secondsAtLastPosition = 0;
                    }
                    break;
                case DitherNiblet nibletDither:
                    _lastDitherNiblet = nibletDither;
                    break;
            }
        }
        /// <summary>
        /// An insertion needs all of these: a positive duration, time already spent at the
        /// position, and the last dither niblet starting dithering. Because time must already be
        /// spent, a single long first treatment is never split. Example: with a limit of 60, after
        /// 50 seconds a 20-second treatment gives 70, which is over 60. Dithering is stopped, a
        /// motion to the same position is added, dithering restarts, and the counter goes to 0 and
        /// then to 20.
        /// </summary>
        private void InsertMotionNibletsIfNeeded(float duration)
        {
            if (duration > 0 &&
                _secondsAtLastPosition > 0 &&
                _lastDitherNiblet != null && _lastDitherNiblet.Start &&
                _secondsAtLastPosition + duration > InstrumentConfiguration.Method_MaxSecondsDitheringAtPosition)
            {
                _logger.Info($"Inserting motion and dithering niblets lastPosition={_lastPosition}, secondsAtLastPosition={_secondsAtLastPosition}");
                // The inserted niblets take the step of the last process niblet.
                var step = _lastProcessNiblet.Step;
                // These are added straight to the list without passing through the tracker, so the
                // counter is cleared explicitly below.
                _niblets.Add(new DitherNiblet(false, step));
                _niblets.Add(new MotionNiblet(_lastPosition, step));
                _niblets.Add(new DitherNiblet(true, step));
                _secondsAtLastPosition = 0;
            }
        }

        public int IndexOf(INiblet niblet)
        {
            return _niblets.IndexOf(niblet);
        }

        /// <summary>
        /// Removing niblets does not change the tracking state, so niblets added afterwards are
        /// judged against the state built up before the removal.
        /// </summary>
        public void RemoveAt(int index)
        {
            _niblets.RemoveAt(index);
        }

        public INiblet this[int index]
        {
            get
            {
                return _niblets[index];
            }
        }

        public IEnumerator<INiblet> GetEnumerator()
        {
            return _niblets.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _niblets.GetEnumerator();
        }
    }
}
