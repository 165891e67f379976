/*
 * Stores workspaces by name. AddNew builds one of the given type with its parameterless
 * constructor; a name already in use makes Dictionary.Add throw ArgumentException, and the new
 * instance is then not stored. The indexer throws KeyNotFoundException for an unknown name.
 * Dispose disposes every workspace before clearing, and enumeration order is not guaranteed.
 */
using System.Collections.Generic;

namespace SelteRix
{
	/// <summary>
	/// Summary description for Workspaces.
	/// </summary>
	public class Workspaces
	{

		#region private properties

		private Dictionary<string, IShellWorkspace> _Workspaces;

		#endregion
		
		#region public methods

		public Workspaces ()
		{
			
			_Workspaces = new Dictionary<string, IShellWorkspace>();

		}

		public void Dispose()
		{
			foreach(IShellWorkspace wkspace in this._Workspaces.Values)
				wkspace.Dispose();
		
			_Workspaces.Clear();
		}

		public int Count
		{
			get	{ return _Workspaces.Count; }
		}

		public IShellWorkspace this[string workspaceName]
		{
			get	{ return _Workspaces[workspaceName]; }
		}

		public IEnumerator<IShellWorkspace> GetEnumerator()
		{
			return _Workspaces.Values.GetEnumerator();
		}

		public void AddNew<workspaceType>(string workspaceName)
			where workspaceType : IShellWorkspace, new()
		{

			workspaceType wkspace = new workspaceType();
			_Workspaces.Add(workspaceName, wkspace);

		}
		
		#endregion

	}
	
}
