/*
 * An ordered list of panels. Add stores the reference as given, while RemoveLast and Dispose
 * dispose each panel they remove. GetEnumerator lets callers use foreach in insertion order.
 */
using System.Collections.Generic;

namespace SelteRix
{
	/// <summary>
	/// Summary description for Panels.
	/// </summary>
	public class Panels
	{

		#region private properties

		private List<IWorkingAreaPanel> _Panels;
		
		#endregion

		#region public methods

		public Panels ()
		{

			_Panels = new List<IWorkingAreaPanel>();

		}

		public void Dispose()
		{
			foreach(IWorkingAreaPanel panel in this._Panels)
				panel.Dispose();

			_Panels.Clear();
		}
		
		public int Count
		{
			get	{ return _Panels.Count; }
		}

		public IEnumerator<IWorkingAreaPanel> GetEnumerator()
		{
			return _Panels.GetEnumerator();
		}
		
		public void Add(IWorkingAreaPanel panel)
		{
			_Panels.Add(panel);
		}
		
		/// <summary>
		/// Does nothing on an empty list; otherwise disposes the newest panel before dropping it.
		/// </summary>
		public void RemoveLast()
		{
			if (_Panels.Count > 0)
			{
				int idx = _Panels.Count - 1;
				_Panels[idx].Dispose();
				_Panels.RemoveAt(idx);
			}
		}
		
		#endregion

	}
	
}
