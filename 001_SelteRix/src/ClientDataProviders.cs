/*
 * Kinds of database client provider, with fixed numeric values 0 to 2.
 */
namespace SelteRix
{
	public enum ClientDataProviders
	{
		SqlNativeClientProvider = 0,
		OdbcProvider = 1,
		OleDbProvider = 2
	}
}
