/*
 * Holds labelled intervals in a dictionary keyed by int. Each Interval carries an ID, a label and
 * a From/To pair of longs. It can take its fields from another instance and compares by value
 * across all four fields.
 */
using System.Collections.Generic;
using Branelor.Hdf5.FileIO;


namespace Branelor.CMOS.Base
{
    public class AnalysisInfo
    {
        private const string dataSetName = "AnalysisInfo";
        public Dictionary<int, Interval> Intervals { get; set; }

        public AnalysisInfo()
        {
            // Starts with an empty dictionary, so callers can add entries without a null check.
            this.Intervals = new Dictionary<int, Interval>();
        }

        public class Interval  
        { 
            public int ID { get; set; }
            public string Label { get; set; }
            public long From { get; set; }
            public long To { get; set; }

            public Interval()
            {
                // Every numeric field begins at -1 and the label empty, so an untouched Interval
                // can be told apart from a filled one.
                this.ID     = -1;
                this.Label  = "";
                this.From   = -1;
                this.To     = -1;
            }

            /// <summary>
            /// Assigns the four fields from otherInterval into this existing instance instead of
            /// returning a new one; a null argument throws on the first read.
            /// </summary>
            public void DeepCopy(Interval otherInterval)
            {
                ID = otherInterval.ID;
                Label = otherInterval.Label;
                From = otherInterval.From;
                To = otherInterval.To;
            }
            public override bool Equals(object other)
            {
                if(other is Interval oInterval)
                {
                    // Equal only when all four fields match, with Label compared by string value;
                    // a non-Interval argument, including null, falls through to false.
                    if(oInterval.ID == this.ID && oInterval.Label == this.Label && oInterval.From == this.From && oInterval.To == this.To)
                    {
                        return true;
                    }
                }
                return false;
            }
            public override int GetHashCode()
            {
                // Mixes the fields by multiplying by 397 and XOR-ing; From and To are cast to int,
                // so only their low 32 bits take part, and Equals still separates values that hash
                // alike.
                var hashCode = ID;
                hashCode = (hashCode * 397) ^ Label.GetHashCode();
                hashCode = (hashCode * 397) ^ (int) From;
                hashCode = (hashCode * 397) ^ (int) To;
                return hashCode;
            }
        }
    }
}
