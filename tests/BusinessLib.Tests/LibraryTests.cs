/*
 * Checks business library helpers against a temporary folder. It covers the repository list file's
 * round trip and its rejection of other XML, and resolving a dot-prefixed repository path against
 * the given base folder. It also covers the image header and index bounds, a tag count that
 * ignores a repeated path, and the id error and logger level checks.
 */
using System.Collections.Generic;
using System.IO;
using BusinessLib;
using NLog;
using Xunit;

namespace BusinessLib.Tests {
	public class LibraryTests : TempFolderTest {
		[Fact]
		public void BaseDirListIsWrittenAndReadBack() {
			string lPath	= Path.Combine(mDir, BaseDirEntries.BASEDIRLIST_FILE);
			List<string> lDirs	= new List<string> { @"C:\pics", @".\imgs" };
			Assert.True(Utility.WriteBaseDirList(lPath, lDirs, new TagEntryList(), out _));
			// Writing a second time over the existing file must still succeed, and the error text
			// must stay null.
			Assert.True(Utility.WriteBaseDirList(lPath, lDirs, new TagEntryList(), out string lErr));
			Assert.Null(lErr);
			Assert.Equal(lDirs, Utility.ReadBaseDirList(lPath));

			// A document with another root element reads back as null, not as an empty list.
			File.WriteAllText(lPath, "<Other />");
			Assert.Null(Utility.ReadBaseDirList(lPath));
		}

		[Fact]
		public void AbsoluteBaseDirResolvesDotPrefixOnly() {
			string lAbs		= Path.Combine(mDir, "pics");
			// With ".\imgs" listed first, the result is mDir joined with imgs, while an absolute
			// entry comes back as given.
			Assert.Equal(Path.Combine(mDir, "imgs"),
				new BaseDirEntries(mDir, new TagEntryList(), new List<string> { @".\imgs", lAbs }).GetAbsoluteBaseDir());
			Assert.Equal(lAbs,
				new BaseDirEntries(mDir, new TagEntryList(), new List<string> { lAbs }).GetAbsoluteBaseDir());
		}

		[Fact]
		public void ImagePathHeaderAndOutOfRangeIndex() {
			ImagePathEntries lEntries	= new ImagePathEntries(new List<string>(), 0);
			// The shown position is one-based: no paths give 0/0, and index 1 of three gives 2/3.
			Assert.Equal("Current Image (0/0)", lEntries.GetCurrentImageHeader());
			lEntries.mImagePaths	= new List<string> { "a.jpg", "b.jpg", "c.jpg" };
			lEntries.mCurIdx		= 1;
			Assert.Equal("Current Image (2/3)", lEntries.GetCurrentImageHeader());
			Assert.Equal("c.jpg", lEntries.GetImagePathAtIndex(2));
			// Indexes past either end give null rather than throwing.
			Assert.Null(lEntries.GetImagePathAtIndex(3));
			Assert.Null(lEntries.GetImagePathAtIndex(-1));
		}

		[Fact]
		public void TagCountCountsAPathOnce() {
			TagCount lCount	= new TagCount("beach", "a.jpg");
			lCount.Add("a.jpg");
			lCount.Add("b.jpg");
			Assert.Equal("beach (2)", lCount.ToString());
		}

		[Fact]
		public void IdErrorsAndLoggerLevels() {
			Assert.False(IdLibrary.AnyIdError(IdLibrary.TriResult.SUCCESS));
			Assert.True(IdLibrary.AnyIdError(IdLibrary.TriResult.NOTFOUND));
			Logger lLogger	= LogManager.GetLogger("LibraryTests");
			Assert.True(IdLibrary.WithinLoggerLevel(lLogger, LogLevel.Error));
			Assert.False(IdLibrary.WithinLoggerLevel(lLogger, LogLevel.Fatal));
			Assert.False(IdLibrary.WithinLoggerLevel(lLogger, LogLevel.Trace));
		}
	}
}
