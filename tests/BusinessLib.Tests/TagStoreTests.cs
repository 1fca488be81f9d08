/*
 * Exercises the tag store in a temporary folder. Edits made through IndividualTags must survive a
 * backed-up save and a fresh read, and a second save keeps the first file as a backup. Bad files
 * must leave the loaded entries unchanged. Tag counts and the three-key search must treat TAG_ALL
 * and TAG_ANY as matching every entry, and the comma form drops blank tags.
 */
using System.Collections.Generic;
using System.IO;
using BusinessLib;
using Xunit;

namespace BusinessLib.Tests {
	public class TagStoreTests : TempFolderTest {
		/// <summary>
		/// beach is on two entries, sun on two and snow on one; the expected counts below trace
		/// from these.
		/// </summary>
		private static TagEntryList MakeList() {
			TagEntryList lList	= new TagEntryList();
			lList.AddItem(new TagEntryItem(@"a\1.jpg", "beach,sun", ""));
			lList.AddItem(new TagEntryItem(@"a\2.jpg", "beach", ""));
			lList.AddItem(new TagEntryItem(@"b\3.jpg", "snow,sun", ""));
			return lList;
		}

		[Fact]
		public void EditSavedByBackupWriteFileIsReadBackByFreshList() {
			string lPath		= Path.Combine(mDir, BaseDirEntries.TAGENTRIES_FILE);
			TagEntryList lList	= MakeList();
			// The edit touches only IndividualTags, so reading "dog" back shows that the save
			// brought the comma form up to date.
			lList.GetRelPath(@"a\2.jpg").IndividualTags.Add("dog");
			lList.AddItem(new TagEntryItem(@"c\4.png", "cat", "kept"));

			Assert.True(Utility.BackupWriteFile(lPath, lList, out string lErr), lErr);

			TagEntryList lRead	= new TagEntryList();
			Assert.True(lRead.ReadFile(lPath));
			Assert.Equal(4, lRead.TheListValue.Count);
			Assert.Equal(new List<string> { "beach", "dog" }, lRead.GetRelPath(@"a\2.jpg").IndividualTags);
			Assert.Null(lRead.GetRelPath(@"c\5.png"));

			// The third string is saved and read back.
			lRead.WriteFile(lPath);
			Assert.Contains("<Third>kept</Third>", File.ReadAllText(lPath));
		}

		[Fact]
		public void SecondSaveLeavesBackupAndBadFilesReadFalse() {
			string lPath		= Path.Combine(mDir, BaseDirEntries.TAGENTRIES_FILE);
			TagEntryList lList	= MakeList();
			Assert.True(Utility.BackupWriteFile(lPath, lList, out _));
			// The first save had no earlier file to copy, so no backup exists yet.
			Assert.False(File.Exists(lPath + TagEntryList.BACKUP_EXT));
			lList.TheListValue.RemoveAt(0);
			Assert.True(Utility.BackupWriteFile(lPath, lList, out _));

			TagEntryList lBackup	= new TagEntryList();
			// The backup holds the first save's three entries, not the two left after RemoveAt.
			Assert.True(lBackup.ReadFile(lPath + TagEntryList.BACKUP_EXT));
			Assert.Equal(3, lBackup.TheListValue.Count);

			Assert.False(lBackup.ReadFile(Path.Combine(mDir, "missing.xml")));
			// An unclosed document makes the read fail, and the three entries already loaded stay.
			File.WriteAllText(lPath, "<TagEntries><TagEntry>");
			Assert.False(lBackup.ReadFile(lPath));
			Assert.Equal(3, lBackup.TheListValue.Count);
		}

		[Fact]
		public void TagCountsAndSearchHonourAllAnyAndUnknownTags() {
			TagEntryList lList	= MakeList();

			// TAG_ALL lets every entry count, and tags come in first-met order: beach and sun from
			// 1.jpg, then snow from 3.jpg.
			Assert.Equal(new[] { "beach (2)", "sun (2)", "snow (1)" },
				lList.GetTagCounts1(TagCount.TAG_ALL).ConvertAll(x => x.ToString()));
			// Only 1.jpg and 2.jpg carry beach, so sun is counted once, for 1.jpg.
			Assert.Equal(new[] { "beach (2)", "sun (1)" },
				lList.GetTagCounts2("beach").ConvertAll(x => x.ToString()));
			Assert.Equal(new[] { "beach (1)", "sun (1)" },
				lList.GetTagCounts3("beach", "sun").ConvertAll(x => x.ToString()));
			Assert.Equal(3, lList.GetTagCounts3(TagCount.TAG_ALL, TagCount.TAG_ANY).Count);
			Assert.Empty(lList.GetTagCounts2("rain"));

			Assert.Equal(3, lList.GetAllWithTag(TagCount.TAG_ANY, TagCount.TAG_ANY, TagCount.TAG_ANY).Count);
			// Only 3.jpg carries both sun and snow.
			Assert.Equal(@"b\3.jpg", Assert.Single(lList.GetAllWithTag("sun", TagCount.TAG_ANY, "snow")).RelPathValue);
			Assert.Empty(lList.GetAllWithTag("beach", "rain", TagCount.TAG_ANY));
		}

		[Fact]
		public void CommasRoundTripDroppingBlanks() {
			List<string> lTags	= TagEntryItem.CommasToTagList(" beach, ,sun ,,");
			Assert.Equal(new List<string> { "beach", "sun" }, lTags);
			Assert.Equal(lTags, TagEntryItem.CommasToTagList(TagEntryItem.TagListToCommas(lTags)));
			Assert.Empty(TagEntryItem.CommasToTagList(""));
			Assert.Empty(new TagEntryItem("x.jpg", "", "").IndividualTags);
		}
	}
}
