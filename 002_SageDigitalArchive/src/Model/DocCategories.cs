/*
 * Keeps a container's category names, keyed by their upper-case form so that names differing only
 * in case count once. A DataTable mirrors the names for data binding and receives rows in
 * insertion order, while the list itself is sorted by key. An empty category is always present
 * from construction.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Sage.DigitalArchive.Model
{
    public class DocCategories : SortedList<string , DocCategory>
    {
        private DataTable _tableSource = new DataTable("Categories");

        public DocCategories()
        {
            _tableSource.Columns.Add(new DataColumn("Name"));
            // Guarantees a blank category, which sorts first among the keys.
            this.Add(string.Empty);           
        }

        /// <summary>
        /// A trailing "^" marks the category unique and is stripped, e.g. "Invoice^" stores key
        /// "INVOICE" with value "Invoice" and IsUnique true. A later duplicate is ignored, so the
        /// first spelling and uniqueness flag are kept. A null value throws at EndsWith.
        /// </summary>
        public void Add(string value)
        {
            bool unique = false;

            if (value.EndsWith("^"))
            {
                unique = true;
                value = value.Remove(value.Length - 1);
            }

            if (!this.Keys.Contains(value.ToUpper()))
            {
                this.Add(value.ToUpper(), new DocCategory (value, unique));
                _tableSource.Rows.Add(new object[] { value });
            }            
        }

        public void Add(string[] values)
        {
            foreach (string item in values)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Matches case-insensitively through the upper-case key and returns null instead of
        /// throwing when the category is absent.
        /// </summary>
        public DocCategory TryGet(string category)
        {
            if (this.ContainsKey(category.ToUpper()))
            {
                return this[category.ToUpper()];
            }
            else
            {
                return null;
            }
        }

        internal DataTable TableSource
        {
            get
            {
                return _tableSource;
            }
        }
    }
}
