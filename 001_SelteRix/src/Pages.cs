/*
 * Keeps Page objects keyed by their Name and owns them: Remove and Dispose dispose each page as it
 * leaves the collection.
 */
using System;
using System.Collections.Generic;

namespace SelteRix
{
    class Pages
    {
        private Dictionary<string, Page> _Pages;

        public Pages()
        {
            _Pages = new Dictionary<string, Page>();
        }

        public void Dispose()
        {
            foreach (Page page in _Pages.Values)
            {
                page.Dispose();
            }

            _Pages.Clear();
        }

        public Int32 Count
        {
            get { return _Pages.Count; }
        }

        public Page First
        {
            get
            {
                // First follows the dictionary's enumeration order, which is not tied to the order
                // in which pages were added.
                IEnumerator<Page> pages = this.GetEnumerator();
                pages.Reset();
                pages.MoveNext();
                return pages.Current;
            }
        }

        public Page this[string pageName]
        {
            get
            {
                // An unknown name yields null instead of throwing.
                if (_Pages.ContainsKey(pageName))
                {
                    return _Pages[pageName];
                }
                else
                {
                    return null;
                }
            }
        }

        public IEnumerator<Page> GetEnumerator()
        {
            return _Pages.Values.GetEnumerator();
        }

        public void AddNew(string pageName)
        {
            this.Add(new Page(pageName));
        }

        public void Add(Page page)
        {
            // Dictionary.Add throws an ArgumentException when a page with the same Name is already
            // present.
            _Pages.Add(page.Name, page);
        }

        public void Remove(Page page)
        {
            // The page is disposed before it is removed, so callers must not use it afterwards.
            page.Dispose();
            _Pages.Remove(page.Name);
        }
    }
}
