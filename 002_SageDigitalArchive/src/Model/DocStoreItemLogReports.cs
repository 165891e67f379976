/*
 * Typed list of log report entries, adding nothing to List.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Sage.DigitalArchive.Model
{
	public class DocStoreItemLogReports : List<DocStoreItemLogReport>
	{
	}
}
