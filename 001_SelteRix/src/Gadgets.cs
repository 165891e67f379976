/*
 * Keeps named gadgets in a dictionary and hands each one the shell given to the constructor as it
 * is added. Gadgets can be looked up by name, enumerated, and disposed together. GadgetId finds
 * the name under which a given gadget instance is stored.
 */
using System;
using System.Collections.Generic;
namespace SelteRix
{
	public class Gadgets
	{
		private Dictionary<string, IWorkingAreaGadget> _Gadgets;
        private IShell _Shell;

        public Gadgets(IShell shell)
		{
            _Shell = shell;
			_Gadgets = new Dictionary<string, IWorkingAreaGadget>();
        }

		public void Dispose()
		{
			foreach (IWorkingAreaGadget item in _Gadgets.Values)
			{
				item.Dispose();
			}
			_Gadgets.Clear();
		}

		public int Count
		{
			get { return (_Gadgets.Count); }
		}

		public IWorkingAreaGadget this[string gadgetName]
		{
			get { return (_Gadgets[gadgetName]); }
		}

        public IEnumerator<IWorkingAreaGadget> GetEnumerator()
		{
            return _Gadgets.Values.GetEnumerator();
        }

        public string GadgetId(IWorkingAreaGadget gadget)
        {
            // A linear search by reference. It returns the first matching name, or an empty string
            // when the gadget is not in the collection.
            string result = "";
            IWorkingAreaGadget storedGadget;
            foreach (string name in _Gadgets.Keys)
            {
                if (_Gadgets.TryGetValue(name, out storedGadget))
                {
                    if (storedGadget == gadget)
                    {
                        result = name;
                        break;
                    }
                }
            }  
            return result;
        }

		public void Add(IWorkingAreaGadget gadget, string gadgetName)
		{
            // The shell is assigned before adding, so with a duplicate name the gadget still
            // receives the shell but Add throws ArgumentException.
            gadget.Shell = _Shell;
            _Gadgets.Add(gadgetName, gadget);
		}

        public void AddNew<gadgetType>(string gadgetName) where gadgetType : IWorkingAreaGadget, new()
        {
            gadgetType result;
            // For value-type gadgets, default is non-null and is used as is. For reference types,
            // default is null, so a new instance is created with the parameterless constructor.
            if (default(gadgetType) != null)
                result = default(gadgetType);
            else
                result = new gadgetType();

            this.Add(result, gadgetName);
        }

    }

}
