/*
 * Holds an ordered list of per-axis target values for a motion system, and offers parsing from
 * comma-separated text or a JSON array, element-wise arithmetic, tolerance comparison and
 * resizing. Enumeration, formatting, hashing and ToList all go through CopyTargets, which
 * snapshots the list under _targetsLock, the same lock the indexer setter takes; the indexer
 * getter reads without it. Arithmetic, scaling and resizing return new instances built from such
 * snapshots. InstrumentConfiguration supplies the axis count used by validation, TryParse and
 * IsNear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Taldarix.Common.Interfaces;
using Newtonsoft.Json.Linq;
using static Taldarix.Common.LoggerManager;
using ILogger = Taldarix.Common.Interfaces.ILogger;

namespace Taldarix.Common
{
    public class Coordinate : ICoordinate, IEnumerable<double>
    {
        private List<double> _targets { get; set; }

        /// <summary>
        /// Built through the params constructor, so it has one axis holding 0.0; TryParse with an
        /// out argument hands back this shared instance when parsing fails.
        /// </summary>
        public static Coordinate InvalidCoordinate = new Coordinate(0);

        /// <summary>
        /// Blank tokens are skipped, so "1,,2" passes here, and more tokens than the configured
        /// axis count fail; TryParse(string) instead fails on a blank token and sets no count
        /// limit.
        /// </summary>
        public static bool IsValidCoordinateString(string text)
        {
            string[] tokens = text.Split(',');
            if (tokens.Length == 0)
                return false;
            if (tokens.Length > InstrumentConfiguration.Motion_NumberOfAxes)
                return false;
            foreach (string v in tokens)
            {
                string token = v.Trim();
                if (token.Length == 0)
                    continue;
                double d;
                if (!double.TryParse(token, out d))
                    return false;
            }
            return true;
        }

        public Coordinate(params double[] targets)
        {
            _targets = new List<double>(targets);
        }

        public Coordinate(IEnumerable<double> targets)
        {
            _targets = new List<double>(targets);
        }

        /// <summary>
        /// Every token must parse or double.Parse throws; blank or whitespace-only text gives a
        /// zero-length coordinate.
        /// </summary>
        public Coordinate(string text)
        {
            text = text.Trim();
            if (string.IsNullOrEmpty(text))
            {
                _targets = new List<double>();
            }
            else
            {
                _targets = new List<double>(text.Split(',').Select(s => double.Parse(s)));
            }
        }

        /// <summary>
        /// Starts from zeros, so tokens that are missing or fail to parse leave 0.0 and extra
        /// tokens are ignored: length 3 with "1,x" gives 1, 0, 0.
        /// </summary>
        public Coordinate(int length, string text)
        {
            var coord = CreateCoordinateOfLength(length);
            coord.SetValues(text);
            _targets = coord._targets;
        }

        /// <summary>
        /// A non-JArray argument makes the cast throw InvalidCastException.
        /// </summary>
        public Coordinate(object obj) : this((JArray)obj)
        {
        }

        public static Coordinate CreateCoordinateOfLength(int length)
        {
            List<double> values = new List<double>();
            for (int axis = 0; axis < length; axis++)
            {
                values.Add(0.0);
            }
            return new Coordinate(values);
        }

        public Coordinate(JArray jsonArray)
        {
            _targets = jsonArray.ToObject<List<double>>();
        }

        /// <summary>
        /// Shared by the indexer setter and CopyTargets so a snapshot never sees a write halfway
        /// through.
        /// </summary>
        private object _targetsLock = new object();

        public static bool TryParse(string text)
        {
            if (string.IsNullOrEmpty(text.Trim()))
                return false;

            var tokens = text.Trim().Split(',');
            foreach (var token in tokens)
            {
                double d;
                if (!double.TryParse(token.Trim(), out d))
                    return false;
            }
            return true;
        }


        /// <summary>
        /// Gets or sets the targets at the specified axis.
        /// </summary>
        public double this[int i]
        {
            get
            {
                // An out-of-range read logs a warning and yields 0.0 instead of throwing; the
                // setter has no such check and lets the list throw.
                if (i < 0 || i >= Length)
                {
                    _logger.Warn(string.Format("Attempt to retrieve target coordinate for axis {0} (invalid axis). This coordinate has {1} axes.", i.GetAxisName(), _targets.Count));
                    return 0.0;
                }
                else
                    return _targets[i];
            }
            set
            {
                lock (_targetsLock)
                {
                    _targets[i] = value;
                }
            }
        }

        /// <summary>
        /// Return the number of targets.
        /// </summary>
        public int Length
        {
            get { return _targets.Count; }
        }

        public bool SetValues(string text)
        {
            string[] tokens = text.Split(',');
            // Only as many tokens as there are axes are used, and a token that fails to parse
            // leaves that axis unchanged; the method returns true in every case.
            int len = Math.Min(Length, tokens.Length);
            for (int i = 0; i < len; i++)
            {
                double d;
                if (double.TryParse(tokens[i], out d))
                {
                    this[i] = d;
                }
            }
            return true;
        }

        private static ILogger _logger = LoggerManager.GetLogger();

        public override bool Equals(object obj)
        {
            Coordinate c = obj as Coordinate;
            if (c == null)
                return false;

            // Compares each axis exactly; GetHashCode hashes the same values plus Length, so
            // coordinates that are equal here hash alike.
            if (Length != c.Length)
                return false;
            for (int i = 0; i<Length;i++)
            {
                if (this[i] != c[i])
                    return false;
            }
            return true;
        }

        public bool IsNear(object obj, double tolerance=0.01, bool skipCoverAxis=false)
        {
            Coordinate c = obj as Coordinate;
            if (c == null)
                throw new ArgumentOutOfRangeException("obj");

            if (Length != c.Length)
                return false;
            // Walks the configured axis count rather than Length, so an axis past Length reads 0.0
            // through the indexer on both sides. With the default 0.01, 1.000 and 1.009 match but
            // 1.000 and 1.02 do not.
            for (int i = 0; i < InstrumentConfiguration.Motion_NumberOfAxes; i++)
            {
                if (skipCoverAxis && i == InstrumentConfiguration.Motion_CoverAxis)
                {
                    continue;
                }
                if (Math.Abs(this[i] - c[i]) > tolerance)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Zero axes, from the params constructor called with no arguments.
        /// </summary>
        public static Coordinate Empty { get; } = new Coordinate();
        public static ICoordinate operator +(Coordinate x, ICoordinate y)
        {
            if (y == null)
                throw new ArgumentNullException("y");
            if (x.Length != y.Length)
                throw new ArgumentOutOfRangeException(string.Format("Coordinates must have same Length in order to add them. x.Length={0}, y.Length={1}", x.Length, y.Length));

            // new Coordinate(x) binds to the IEnumerable<double> constructor and copies a
            // snapshot, so x itself is left untouched.
            Coordinate newCoord = new Coordinate(x);
            for (int i = 0; i < x.Length; i++)
            {
                newCoord[i] += y[i];
            }
            return newCoord;
        }
        public static ICoordinate operator -(Coordinate x, ICoordinate y)
        {
            if (y == null)
                throw new ArgumentNullException("y");
            if (x.Length != y.Length)
                throw new ArgumentOutOfRangeException(string.Format("Coordinates must have same Length in order to subtract them. x.Length={0}, y.Length={1}", x.Length, y.Length));
            Coordinate newCoord = new Coordinate(x);
            for (int i = 0; i < x.Length; i++)
            {
                newCoord[i] -= y[i];
            }
            return newCoord;
        }

        public static ICoordinate operator *(Coordinate c, double factor)
        {
            return new Coordinate(c.Select(x => x * factor));
        }

        public IEnumerator<double> GetEnumerator()
        {
            return (CopyTargets().GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return (CopyTargets().GetEnumerator());
        }

        public override string ToString()
        {
            // With "0.0#", 2 prints as "2.0" and 1.234 as "1.23", joined by ", ".
            return ToString("0.0#");
        }

        public string ToString(string format)
        {
            return string.Join(", ", CopyTargets().Select(value => value.ToString(format)));
        }

        private List<double> CopyTargets()
        {
            List<double> list;
            lock (_targetsLock)
            {
                list = _targets.ToList();
            }
            return list;
        }

        public static bool TryParse(string text, out Coordinate coord)
        {
            // A parse error, or null text, is caught and leaves InvalidCoordinate in coord; when
            // every token parses but there are more than the axis count, coord holds the parsed
            // values yet false is returned.
            coord = Coordinate.InvalidCoordinate;
            try
            {
                var values = new List<double>(text.Split(',').Select(s => double.Parse(s)));
                coord = new Coordinate(values);
            }
            catch (Exception e)
            {
                return false;
            }
            return coord.Length <= InstrumentConfiguration.Motion_NumberOfAxes;
        }

        public override int GetHashCode()
        {
            var hashCode = -425428423;
            foreach (double value in CopyTargets())
            {
                hashCode = hashCode * -1521134295 + value.GetHashCode();
            }
            hashCode = hashCode * -1521134295 + Length.GetHashCode();
            return hashCode;
        }

        public List<double> ToList()
        {
            // Gives the caller its own list, so changing it cannot alter this coordinate.
            return CopyTargets().Select(d => d).ToList();
        }

        public ICoordinate EnsureLength(int length)
        {
            // Returns this same instance when the length already matches; otherwise copies into a
            // new zero-filled coordinate, so 1, 2 becomes 1, 2, 0 for length 3 or just 1 for
            // length 1.
            if (Length == length)
                return this;

            var newCoord = CreateCoordinateOfLength(length);
            for (int i= 0; i < Math.Min(length, Length);i++)
            {
                newCoord[i] = this[i];
            }
            return newCoord;
        }

        public ICoordinate Copy()
        {
            return new Coordinate(this);
        }
    }
}
