/*
 * Named on/off flags keyed by process name, where true means red and a name never set reads as
 * green. SetSignalGreen stores false rather than removing the key. As a shell service, Run does
 * nothing and Dispose clears every flag.
 */
using System.Collections.Generic;

namespace SelteRix
{
	/// <summary>
	/// Summary description for Semaphor.
	/// </summary>
	public class Semaphor : IShellService
	{

		#region private properties
		
		private Dictionary<string, bool> _Processes;

		#endregion

		#region public methods

		public Semaphor()
		{
			_Processes = new Dictionary<string, bool>();
		}

		public void SetSignalGreen(string processName)
		{

			this[processName] = false;

		}
		
		public void SetSignalRed(string processName)
		{

			this[processName] = true;
		
		}

		/// <summary>
		/// Gives the same result as the indexer's getter: false for an unknown name.
		/// </summary>
		public bool IsSignalRed(string processName)
		{

			bool isRed = false;
			if (_Processes.ContainsKey(processName))
				isRed = _Processes[processName];

			return isRed;

		}
		
		public bool this[string processName]
		{

			get
			{

				bool isRed = false;
				if (_Processes.ContainsKey(processName))
					isRed = _Processes[processName];

				return isRed;

			}
			// Adds the name on first use and overwrites it after that; keys are compared
			// case-sensitively, and a null name throws.
			set
			{

				if (!_Processes.ContainsKey(processName))
					_Processes.Add(processName, value);
				else
					_Processes[processName] = value;
			
			}

		}

		public void ClearAllSignals()
		{

			_Processes.Clear();

		}
		
		#endregion

		#region IShellService Members
		public void Run(IShell runningShell)
		{
			
		}

		public void Dispose()
		{
			ClearAllSignals();
		}
		#endregion
	}
}
