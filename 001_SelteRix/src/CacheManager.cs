/*
 * Connects registered caches to whatever store the host provides. When a cache saves, its stream
 * is read as UTF-8, prefixed with a timestamp and a "<Data>" marker, and passed on through
 * PersistCachedData. When a cache loads, text comes in through RequestCachedData, the prefix is
 * stripped back into the cache's LastUpdate, and the rest is returned as a fresh stream. Run
 * registers a thread-pool wait with a ten-minute timeout whose callback refreshes every overdue
 * cache. Pause removes that wait, and Dispose pauses, closes the handle and disposes the caches.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using System.Security.Cryptography;

namespace SelteRix
{
	/// <summary>
	/// Summary description for CacheManager.
	/// </summary>
	public class CacheManager : IShellService
	{
		
		/// <summary>
		/// One MD5 instance, created once and shared by every GetMD5Hash call.
		/// </summary>
		private static MD5 _MD5Digester = MD5.Create();

		#region public events

		/// <summary>
		/// With no subscriber, a load returns a null stream and a save stores nothing.
		/// </summary>
		public event OnRequestCachedData RequestCachedData;
		public event OnPersistCachedData PersistCachedData;

		#endregion

		#region private properties

		private List<Cache> _Caches;
		private WaitHandle _CheckCacheHandle;
		private RegisteredWaitHandle _CheckCacheRegisteredWaitHandle;
		
		#endregion

		#region public methods

		#region CTOR / DTOR

		public CacheManager ()
		{
			_Caches = new List<Cache>();
			// It starts unsignaled and nothing shown sets it, so the timer callback is driven by
			// the wait timeout.
			_CheckCacheHandle = new AutoResetEvent(false);
		}

		#endregion

		#region Feature: Cache Management

		/// <summary>
		/// Hooks the cache's load and save requests to the two private handlers below, so every
		/// registered cache is persisted the same way.
		/// </summary>
		internal void RegisterCache(Cache cache)
		{
			cache.LoadCachedData += new Cache.OnLoadCachedData(Cache_LoadCachedData);
			cache.SaveCachedData += new Cache.OnSaveCachedData(Cache_SaveCachedData);
			// Locked against the timer's check, which runs on a pool thread
			lock (_Caches)
				_Caches.Add(cache);
		}

		internal void UnregisterCache(Cache cache)
		{
			lock (_Caches)
				_Caches.Remove(cache);
		}

		/// <summary>
		/// Refreshes every registered cache whether or not it is due, unlike the timed check, which
		/// only refreshes overdue ones.
		/// </summary>
		public void RefreshContents()
		{
			foreach (Cache cache in _Caches)
				cache.DoRefresh();
		}

		#endregion
		
		/// <summary>
		/// Hashes the UTF-8 bytes and writes each of the 16 digest bytes as two uppercase hex
		/// digits, giving a 32-character string; a null input throws at ToCharArray.
		/// </summary>
		public static string GetMD5Hash (string inputString)
		{
			
			byte[] bytOriginal =  Encoding.UTF8.GetBytes(inputString.ToCharArray());
			byte[] bytHashed = _MD5Digester.ComputeHash(bytOriginal);

			StringBuilder sHashed = new StringBuilder();
			for (int i = 0; i < bytHashed.Length; i++)
				sHashed.Append(bytHashed[i].ToString("X2"));
			
			
			return sHashed.ToString();

		}

		#endregion

		#region private methods

		#region Feature: Cache Management

		private void Cache_SaveCachedData(Cache sender, Stream rawData)
		{
			// Rewinds first so the reader sees the whole payload, wherever the cache left the
			// position.
			rawData.Seek(0, SeekOrigin.Begin);
			if (PersistCachedData != null)
			{
				// The reader is not disposed, because disposing a StreamReader also closes
				// rawData, which is rewound for the cache below.
				System.IO.StreamReader streamReader = new System.IO.StreamReader(rawData, System.Text.Encoding.UTF8);
				string rawDataTxt = streamReader.ReadToEnd();

				rawDataTxt = PushTimeStampInformation(sender, rawDataTxt);
				PersistCachedData(sender.Name, rawDataTxt);
				// Leaves the cache's stream back at position 0 after reading it.
				rawData.Seek(0, SeekOrigin.Begin);
			}
		}

		private void Cache_LoadCachedData(Cache sender, out Stream cachedData)
		{

			// Null tells the cache nothing was stored; it stays null when no handler exists or the
			// text is null or empty.
			cachedData = null;
			if (RequestCachedData != null)
			{
				string rawDataTxt = null;
				RequestCachedData(sender.Name, out rawDataTxt);
				if ((rawDataTxt != null) && (rawDataTxt != ""))
				{
					rawDataTxt = PopTimeStampInformation(sender, rawDataTxt);
					// A new MemoryStream holding the payload without its timestamp, rewound so the
					// cache reads from the start.
					cachedData = new System.IO.MemoryStream();
					System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(cachedData, System.Text.Encoding.UTF8);
					streamWriter.Write(rawDataTxt);
					streamWriter.Flush();
					cachedData.Seek(0, SeekOrigin.Begin);
				}
			}
		}

		/// <summary>
		/// Stamps the cache with the current local time and returns "timestamp&lt;Data&gt;payload",
		/// with the time written by DateTime.ToString in the current culture.
		/// </summary>
		private string PushTimeStampInformation(Cache sender, string cachedData)
		{
			sender.LastUpdate = System.DateTime.Now;
			return (sender.LastUpdate.ToString() + "<Data>" + cachedData);
		}
		
		private string PopTimeStampInformation(Cache sender, string cachedData)
		{
			// Only the first "<Data>" is taken as the separator, so a later marker inside the
			// payload stays intact; without any marker the text is returned unchanged and
			// LastUpdate is not touched.
			int dataIndex = cachedData.IndexOf("<Data>");
			if (dataIndex >= 0)
			{

				string rawTimeStamp = cachedData.Substring(0, dataIndex);
				// 6 is the length of "<Data>", so only the payload remains.
				cachedData = cachedData.Substring(dataIndex+6);
				System.DateTime dt = System.DateTime.MinValue;
				// A timestamp that does not parse leaves LastUpdate at DateTime.MinValue.
				System.DateTime.TryParse(rawTimeStamp, out dt);
				sender.LastUpdate = dt;

			}

			return cachedData;
		}

		/// <summary>
		/// Timer callback; a negative RawNextUpdateIn means the cache is past due. The timedOut
		/// flag is not used.
		/// </summary>
		private void CheckCacheRequirements(object state, bool timedOut)
		{
			// A copy, so the refreshes run without holding the lock
			Cache[] caches;
			lock (_Caches)
				caches = _Caches.ToArray();
			foreach (Cache cache in caches)
			{
				if (cache.RawNextUpdateIn.Ticks < 0)
					cache.DoRefresh();
			}
		}

		#endregion

		#endregion

		#region IShellService Members

		public void Pause()
		{
			if (_CheckCacheRegisteredWaitHandle != null)
			{
				// Passing null to Unregister signals no handle when the wait is removed; clearing
				// the field lets Run register again.
				_CheckCacheRegisteredWaitHandle.Unregister(null);
				_CheckCacheRegisteredWaitHandle = null;
			}
		}

		/// <summary>
		/// Registers at most once; executeOnlyOnce is false, so the callback repeats each 600000 ms
		/// (10 * 60 * 1000) until Pause.
		/// </summary>
		public void Run(IShell runningShell)
		{

			if (_CheckCacheRegisteredWaitHandle == null)
				_CheckCacheRegisteredWaitHandle = ThreadPool.RegisterWaitForSingleObject(_CheckCacheHandle, new WaitOrTimerCallback(CheckCacheRequirements), null, 10 * 60 * 1000, false);

		}

		public void Dispose()
		{
			// The wait is removed before the handle it waits on is closed.
			Pause();
			_CheckCacheHandle.Close();
			lock (_Caches)
			{
				foreach (Cache cache in _Caches)
					cache.Dispose();
				_Caches.Clear();
			}
		}

		#endregion

		/// <summary>
		/// The id passed to both delegates is the cache's Name.
		/// </summary>
		public delegate void OnPersistCachedData(string panelId, string cachedData);
		public delegate void OnRequestCachedData(string panelId, out string cachedData);
	}
}
