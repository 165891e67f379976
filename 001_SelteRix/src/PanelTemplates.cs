/*
 * Keeps panel templates in a dictionary keyed by each template's own Name. Templates can be looked
 * up by name, enumerated, and disposed together.
 */
using System;
using System.Collections.Generic;
using System.Collections;
namespace SelteRix
{
	public class PanelTemplates
	{
		Dictionary<string, IWorkingAreaPanelTemplate> _Templates;

		public PanelTemplates()
		{
			_Templates = new Dictionary<string, IWorkingAreaPanelTemplate>();
		}

		public void Dispose()
		{
			// Disposes every template, then empties the collection.
			foreach (IWorkingAreaPanelTemplate item in _Templates.Values)
			{
				item.Dispose();
			}
			_Templates.Clear();
		}

		public int Count
		{
			get { return (_Templates.Count); }
		}

		public IWorkingAreaPanelTemplate this[string templateName]
		{
			// An unknown name throws KeyNotFoundException rather than returning null.
			get { return (_Templates[templateName]); }
		}



        public IEnumerator<IWorkingAreaPanelTemplate> GetEnumerator()
		{
            return _Templates.Values.GetEnumerator();
		}

        public void Add(IWorkingAreaPanelTemplate panelTemplate)
        {
            // The key comes from the template itself, so adding a second template with the same
            // Name throws ArgumentException.
            _Templates.Add(panelTemplate.Name, panelTemplate);
        }

    }

}
