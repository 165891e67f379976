/*
 * Plain list of log entries, returned by the GetLogs methods and serialized in reports.
 */
using System.Collections.Generic;

namespace Sage.DigitalArchive.Model
{
    public class DocStoreItemLogs : List<DocStoreItemLog>
    {

        public DocStoreItemLogs()
        {

        }
    }
}
