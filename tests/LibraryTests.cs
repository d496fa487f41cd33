/*
 * Uses the CalveRix library directly, without the window. ZefBibleBuilder instances over
 * snames.xml are filled with AddAVersesToBible, then queried, edited and enumerated. A shared
 * ZefBookNames over the same file answers name, number and chapter count lookups per naming
 * scheme. Unknown books, unknown schemes and an absent names file are expected to give "not
 * found", "0" or empty lists.
 */
using System;
using System.Collections;
using System.IO;
using CalveRix;
using Xunit;
using static winZefConv.Tests.Program;

namespace winZefConv.Tests
{
	/// <summary>CalveRix as other callers use it: ZefBibleBuilder queries and edits, ZefBookNames lookups.</summary>
	public class LibraryTests
	{
		/// <summary>
		/// Three verses in two books, Genesis 1:1-2 and John 3:16; all numbers are passed as
		/// strings.
		/// </summary>
		static ZefBibleBuilder TwoBooks()
		{
			ZefBibleBuilder bible = new ZefBibleBuilder(Snames);
			bible.AddAVersesToBible("1", "1", "1", "Im Anfang");
			bible.AddAVersesToBible("1", "1", "2", "Und die Erde");
			bible.AddAVersesToBible("43", "3", "16", "Also hat Gott");
			return bible;
		}

		[Fact]
		public void ZefGetLines_reports_each_verse_with_short_name_and_reference()
		{
			ArrayList lines = new ArrayList();
			ZefBibleBuilder bible = TwoBooks();
			// OnGetLine fires once per verse in document order. index is the running 1-based
			// count. verses is the short name, then chapter:verse, the separator and the text,
			// e.g. "1Mo 1:1", a tab, then "Im Anfang".
			bible.OnGetLine += delegate(object sender, EventArgs e, string verses, string index) { lines.Add(index + "|" + verses); };
			bible.ZefGetLines("german", "\t");

			Assert.Equal(new object[] { "1|1Mo 1:1\tIm Anfang", "2|1Mo 1:2\tUnd die Erde", "3|Joh 3:16\tAlso hat Gott" }, lines.ToArray());
		}

		[Fact]
		public void Queries_find_books_chapters_and_verses()
		{
			ZefBibleBuilder bible = TwoBooks();

			Assert.True(bible.HaveBook("43", "german"));
			// HaveBook accepts either the book number or the scheme's short name; HaveChapter
			// takes a short name and a chapter number separated by a space.
			Assert.True(bible.HaveBook("Joh", "german"));
			Assert.True(bible.HaveChapter("Joh 3", "german"));
			Assert.Equal(3, bible.CountVerses());

			// A short name with a space keeps it: the chapter is the part after the last space.
			ZefBibleBuilder spaced = new ZefBibleBuilder(Write(TempDir(), "snames.xml",
				"<BOOKNAMES><ID descr=\"spaced\"><BOOK bnumber=\"1\" bshort=\"1 Mo\" cn=\"50\">1. Mose</BOOK></ID></BOOKNAMES>"));
			spaced.AddAVersesToBible("1", "3", "1", "Die Schlange");
			Assert.True(spaced.HaveChapter("1 Mo 3", "spaced"));
		}

		[Fact]
		public void Attributes_and_Dublin_Core_are_set_and_read_back()
		{
			ZefBibleBuilder bible = TwoBooks();
			bible.SetAttributeOnXMLBIBLE(attXmlBible.biblename, "Testbibel");
			// A second set of biblename replaces the first; only "Lutherbibel" is read back.
			bible.SetAttributeOnXMLBIBLE(attXmlBible.biblename, "Lutherbibel");
			bible.SetAttributeOnBIBLEBOOK("43", attBibleBook.bname, "Johannes");
			bible.SetDublinCore(dublinCore.language, "GER");
			bible.AddEnumberAiX("1", "1", "2", "3", "b");
			// Passing -1 for both values leaves the earlier enumber 3 and aix "b" in place, as the
			// asserts below show.
			bible.AddEnumberAiX("1", "1", "2", "-1", "-1");

			Assert.Equal("Lutherbibel", bible.GetAttributeOnXMLBIBLE(attXmlBible.biblename));
			Assert.Equal("Johannes", bible.GetAttributeOnBIBLEBOOK("43", attBibleBook.bname));
			Assert.Equal("GER", bible.GetDublinCore(dublinCore.language));
			// rights was never set, and it reads back as "no content" instead of "not found".
			Assert.Equal("no content", bible.GetDublinCore(dublinCore.rights));
			Assert.Equal("3", Verse(bible, 1, 1, 2).Attributes.GetNamedItem("enumber", "").Value);
			Assert.Equal("b", Verse(bible, 1, 1, 2).Attributes.GetNamedItem("aix", "").Value);
			Assert.True(bible.isChanged);
		}

		[Fact]
		public void Missing_books_chapters_attributes_and_tags_give_false_or_not_found()
		{
			ZefBibleBuilder bible = TwoBooks();
			// This file has one empty book and no INFORMATION element; it is opened with the
			// constructor that takes a Bible path and a names file.
			string bare = Write(TempDir(), "bare.xml", "<XMLBIBLE><BIBLEBOOK bnumber=\"1\"/></XMLBIBLE>");
			ZefBibleBuilder opened = new ZefBibleBuilder(bare, Snames);

			Assert.False(bible.HaveBook("2", "german"));
			Assert.False(bible.HaveBook("Offb", "german"));
			Assert.False(bible.HaveChapter("Joh 4", "german"));
			Assert.False(bible.HaveChapter("Offb 1", "german"));
			Assert.Equal("not found", bible.GetAttributeOnXMLBIBLE(attXmlBible.revision));
			Assert.Equal("not found", bible.GetAttributeOnBIBLEBOOK("2", attBibleBook.bname));
			// Without INFORMATION, the getter returns a prompt prefixed with the field name.
			// SetDublinCore then creates the element at /XMLBIBLE/INFORMATION/title.
			Assert.Equal("[title]Bitte einen vernünftigen Wert eingeben.", opened.GetDublinCore(dublinCore.title));
			Assert.Equal(0, opened.CountVerses());
			opened.SetDublinCore(dublinCore.title, "Neu");
			Assert.Equal("Neu", opened.FXmlBible.SelectSingleNode("/XMLBIBLE/INFORMATION/title").InnerText);
		}

		[Fact]
		public void A_one_character_verse_is_stored_as_two_stars()
		{
			ZefBibleBuilder bible = new ZefBibleBuilder(Snames);
			// The text "-" reads back as "**".
			bible.AddAVersesToBible("1", "1", "1", "-");
			Assert.Equal("**", Verse(bible, 1, 1, 1).InnerText);
		}

		/// <summary>
		/// One ZefBookNames over snames.xml, shared by the lookup tests below; they only read it.
		/// </summary>
		static readonly ZefBookNames Names = new ZefBookNames(Snames);

		[Fact]
		public void Book_names_numbers_and_chapter_counts_are_looked_up_by_scheme()
		{
			ArrayList ids;
			Names.GetDescriptionList(out ids);

			// The scheme IDs come back in file order: german, then x-osis.
			Assert.Equal(new object[] { "german", "x-osis" }, ids.ToArray());
			Assert.Equal("43", Names.GetBookNumberAsString("Joh", "german"));
			Assert.Equal("62", Names.GetBookNumberAsString("1John", "x-osis"));
			Assert.Equal("Johannes", Names.GetBookName("43", "german", "long"));
			Assert.Equal("Joh", Names.GetBookName("43", "german", "short"));
			Assert.Equal("21", Names.CountChapter("Joh", "german"));
			// CountChapter matches short names and CountChapterL long names. "Psalms" gives 150 in
			// x-osis, while the lowercase "johannes" below gives "0" in german.
			Assert.Equal("150", Names.CountChapterL("Psalms", "x-osis"));
		}

		/// <summary>
		/// The counts add up: ot 39 plus nt 27 is allotnt 66, and adding apo 13 gives all 79.
		/// Because all ends with BrJer, the apocrypha come after the New Testament in that list.
		/// </summary>
		[Theory]
		[InlineData(biblePortion.ot, 39, "1Mo", "Mal", "1. Mose")]
		[InlineData(biblePortion.nt, 27, "Mt", "Offb", "Matthäus")]
		[InlineData(biblePortion.apo, 13, "Jdt", "BrJer", "Judit")]
		[InlineData(biblePortion.allotnt, 66, "1Mo", "Offb", "1. Mose")]
		[InlineData(biblePortion.all, 79, "1Mo", "BrJer", "1. Mose")]
		public void Name_lists_hold_the_books_of_each_portion(biblePortion portion, int count, string first, string last, string firstLong)
		{
			ArrayList shortNames, longNames;
			Names.GetShortBookNamesList(out shortNames, "german", portion);
			Names.GetLongBookNamesList(out longNames, "german", portion);

			Assert.Equal(count, shortNames.Count);
			Assert.Equal(first, shortNames[0]);
			Assert.Equal(last, shortNames[count - 1]);
			Assert.Equal(count, longNames.Count);
			Assert.Equal(firstLong, longNames[0]);
		}

		[Fact]
		public void Unknown_names_ids_and_files_give_not_found_zero_or_an_empty_list()
		{
			// The names file does not exist; the lookups on this instance are expected to answer
			// "not found" and an empty list, not to throw.
			ZefBookNames missing = new ZefBookNames(Path.Combine(TempDir(), "none.xml"));
			ArrayList list;

			Assert.Equal("not found", Names.GetBookNumberAsString("Henoch", "german"));
			Assert.Equal("not found", Names.GetBookNumberAsString("Joh", "latin"));
			Assert.Equal("not found", Names.GetBookName("99", "german", "long"));
			Assert.Equal("0", Names.CountChapter("Henoch", "german"));
			Assert.Equal("0", Names.CountChapterL("johannes", "german"));
			Names.GetShortBookNamesList(out list, "latin", biblePortion.all);
			Assert.Empty(list);
			Assert.Equal("not found", missing.GetBookName("1", "german", "long"));
			missing.GetDescriptionList(out list);
			Assert.Empty(list);
		}
	}
}
