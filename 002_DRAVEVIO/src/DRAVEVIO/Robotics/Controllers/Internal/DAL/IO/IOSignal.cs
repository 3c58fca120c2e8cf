/*
 * Reads I/O signal settings from the controller's configuration branch through DataAccessObject
 * getters, each call naming a signal instance and an attribute. GetUnitMap turns a mapping string
 * of numbers joined by '-' for ranges and ',' for lists into an inclusive lower/upper pair. The
 * lower bound is the first number, and the width is the bit count that GetNumberOfBits computes
 * with a small tokenizer. IOSignals lists signal names from the separate I/O system branch.
 */
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Text;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL.IO
{
    internal class IOSignal : DataAccessObject
    {
        /// <summary>
        /// Separator codes passed out of GetNumberAndStringSeparator; they are only compared for
        /// equality, so all that matters is that they differ.
        /// </summary>
        private const Int32 NUM_COMMA = 2;
        private const Int32 NUM_MINUS = 3;
        private const Int32 NUM_EXIT = 4;
        private const Int32 NUM_ERROR = 5;

        public IOSignal(Controller controller) :
            base(controller, Url.Append(controller.Url, "/CONFIG", "/EIO", "/EIO_SIGNAL")) {
        }

        public Single GetMaxValue(String instance) {
            return this.GetSingleValue(instance, "MaxLog");
        }

        public Single GetMinValue(String instance) {
            return this.GetSingleValue(instance, "MinLog");
        }

        /// <summary>
        /// Example "0-7": the prefix before '-' gives lower 0 and GetNumberOfBits returns 8, so the
        /// map is 0..7. A bare "3" gives lower 3 and one bit, so the map is 3..3.
        /// </summary>
        public UnitMap GetUnitMap(String instance, String mapName) {
            String map = this.GetStringValue(instance, mapName);
            Int32 index = map.IndexOfAny(new Char[] { '-', ',' });
            Int32 lower = 0;

            // A map with no separator is a single number and is the lower bound; one that starts
            // with a separator leaves lower at 0.
            if (index > 0) {
                String lowerStr = map.Substring(0, index);
                lower = Int32.Parse(lowerStr);
            } else if (index < 0) {
                lower = Int32.Parse(map);
            }

            Int32 bits = this.GetNumberOfBits(map);
            return new UnitMap(lower, lower + bits - 1);
        }

        public String GetUnit(String instance) {
            return this.GetStringValue(instance, "Unit");
        }

        /// <summary>
        /// Counts the bits a mapping string covers: a single number adds one and a range a-b adds
        /// b-a+1, so "0-3,8" gives 4 + 1 = 5.
        /// </summary>
        private Int32 GetNumberOfBits(String indata) {
            Int32 idx = 0;
            Int32 separator;
            Int32 prev = 0;
            // The first number counts here only when a ',' or the end follows it; if a '-'
            // follows, it starts a range and the range case counts it.
            Int32 val = this.GetNumberAndStringSeparator(indata, ref idx, out separator);
            if (separator == NUM_COMMA || separator == NUM_EXIT) {
                prev += 1;
            }
            while (separator != NUM_ERROR) {
                switch (separator) {
                    case NUM_MINUS:
                        // Keeps the range start, because val is overwritten by the range end on
                        // the next read.
                        Int32 nonInterruptedPrev = val;
                        val = this.GetNumberAndStringSeparator(indata, ref idx, out separator);
                        if (separator == NUM_COMMA || separator == NUM_EXIT) {
                            prev = (prev + ((val - nonInterruptedPrev) + 1));
                        }
                        break;
                    case NUM_COMMA:
                        val = this.GetNumberAndStringSeparator(indata, ref idx, out separator);
                        if (separator == NUM_COMMA || separator == NUM_EXIT) {
                            prev += 1;
                        }
                        break;
                    case NUM_EXIT:
                        return prev;
                }
            }
            return 0;
        }

        /// <summary>
        /// Reads one number from idx onward. Digits are collected, any other character except ','
        /// and '-' is skipped, and the scan stops just past the first ',' or '-', leaving idx on
        /// the next token. Reaching the end reports NUM_EXIT. If no digit was collected,
        /// Convert.ToInt32 gets an empty string and throws FormatException.
        /// </summary>
        private Int32 GetNumberAndStringSeparator(String indata, ref Int32 idx, out Int32 separator) {
            StringBuilder tmp = new StringBuilder();
            while (idx < indata.Length) {
                var c = indata[idx];
                if (c == ',') {
                    idx += 1;
                    separator = NUM_COMMA;
                    return Convert.ToInt32(tmp.ToString());
                }
                if (c == '-') {
                    idx += 1;
                    separator = NUM_MINUS;
                    return Convert.ToInt32(tmp.ToString());
                }
                if (Char.IsDigit(c)) {
                    tmp.Append(c);
                }
                idx += 1;
            }
            if (idx >= indata.Length) {
                separator = NUM_EXIT;
                return Convert.ToInt32(tmp.ToString());
            }
            separator = NUM_ERROR;
            return 0;
        }

        /// <summary>
        /// Inclusive bit range of a signal mapping, fixed at construction; Empty is the 0..0 pair.
        /// </summary>
        public struct UnitMap
        {
            public static UnitMap Empty = new UnitMap(0, 0);

            private int _lower;
            private int _upper;

            public UnitMap(int lower, int upper) {
                this._lower = lower;
                this._upper = upper;
            }

            public int Lower {
                get {
                    return this._lower;
                }
            }

            public int Upper {
                get {
                    return this._upper;
                }
            }
        }
    }

    /// <summary>
    /// Reads signal names below /IOSYSTEM/IOSIGNALS, not the configuration branch that IOSignal
    /// uses.
    /// </summary>
    internal class IOSignals : DataAccessObject {

        public IOSignals(Controller controller) :
            base(controller, Url.Append(controller.Url, "/IOSYSTEM", "/IOSIGNALS")) {
        }

        public List<String> GetSignals() {
            return this.GetChildren();
        }
    }
}
