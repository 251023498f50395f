using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace Average
{
    /// <summary>
    /// Rolling window of readings with cached average, min and max, plus stored relative deviation
    /// and difference from a reference.
    /// </summary>
    internal class TAvg
    {
        public int maxItems;
        private double max;
        private double min;
        private double avg;
        private double dev;        //deviation from reference
        private double dif;        //difference from reference
        public List<double> Items;
        bool NeedRecalc;


        [Conditional("DEBUG")]
        public static void DebugPrintTrace()
        {
            StackTrace stackTrace = new StackTrace(true);
            StackFrame sframe = stackTrace.GetFrame(1);
            Console.WriteLine("Trace " + sframe.GetMethod().Name + " " + sframe.GetFileName() + ":" + sframe.GetFileLineNumber() + "\n");
        }

        public TAvg(int imax)
        {
            Items = new List<double>();
            maxItems = imax;
            NeedRecalc = false;
            min = 0;
            max = 0;
            avg = 0;
        }

        public void Add(double value)
        {
            Items.Add(value);
            // Drops the oldest reading once the count passes maxItems, so the window keeps the
            // newest maxItems values. With maxItems 0 or less every reading is removed right after
            // it is added.
            if (Items.Count > maxItems) Items.RemoveAt(0);
            NeedRecalc = true;
        }

        public void Clear()
        {
            Items.Clear();
            NeedRecalc = true;
        }

        void average()
        {
            // On an empty window min, max and average all read 0, not NaN.
            if (Items.Count > 0)
            {
                // Min and max start from the first item rather than from 0, so a window of only
                // negative or only positive readings still gives true extremes.
                min = Items[0];
                max = Items[0];
                double valuesum = 0;

                for (int j = 0; j < Items.Count; j++)
                {
                    valuesum += Items[j];					//calculate av
                    if (Items[j] > max) max = Items[j];    //calculate max
                    if (Items[j] < min) min = Items[j];    //calculate min
                }
                avg = valuesum / Items.Count;
            }
            else
            {
                min = 0;
                max = 0;
                avg = 0;
            }
            NeedRecalc = false;
        }

        /// <summary>
        /// Average between all of the values. 
        /// </summary>
        public double Average
        {
            get
            {
                // Values are recomputed lazily on first read after Add or Clear; later reads reuse
                // the cached result until the window changes again.
                if (NeedRecalc) average();
                return avg;
            }
        }

        /// <summary>
        /// Get last of the values. 
        /// </summary>
        public double LastValue
        {
            get
            {
                if (Items.Count > 0)
                    return Items[Items.Count - 1];
                else
                    return 0;
            }
        }

        /// <summary>
        /// Get the minimal value of the all items.
        /// </summary>
        public double Min
        {
            get
            {
                if (NeedRecalc) average();
                return min;
            }
        }

        /// <summary>
        /// Get the maximal value of all items.
        /// </summary>
        public double Max
        {
            get
            {
                if (NeedRecalc) average();
                return max;
            }
        }

        /// <summary>
        /// Get standart deviation of system.
        /// </summary>
        public double StDev
        {
            get
            {
                double rms;
                double avg = Average;
                double sqr = 0;
                for (int j = 0; j < Items.Count; j++)
                {
                    double diff = (Items[j] - avg) * (Items[j] - avg);
                    sqr += diff;
                }
                // Sample deviation divides by n - 1, e.g. readings 1, 2, 3 give sqrt(2 / 2) = 1.
                // One reading or none gives 0, which also avoids dividing by zero.
                if (Items.Count > 1)
                {
                    rms = Math.Sqrt(sqr / (Items.Count - 1));
                }
                else
                    rms = 0;
                return rms;
            }
        }

        /// <summary>
        /// Set the reference to calculate relative deviation. Reference shoild be not '0'
        /// </summary>
        public static double GetStaticDev(double value, double reference)
        {
            // Relative deviation as a fraction, e.g. value 105 with reference 100 gives 0.05. A
            // zero reference gives infinity or NaN.
            return (value - reference) / reference;
        }

        /// <summary>
        /// Get caclulated deviation from reference.
        /// </summary>
        public double Dev
        {
            get
            {
                return dev;
            }
        }

        /// <summary>
        /// Set the reference value guessed as base for further calculations. Use this function too initiate the comparison reference value for deviation.
        /// </summary>
        public double setDev(double value, double reference)
        {
            // Stores the result so Dev returns it until the next call; same fraction and
            // zero-reference rule as GetStaticDev.
            dev = (value - reference) / reference;
            return dev;
        }

        /// <summary>
        /// Get the difference between measured value and reference.
        /// </summary>
        public double Diff
        {
            get
            {
                return dif;
            }
        }

        /// <summary>
        /// Set the reference to calculate the difference.
        /// </summary>
        public double setDiff(double value, double reference)
        {
            // Absolute difference in the reading's own units, e.g. 105 against 100 gives 5; kept
            // for Diff.
            dif = value - reference;
            return dif;
        }
    }
}
