/*
 * Keeps the most recent float samples in a fixed-size ring buffer and reports their mean, mean
 * absolute step, and standard deviation. AddSample drops samples that arrive sooner than the
 * minimum interval after the last accepted one. One lock guards the buffer, so adding and reading
 * may happen on different threads.
 */
using System;
using System.Diagnostics;
using System.Linq;


namespace Taldarix.Common
{
    public class TimeAveragedFloat
    {
        readonly object _lockObject = new object();

        /// <summary>
        /// This is the ring capacity; once it is reached, each new sample overwrites the oldest.
        /// </summary>
        int _maxNumberOfSamples;
        int _minMillisecondsBetweenSamples;

        float[] _samples;
        Stopwatch _lastSampleStopwatch;
        /// <summary>
        /// _nextSampleIndex is the slot the next sample goes into; _numberOfSamples counts filled
        /// slots and stops at capacity.
        /// </summary>
        int _nextSampleIndex;
        int _numberOfSamples;

        public TimeAveragedFloat(int maxNumberOfSamples, int minMillisecondsBetweenSamples)
        {
            if (maxNumberOfSamples <= 0)
                throw new ArgumentException("maxNumberOfSamples must be greater than zero");
            if (minMillisecondsBetweenSamples < 0)
                throw new ArgumentException("minMillisecondsBetweenSamples must not be negative");

            _maxNumberOfSamples = maxNumberOfSamples;
            _minMillisecondsBetweenSamples = minMillisecondsBetweenSamples;
            _samples = new float[_maxNumberOfSamples];
            _nextSampleIndex = 0;
            _numberOfSamples = 0;
        }

        public void AddSample(float sample)
        {
            lock (_lockObject)
            {
                // The first sample is always taken, since no stopwatch exists yet. Later samples
                // are kept only once the interval has passed since the last accepted one;
                // otherwise they are discarded, not queued.
                if (_lastSampleStopwatch == null || _lastSampleStopwatch.Elapsed.TotalMilliseconds >= _minMillisecondsBetweenSamples)
                {
                    _samples[_nextSampleIndex] = sample;
                    _nextSampleIndex = (_nextSampleIndex + 1) % _maxNumberOfSamples;
                    _numberOfSamples = Math.Min(_maxNumberOfSamples, (_numberOfSamples + 1));
                    if (_lastSampleStopwatch == null)
                    {
                        _lastSampleStopwatch = new Stopwatch();
                    }
                    _lastSampleStopwatch.Restart();
                }
            }
        }

        public float Average
        {
            get
            {
                lock (_lockObject)
                {
                    // Taking the first _numberOfSamples slots is correct in both states: before
                    // wrapping those are the filled slots, and after wrapping the count equals the
                    // capacity.
                    return _numberOfSamples == 0 ? 0 : _samples.Take(_numberOfSamples).Average();
                }
            }
        }

        public float AverageChange
        {
            get
            {
                lock (_lockObject)
                {
                    if (_numberOfSamples <= 1)
                    {
                        return 0;
                    }

                    float[] deltas = new float[_numberOfSamples - 1];
                    // Example: capacity 4 after 6 samples gives next index 2 and count 4, so
                    // oldest is (2 - 4 + 4) % 4 = 2 and the chronological order is slots 2, 3, 0,
                    // 1. Adding the capacity keeps the left operand non-negative.
                    int oldestIndex = (_nextSampleIndex - _numberOfSamples + _maxNumberOfSamples) % _maxNumberOfSamples;
                    for (int index = 1; index < _numberOfSamples; index++)
                    {
                        deltas[index - 1] = Math.Abs(_samples[(oldestIndex + index) % _maxNumberOfSamples] - _samples[(oldestIndex + index - 1) % _maxNumberOfSamples]);
                    }
                    return deltas.Average();
                }
            }
        }

        public Tuple<float, float> AverageAndStandardDeviation
        {
            get
            {
                lock (_lockObject)
                {
                    if (_numberOfSamples == 0)
                    {
                        return Tuple.Create(0f, 0f);
                    }

                    var values = _samples.Take<float>(_numberOfSamples);
                    return Tuple.Create(values.Average(), values.StandardDeviation());
                }
            }
        }
    }
}
