/*
 * ServerLicense pairs a licensed Type with a key string for the ComponentModel License contract
 * and has nothing to release on Dispose. IPManLicense adds an expiry tick count and a username.
 */
using System;
using System.ComponentModel;

namespace IPMAN
{
	/// <summary>
	/// Summary description for Licence.
	/// </summary>
	public class ServerLicense : License
	{
		Type _type;
		string _key;

		public ServerLicense(Type type, string key)
		{
			_type = type;
			_key = key;
		}

		public override string LicenseKey
		{
			get { return _key; }
		}

		public Type LicensedType
		{
			get { return _type; }
		}

		public override void Dispose()
		{
		}
	}

	/// <summary>
	/// Summary description for Licence.
	/// </summary>
	public class IPManLicense : ServerLicense
	{
		long _ticks;
		string _username;

		public IPManLicense(Type type, string key, long ticks, string username)
			: base(type, key)
		{
			_ticks = ticks;
			_username = username;
		}

		public bool IsExpired
		{
			// Compares midnight of today with the stored ticks, so a licence whose ticks equal
			// today's midnight stays valid all of that day.
			get { return DateTime.Today.Ticks > _ticks; }
		}

		public long Ticks
		{
			get { return _ticks; }
		}

		public string Username
		{
			get { return _username; }
		}
	}

}
