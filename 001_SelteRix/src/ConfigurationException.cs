/*
 * An internal Exception subclass whose three constructors only pass their arguments to the
 * matching Exception constructors, so it carries no data of its own but can be caught apart from
 * other exceptions.
 */
using System;

namespace SelteRix
{
	/// <summary>
	/// Summary description for ConfigurationException.
	/// </summary>
	internal class ConfigurationException : Exception
	{

		#region public methods

		public ConfigurationException()
			: base()
		{ }

		public ConfigurationException(string message)
			: base(message)
		{ }

		public ConfigurationException(string message, Exception innerException)
			: base(message, innerException)
		{ }

		#endregion
	}

}
