/*
 * Holds three 32-bit login values, the user address, key and ID, either parsed from a
 * '|'-separated hex string or given directly, and writes or reads them on a bit stream in that
 * fixed order.
 */
using System;


namespace ZenraLix
{
	public class LoginCookie
	{
		uint _UserAddr;
		uint _UserKey;
		uint _UserId;

		public LoginCookie(string cookie)
		{
			SetFromString(cookie);
		}

		public LoginCookie(uint addr, uint key, uint uid)
		{
			_UserAddr = addr;
			_UserKey = key;
			_UserId = uid;
		}

		public uint UserID
		{
			get
			{
				return this._UserId;
			}
			set
			{
				this._UserId = value;
			}
		}

		void SetCookie(uint addr, uint key, uint uid)
		{
			this._UserAddr = addr;
			this._UserKey = key;
			this._UserId = uid;
			UnityEngine.Debug.Log("_UserAddr:" +this._UserAddr+"_UserId:"+ this._UserId);
		}

		public void Serial(ref BitMemStream s)
		{
			s.Serial(ref _UserAddr);
			s.Serial(ref _UserKey);
			s.Serial(ref _UserId);
		}


		public void SetFromString(string cookie)
		{
			string[] tab = new string[3];    // one word and two stuff to be processed
			// Example: "1a|ff|2" gives address 26, key 255 and ID 2. With fewer than three parts
			// it logs and returns, leaving the fields unchanged; a part that is not hex makes
			// Convert.ToUInt32 throw.
			tab = cookie.Split(new char[] { '|' });
			string sa;
			if (tab[0] != null)
				sa = tab[0].ToString();
			else
			{
				UnityEngine.Debug.Log("bad cookie, no userAddr");
				return;
			}

			string sk;
			if (tab.Length > 1 && tab[1] != null)
				sk = tab[1].ToString();
			else
			{
				UnityEngine.Debug.Log("bad cookie, no userKey");
				return;
			}

			string uid;
			if (tab.Length > 2 && tab[2] != null)
				uid = tab[2].ToString();
			else
			{
				UnityEngine.Debug.Log("bad cookie, no noUserId");
				return;
			}
	
			SetCookie(Convert.ToUInt32(sa, 16), Convert.ToUInt32(sk, 16), Convert.ToUInt32(uid, 16));
		}
	}


}
