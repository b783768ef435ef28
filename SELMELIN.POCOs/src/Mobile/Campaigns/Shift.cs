/*
 * Read-only mobile view of a shift, copied once from the shift record. start and end are TimeSpan
 * values taken from start_time and end_time, so a shift holds no calendar date of its own.
 */
using System;

namespace SELMELIN.POCOs.Mobile.Campaigns
{
    public class Shift
    {
        public Shift(SELMELIN.POCOs.Shift.Shift shift) {
            this.data_id = shift.shift_id;
            this.code = shift.code;
            this.description = shift.description;
            this.start = shift.start_time;
            this.end = shift.end_time;
        }
        
        public int data_id {
            get;
            private set;
        }

        public string code {
            get;
            private set;
        }

        public string description {
            get;
            private set;
        }

        public TimeSpan start { 
            get;
            private set;
        }

        public TimeSpan end {
            get;
            private set;
        }
    }
}
