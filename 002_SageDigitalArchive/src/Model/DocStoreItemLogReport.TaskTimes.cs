/*
 * One log report entry: the task that ran, optional start and end times, and its total time.
 */
using System;
using System.Xml.Serialization;
using Sage.DigitalArchive.Data;

namespace Sage.DigitalArchive.Model
{
    public partial class DocStoreItemLogReport
    {
		public DocStoreLogTasks   LogTask { get; set; }
		public DateTime? TaskStart { get; set; }
		public DateTime? TaskEnd { get; set; }
		public float TaskTotalTime{ get; set; }

    }
}
