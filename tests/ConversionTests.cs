using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using CalveRix;
using Xunit;
using static winZefConv.Tests.Program;

namespace winZefConv.Tests
{
	/// <summary>The file and card conversions, run by WinForm's worker classes where it has one.</summary>
	public class ConversionTests
	{
		static ListBox Files(params string[] paths)
		{
			ListBox box = new ListBox();
			box.Items.AddRange(paths);
			return box;
		}

		static void AssertInformationInsideXmlBible(ZefBibleBuilder bible)
		{
			Assert.NotNull(bible.FXmlBible.SelectSingleNode("/XMLBIBLE/INFORMATION/title"));
			Assert.Equal(1, bible.FXmlBible.SelectNodes("//INFORMATION").Count);
		}

		[Fact]
		public void Osis_plain_and_namespaced_files_become_books_chapters_and_verses()
		{
			string dir = TempDir();
			string plain = Write(dir, "plain.xml", "<osis><osisText><div>"
				+ "<verse osisID=\"Gen.1.1\">Im Anfang</verse><verse osisID=\"Gen.2.1\">So wurden</verse>"
				+ "<verse osisID=\"Exod.1.1\">Dies sind</verse></div></osisText></osis>");
			string spaced = Write(dir, "spaced.xml", "<osis xmlns=\"http://www.bibletechnologies.net/2003/OSIS/namespace\"><osisText>"
				+ "<verse osisID=\"John.1.1\">Im Anfang war das Wort</verse><verse osisID=\"Rev.22.21\">Amen</verse></osisText></osis>");
			Write(dir, "spaced.info", "title OSIS Test\nrights frei\nohne Bedeutung\n");
			ZefBibleBuilder bible = Bible();
			bool finished = false;
			WinForm.ThreadWithOsis worker = new WinForm.ThreadWithOsis(Files(plain, spaced), bible);
			worker.FinishedEvent += delegate { finished = true; };
			worker.ConnvertOsis();

			Assert.True(finished);
			Assert.False(bible.hasError);
			Assert.Equal("Im Anfang", Verse(bible, 1, 1, 1).InnerText);
			Assert.Equal("So wurden", Verse(bible, 1, 2, 1).InnerText);
			Assert.Equal("Dies sind", Verse(bible, 2, 1, 1).InnerText);
			Assert.Equal("Im Anfang war das Wort", Verse(bible, 43, 1, 1).InnerText);
			Assert.Equal("Amen", Verse(bible, 66, 22, 21).InnerText);
			Assert.Equal("1. Mose", bible.GetAttributeOnBIBLEBOOK("1", attBibleBook.bname));
			Assert.Equal("Offb", bible.GetAttributeOnBIBLEBOOK("66", attBibleBook.bsname));
			Assert.Equal("OSIS Test", bible.GetDublinCore(dublinCore.title));
			Assert.Equal("OSIS Test", bible.GetAttributeOnXMLBIBLE(attXmlBible.biblename));
			Assert.Equal("frei", bible.GetDublinCore(dublinCore.rights));
			AssertInformationInsideXmlBible(bible);
		}

		[Fact]
		public void Unbound_lines_with_four_and_eight_fields_and_an_info_file()
		{
			string dir = TempDir();
			string file = Write(dir, "bible.txt", "01O\t1\t1\tIm Anfang schuf Gott\n\n01O\t1\t2\tDie Erde war w\u00fcst\n"
				+ "40N\t5\t3\t\t10\t\t\tSelig sind\n");
			Write(dir, "bible.info", "title Unbound Test\nlanguage GER\n");
			ZefBibleBuilder bible = Bible();
			bool finished = false;
			WinForm.ThreadWithUnbound worker = new WinForm.ThreadWithUnbound(Files(file), bible);
			worker.FinishedEvent += delegate { finished = true; };
			worker.ConnvertUnbound();

			Assert.True(finished);
			Assert.False(bible.hasError);
			Assert.Equal("Im Anfang schuf Gott", Verse(bible, 1, 1, 1).InnerText);
			Assert.Equal("Die Erde war w\u00fcst", Verse(bible, 1, 1, 2).InnerText);
			Assert.Equal("Selig sind", Verse(bible, 40, 5, 3).InnerText);
			Assert.Equal("Matthäus", bible.GetAttributeOnBIBLEBOOK("40", attBibleBook.bname));
			Assert.Equal("Unbound Test", bible.GetAttributeOnXMLBIBLE(attXmlBible.biblename));
			Assert.Equal("GER", bible.GetDublinCore(dublinCore.language));
			AssertInformationInsideXmlBible(bible);
		}

		[Fact]
		public void Verses_per_line_with_the_german_template()
		{
			string dir = TempDir();
			string file = Write(dir, "vpl.txt", string.Join("\n", new string[] {
				"title VPL Test",
				"<skip>",
				"Dieser Vorspann wird nicht gelesen",
				"</skip>",
				"<PROLOG>Das erste Buch Mose</PROLOG>",
				"1Mo 1:1 Im<f2>7225</f2> Anfang schuf Gott",
				"<CAPTION>Die Erde</CAPTION>",
				"1Mo 1:2 Und die Erde war wüst<f7>tohu wabohu</f7>",
				"<REMARK>wüst und leer</REMARK>",
				"2. Mose 1:1 Dies sind die Namen",
				"<XREF>1Mo 46:8</XREF>",
				"*Joh",
				"1:1 Im Anfang war das Wort",
				"#3",
				"16 Also hat Gott die Welt geliebt",
				"" }));
			ZefBibleBuilder bible = Bible();
			DataSet template = Get<DataSet>(Window, "dsBnames");
			bool finished = false;
			WinForm.ThreadWithVpl worker = new WinForm.ThreadWithVpl(Files(file), ref bible, template, ":");
			worker.FinishedEvent += delegate { finished = true; };
			worker.ConnvertVpl();

			Assert.True(finished);
			Assert.False(bible.hasError);
			Assert.Equal(5, bible.CountVerses());
			Assert.Equal("<gr str=\"7225\">Im </gr>Anfang schuf Gott", Verse(bible, 1, 1, 1).InnerText.Trim());
			Assert.Equal("Und die Erde war wüst <DIV><NOTE type=\"x-studynote\">tohu wabohu </NOTE></DIV>", Verse(bible, 1, 1, 2).InnerText.Trim());
			Assert.Equal("Dies sind die Namen", Verse(bible, 2, 1, 1).InnerText.Trim());
			Assert.Equal("Im Anfang war das Wort", Verse(bible, 43, 1, 1).InnerText.Trim());
			Assert.Equal("Also hat Gott die Welt geliebt", Verse(bible, 43, 3, 16).InnerText.Trim());
			Assert.Equal("Das erste Buch Mose", Verse(bible, 1, 1, 1).PreviousSibling.InnerText);
			Assert.Equal("PROLOG", Verse(bible, 1, 1, 1).PreviousSibling.Name);
			Assert.Equal("Die Erde", Verse(bible, 1, 1, 2).PreviousSibling.InnerText);
			Assert.Equal("CAPTION", Verse(bible, 1, 1, 2).PreviousSibling.Name);
			Assert.Equal("wüst und leer", Verse(bible, 1, 1, 2).NextSibling.InnerText);
			Assert.Equal("REMARK", Verse(bible, 1, 1, 2).NextSibling.Name);
			Assert.Equal("1Mo 46:8", Verse(bible, 2, 1, 1).NextSibling.InnerText);
			Assert.Equal("XREF", Verse(bible, 2, 1, 1).NextSibling.Name);
			Assert.Equal("1. Mose", bible.GetAttributeOnBIBLEBOOK("1", attBibleBook.bname));
			Assert.Equal("Joh", bible.GetAttributeOnBIBLEBOOK("43", attBibleBook.bsname));
			Assert.Equal("VPL Test", bible.GetDublinCore(dublinCore.title));
			AssertInformationInsideXmlBible(bible);
		}
	}
}
