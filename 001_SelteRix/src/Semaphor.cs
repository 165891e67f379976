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

		public bool IsSignalRed(string processName)
		{

			bool flag = false;
			if (_Processes.ContainsKey(processName))
				flag = _Processes[processName];

			return flag;

		}
		
		public bool this[string processName]
		{

			get
			{

				bool flag = false;
				if (_Processes.ContainsKey(processName))
					flag = _Processes[processName];

				return flag;

			}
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
