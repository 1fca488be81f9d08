using System;
using System.IO;

namespace BusinessLib.Tests {
	/// <summary>
	/// Gives each test its own temp folder, deleted after it.
	/// </summary>
	public abstract class TempFolderTest : IDisposable {
		protected readonly string mDir	= Path.Combine(Path.GetTempPath(), "BusinessLibTests-" + Guid.NewGuid());

		protected TempFolderTest() {
			Directory.CreateDirectory(mDir);
		}

		public void Dispose() {
			Directory.Delete(mDir, true);
		}
	}
}
