/*
 * Feeds each source format through the conversion code and checks the resulting Zefania tree node
 * by node. Source files go into fresh temporary folders via TempDir and Write. A builder from
 * Program.Bible is attached to the shared window. Then either a WinForm worker runs on the calling
 * thread through its Convert method, or a builder method is called directly. Results are read back
 * with Verse, an XPath lookup of one VERS by book, chapter and verse number, and with the
 * builder's attribute and Dublin Core getters. A closing theory hands malformed or absent input to
 * builder methods and expects hasError.
 */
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
		/// <summary>
		/// The workers take their source paths from a ListBox, as the window's file list supplies
		/// them, so the paths are wrapped in a fresh box in the order given.
		/// </summary>
		static ListBox Files(params string[] paths)
		{
			ListBox box = new ListBox();
			box.Items.AddRange(paths);
			return box;
		}

		/// <summary>
		/// The converted Bible must hold exactly one INFORMATION element, directly under XMLBIBLE
		/// and with a title child. A second INFORMATION anywhere in the tree fails the count.
		/// </summary>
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
			// This file declares the OSIS namespace, so verses must be found whether or not the
			// elements are namespaced. Its IDs John and Rev are expected at book numbers 43 and
			// 66, just as Gen and Exod in the plain file land at 1 and 2.
			string spaced = Write(dir, "spaced.xml", "<osis xmlns=\"http://www.bibletechnologies.net/2003/OSIS/namespace\"><osisText>"
				+ "<verse osisID=\"John.1.1\">Im Anfang war das Wort</verse><verse osisID=\"Rev.22.21\">Amen</verse></osisText></osis>");
			// The .info file beside spaced.xml is read as a key, then the rest of the line as its
			// value: "title OSIS Test" fills both the Dublin Core title and biblename. The third
			// line matches no field asserted here and must not set hasError.
			Write(dir, "spaced.info", "title OSIS Test\nrights frei\nohne Bedeutung\n");
			ZefBibleBuilder bible = Bible();
			bool finished = false;
			WinForm.ThreadWithOsis worker = new WinForm.ThreadWithOsis(Files(plain, spaced), bible);
			worker.FinishedEvent += delegate { finished = true; };
			// ConvertOsis runs on this thread, so FinishedEvent has already fired when it returns;
			// the flag shows that the worker raised it.
			worker.ConvertOsis();

			Assert.True(finished);
			Assert.False(bible.hasError);
			Assert.Equal("Im Anfang", Verse(bible, 1, 1, 1).InnerText);
			Assert.Equal("So wurden", Verse(bible, 1, 2, 1).InnerText);
			Assert.Equal("Dies sind", Verse(bible, 2, 1, 1).InnerText);
			Assert.Equal("Im Anfang war das Wort", Verse(bible, 43, 1, 1).InnerText);
			Assert.Equal("Amen", Verse(bible, 66, 22, 21).InnerText);
			// Book names come from the german scheme of snames.xml, not from the OSIS IDs: book 1
			// gets the long name "1. Mose" and book 66 the short name "Offb".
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
			// Fields are tab separated, with the book code, chapter and verse first. The
			// four-field lines end with the text. The eight-field line also ends with the text,
			// after empty fields and a 10. The blank line between them must be skipped. The codes
			// 01O and 40N are expected as books 1 and 40.
			string file = Write(dir, "bible.txt", "01O\t1\t1\tIm Anfang schuf Gott\n\n01O\t1\t2\tDie Erde war wüst\n"
				+ "40N\t5\t3\t\t10\t\t\tSelig sind\n");
			// bible.info beside bible.txt is read like the OSIS info file; its language line ends
			// up in Dublin Core language, and its title in biblename.
			Write(dir, "bible.info", "title Unbound Test\nlanguage GER\n");
			ZefBibleBuilder bible = Bible();
			bool finished = false;
			WinForm.ThreadWithUnbound worker = new WinForm.ThreadWithUnbound(Files(file), bible);
			worker.FinishedEvent += delegate { finished = true; };
			worker.ConvertUnbound();

			Assert.True(finished);
			Assert.False(bible.hasError);
			Assert.Equal("Im Anfang schuf Gott", Verse(bible, 1, 1, 1).InnerText);
			Assert.Equal("Die Erde war wüst", Verse(bible, 1, 1, 2).InnerText);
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
			// The expected reading of this file: "title" sets the Dublin Core title, and the skip
			// block is ignored. PROLOG and CAPTION lines attach before the next verse, while
			// REMARK and XREF lines attach after the verse before them. "1Mo" and "2. Mose" are
			// matched against the template's book names. "*Joh" sets the book for the lines after
			// it, which then start with chapter:verse. "#3" sets the chapter, so "16 ..." is John
			// 3:16.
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
			// dsBnames is the window's book name template as loaded by readBookNames. ":" is
			// passed as the separator between chapter and verse.
			DataSet template = Get<DataSet>(Window, "dsBnames");
			bool finished = false;
			WinForm.ThreadWithVpl worker = new WinForm.ThreadWithVpl(Files(file), ref bible, template, ":");
			worker.FinishedEvent += delegate { finished = true; };
			worker.ConvertVpl();

			Assert.True(finished);
			Assert.False(bible.hasError);
			// Five verse lines give five verses; the title, skip, tag, star and hash lines add
			// none.
			Assert.Equal(5, bible.CountVerses());
			// "<f2>7225</f2>" after a word becomes a gr element with that str around the word, and
			// an f7 block becomes a study NOTE. The markup is kept as escaped text inside VERS,
			// which is why InnerText shows the tags.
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

		[Fact]
		public void Verses_per_line_tag_blocks_that_end_a_file_go_with_its_last_verse()
		{
			string dir = TempDir();
			// The REMARK after the first file's last verse stays with 1Mo 1:1. The CAPTION after
			// it has no following verse before the file ends, so no CAPTION appears in the tree.
			// In the second file, the trailing XREF follows Psalm 23:2 and carries vref="2", that
			// verse's number.
			string first = Write(dir, "1mo.txt", "1Mo 1:1 Im Anfang\n<REMARK>Anfang</REMARK>\n<CAPTION>ohne Vers</CAPTION>\n");
			string second = Write(dir, "ps.txt", "*Ps\n23:1 Der HERR ist mein Hirte.\n23:2 Er weidet mich.\n<XREF>Joh 10:11</XREF>\n");
			ZefBibleBuilder bible = Bible();
			WinForm.ThreadWithVpl worker = new WinForm.ThreadWithVpl(Files(first, second), ref bible, Get<DataSet>(Window, "dsBnames"), ":");
			worker.ConvertVpl();

			Assert.Equal("Anfang", Verse(bible, 1, 1, 1).NextSibling.InnerText);
			Assert.Null(bible.FXmlBible.SelectSingleNode("//CAPTION"));
			Assert.Equal("<XREF vref=\"2\">Joh 10:11</XREF>", Verse(bible, 19, 23, 2).NextSibling.OuterXml);
		}

		[Fact]
		public void Aufbruch_ins_Leben_card_with_heading_verse_range_and_study_note()
		{
			// The card folder holds at and nt folders of B<book>K<chapter>.htm files, plus an swv
			// folder of notes named by the openSVW argument. The nt file B051K001 is expected as
			// book 40.
			string card = Path.Combine(TempDir(), "bibel");
			Write(card, Path.Combine("at", "B001K001.htm"), "<html><body>\n"
				+ "<h1 class=\"HL_1\">Die Erschaffung der Welt</h1>\n"
				+ "<a name=\"V1\"><span class=\"VNR\">1</span>Am Anfang schuf Gott Himmel und Erde.</a>\n"
				+ "<a name=\"V2-3\"><span class=\"VNR\">2-3</span>Die Erde war w&uuml;st<a class=\"swv\" href=\"javascript:openSVW(12)\">*</a></a>\n"
				+ "</body></html>\n");
			Write(card, Path.Combine("nt", "B051K001.htm"),
				"<a name=\"V1\"><span class=\"VNR\">1</span>Dies ist das Buch</a>\n");
			Write(card, Path.Combine("swv", "12.htm"), "<h2 class=\"U_SWV\">w&uuml;st</h2>\n<p>Hebr&auml;isch <i>tohu</i>.</p>\n");
			ZefBibleBuilder bible = Bible();
			bible.AufbruchInsLebenToZef(card);

			Assert.False(bible.hasError);
			Assert.Equal("Am Anfang schuf Gott Himmel und Erde.", Verse(bible, 1, 1, 1).InnerText);
			Assert.Equal("Die Erschaffung der Welt", Verse(bible, 1, 1, 1).PreviousSibling.InnerText);
			// The anchor V2-3 becomes verse 2 with enumber 3, and its text is prefixed with
			// "(2-3)". The swv link pulls in swv/12.htm as a study note: the h2 heading is left
			// out, and entities such as &auml; come out as letters.
			Assert.Equal("(2-3) Die Erde war wüst <DIV> <NOTE type=\"x-studynote\">Hebräisch tohu.</NOTE> </DIV> ", Verse(bible, 1, 1, 2).InnerText);
			Assert.Equal("3", Verse(bible, 1, 1, 2).Attributes.GetNamedItem("enumber", "").Value);
			Assert.Equal("Dies ist das Buch", Verse(bible, 40, 1, 1).InnerText);
			// The converter sets the bible name itself; no info file is involved.
			Assert.Equal("Gute Nachricht Bibel SC", bible.GetAttributeOnXMLBIBLE(attXmlBible.biblename));
			AssertInformationInsideXmlBible(bible);
		}

		/// <summary>
		/// The sc_eue.xml template from the output folder maps the EU file prefixes (amos, gen, mt,
		/// mk) to book numbers.
		/// </summary>
		static string EueNames
		{
			get { return Path.Combine(Path.Combine(Dir, "template"), "sc_eue.xml"); }
		}

		[Fact]
		public void Eu_card_chapters_with_the_sc_eue_template()
		{
			string card = TempDir();
			// amos001 is expected as book 30, chapter 1. The h3 title and the bold paragraph
			// become two headings before verse 1, in document order. Text from "1:" on inside
			// verse 1 becomes a study note. The label "2a" yields verse 2 with aix "a".
			Write(card, Path.Combine("at", "amos001.htm"), "<html>\n<h3><a name=\"a0\">Das Buch Amos</a></h3>\n"
				+ "<p><b>&Uuml;berschrift</b></p>\n"
				+ "<div><a name=\"v1\"><b>1</b> Die Worte des Amos 1: Amos war Hirte.</a></div>\n"
				+ "<div><a name=\"v2\"><b>2a</b> Er sprach</a></div>\n</html>\n");
			Write(card, Path.Combine("at", "gen002.htm"), "<div><a name=\"v1\"><b>1</b> So wurden vollendet</a></div>\n");
			Write(card, Path.Combine("nt", "mt001.htm"), "<div><a name=\"v1\"><b>1</b> Stammbaum Jesu</a></div>\n");
			ZefBibleBuilder bible = Bible();
			bible.SC_EUEToZef(card, EueNames);

			Assert.False(bible.hasError);
			Assert.Equal("Die Worte des Amos <DIV> <NOTE type=\"x-studynote\">1: Amos war Hirte.</NOTE> </DIV>", Verse(bible, 30, 1, 1).InnerText);
			Assert.Equal("Überschrift", Verse(bible, 30, 1, 1).PreviousSibling.InnerText);
			Assert.Equal("Das Buch Amos", Verse(bible, 30, 1, 1).PreviousSibling.PreviousSibling.InnerText);
			Assert.Equal("a", Verse(bible, 30, 1, 2).Attributes.GetNamedItem("aix", "").Value);
			Assert.Equal("So wurden vollendet", Verse(bible, 1, 2, 1).InnerText);
			Assert.Equal("Stammbaum Jesu", Verse(bible, 40, 1, 1).InnerText);
			Assert.Equal("Einheitsübersetzung SC", bible.GetDublinCore(dublinCore.title));
			AssertInformationInsideXmlBible(bible);
		}

		[Fact]
		public void Eu_web_edition_in_the_atx_folder_of_a_drive()
		{
			// SC_EUEToZef is given the drive root and finds the web pages in its atx folder. The
			// "weiter" links must not become verses. mk001 lands as book 41, and the title reads
			// "Web" instead of "SC".
			string drive = TempDir();
			string web = Path.Combine(drive, "atx");
			Write(web, "gen001.htm", "<html><body><h3><a name=\"a0\">Das Buch Genesis</a></h3><h4>Die Erschaffung der Welt</h4>"
				+ "<div><a name=\"v1\"><b>1</b> Im Anfang schuf Gott</a></div><div><a name=\"v2\"><b>2</b> Die Erde war w&uuml;st</a></div>"
				+ "<a href=\"gen002.htm\">weiter</a></body></html>");
			Write(web, "mk001.htm", "<html><body><div><a name=\"v1\"><b>1</b> Anfang des Evangeliums</a></div><a href=\"mk002.htm\">weiter</a></body></html>");
			ZefBibleBuilder bible = Bible();
			// ThreadWithEUE hands the card's drive to SC_EUEToZef.
			bible.SC_EUEToZef(drive, EueNames);

			Assert.False(bible.hasError);
			Assert.Equal("Im Anfang schuf Gott", Verse(bible, 1, 1, 1).InnerText);
			Assert.Equal("Die Erde war wüst", Verse(bible, 1, 1, 2).InnerText);
			Assert.Equal("Die Erschaffung der Welt", Verse(bible, 1, 1, 1).PreviousSibling.InnerText);
			Assert.Equal("Das Buch Genesis", Verse(bible, 1, 1, 1).PreviousSibling.PreviousSibling.InnerText);
			Assert.Equal("Anfang des Evangeliums", Verse(bible, 41, 1, 1).InnerText);
			Assert.Equal("Einheitsübersetzung Web", bible.GetDublinCore(dublinCore.title));
		}

		[Fact]
		public void Smart_HFA_card_is_converted_once_for_its_two_status_lines()
		{
			ZefBibleBuilder bible = Bible();
			int finished = 0;
			// The ListBox holds two status lines instead of paths. The counter checks that
			// ConvertHFA raises FinishedEvent once, not once per line.
			WinForm.ThreadWithHFA worker = new WinForm.ThreadWithHFA(Files("Bibel Card 2.0-HFA gefunden!", "Zum Konvertieren 'Start' drücken."),
				ref bible, Get<DataSet>(Window, "dsBnames"), ":");
			worker.FinishedEvent += delegate { finished++; };
			worker.ConvertHFA();

			Assert.Equal(1, finished);
		}

		[Theory]
		[InlineData("osis")]
		[InlineData("unbound")]
		[InlineData("unbound-info")]
		[InlineData("vpl")]
		[InlineData("vpl-missing")]
		[InlineData("study-note")]
		public void Broken_input_sets_hasError(string kind)
		{
			string dir = TempDir();
			// These builders are not wired to the window, because only hasError is checked. The
			// inputs are: an unclosed verse element; an Unbound line of two fields; an info key
			// without a value; a VPL line "1Mo1:2" without a space or text; a path that does not
			// exist; and a note link whose number 9 has no swv file.
			ZefBibleBuilder bible = new ZefBibleBuilder(Snames);
			switch (kind)
			{
				case "osis":
					bible.OsisBible2Zef(Write(dir, "broken.xml", "<osis><verse osisID=\"Gen.1.1\">Im Anfang</osis>"));
					break;
				case "unbound":
					bible.UnBound2Zef(Write(dir, "broken.txt", "01O\t1\n"));
					break;
				case "unbound-info":
					Write(dir, "bible.info", "title\n");
					bible.UnBound2Zef(Write(dir, "bible.txt", "01O\t1\t1\tIm Anfang\n"));
					break;
				case "vpl":
					bible.CommonVpl2Zef(Write(dir, "broken.txt", "1Mo 1:1 Im Anfang\n1Mo1:2\n"), Get<DataSet>(Window, "dsBnames"));
					break;
				case "vpl-missing":
					bible.CommonVpl2Zef(Path.Combine(dir, "missing.txt"), Get<DataSet>(Window, "dsBnames"));
					break;
				case "study-note":
					Write(dir, Path.Combine("at", "B001K001.htm"), "<a name=\"V1\"><span>1</span>Am Anfang<a class=\"swv\" href=\"x:openSVW(9)\">*</a></a>\n");
					bible.AufbruchInsLebenToZef(dir);
					break;
			}
			Assert.True(bible.hasError);
		}

		[Fact]
		public void Books_missing_from_the_template_get_the_number_minus_one()
		{
			string dir = TempDir();
			// "Henoch" is not in the template, so its verse is filed under book number -1. The EU
			// file with the unknown prefix xyz below gets the same treatment.
			ZefBibleBuilder vpl = new ZefBibleBuilder(Snames);
			vpl.CommonVpl2Zef(Write(dir, "vpl.txt", "Henoch 1:1 Und es geschah\n"), Get<DataSet>(Window, "dsBnames"));
			Assert.Equal("Und es geschah", Verse(vpl, -1, 1, 1).InnerText.Trim());

			ZefBibleBuilder eue = new ZefBibleBuilder(Snames);
			Write(dir, Path.Combine("at", "xyz001.htm"), "<div><a name=\"v1\"><b>1</b> Unbekannt</a></div>\n");
			// An empty nt folder is created beside at, so the card has both book folders.
			Directory.CreateDirectory(Path.Combine(dir, "nt"));
			eue.SC_EUEToZef(dir, EueNames);
			Assert.Equal("Unbekannt", Verse(eue, -1, 1, 1).InnerText);
		}
	}
}
