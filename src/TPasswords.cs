using System;
using System.Collections.Generic;
using System.IO;

namespace WELNOLIO
{
	/// <summary>
	/// The user table, read from Users.txt in the program's folder. One user per line:
	/// name;ID;PIN;level. Lines starting with # are comments, and a line that does not give all
	/// four fields is no account. A missing file means an empty table.
	/// </summary>
	public class TPasswords
	{
		/// <summary>User names, in file order; UID holds the ID of the same index.</summary>
		public List<string> Usn = new List<string>();
		public List<int> UID = new List<int>();
		List<ulong> PIN = new List<ulong>();
		List<int> Lev = new List<int>();

		public TPasswords()
		{
			string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Users.txt");
			if (!File.Exists(fileName)) return;
			foreach (string line in File.ReadAllLines(fileName))
			{
				string[] f = line.Split(';');
				int id, level;
				ulong pin;
				if (line.TrimStart().StartsWith("#") || f.Length < 4 || !int.TryParse(f[1], out id)
					|| !ulong.TryParse(f[2], out pin) || !int.TryParse(f[3], out level)) continue;
				Usn.Add(f[0].Trim());
				UID.Add(id);
				PIN.Add(pin);
				Lev.Add(level);
			}
		}

		// Login names are compared without case, as Windows does.
		int Find(string userName)
		{
			return Usn.FindIndex(n => string.Equals(n, userName, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>The user's ID, or -1 if the name is not in the table.</summary>
		public int GetID(string userName)
		{
			int i = Find(userName);
			return i < 0 ? -1 : UID[i];
		}

		/// <summary>The user's level, or 0 if the name is not in the table.</summary>
		public int GetLevel(string userName)
		{
			int i = Find(userName);
			return i < 0 ? 0 : Lev[i];
		}

		/// <summary>The user's PIN, or 0 if the name is not in the table.</summary>
		public ulong GetPIN(string userName)
		{
			int i = Find(userName);
			return i < 0 ? 0 : PIN[i];
		}

		/// <summary>The name of the user with this ID, or "" if no user has it.</summary>
		public string GetUserName(int id)
		{
			int i = UID.IndexOf(id);
			return i < 0 ? "" : Usn[i];
		}

		/// <summary>
		/// How far the user may lift the lock held by id: 0 not at all (unknown user, or the lock
		/// belongs to an unknown ID or to a user of the same or a higher level), 1 nothing is locked
		/// or the lock is the user's own, 2 the lock belongs to a user of a lower level.
		/// </summary>
		public int canUnlock(string userName, int id)
		{
			int u = Find(userName);
			if (u < 0) return 0;
			if (id == 0 || id == UID[u]) return 1;
			int o = UID.IndexOf(id);
			return (o >= 0 && Lev[o] < Lev[u]) ? 2 : 0;
		}
	}
}
