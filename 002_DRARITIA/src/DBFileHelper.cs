using System;
using System.IO;

namespace DRARITIA
{
	/// <summary>
	/// Files kept beside the local database (attachments and responses of synced rows).
	/// </summary>
	public static class DBFileHelper
	{
		public static void DeleteFile (string fileName)
		{
			if (fileName != null)
				File.Delete (Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), fileName));
		}
	}
}
