/*
 * A bindable list of string key/value pairs whose text form is always empty.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Sage.DigitalArchive.Model
{
    public class DocStoreProperties : BindingList<KeyValuePair<string, string>>
    {
        public override string ToString()
        {
            return string.Empty;
        }
    }
}
