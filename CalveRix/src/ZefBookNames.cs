/*
 * Loads a book-names XML file once in the constructor and answers lookups against it: book
 * numbers, short and long names, chapter counts and lists of names. Each lookup is limited to the
 * BOOK children of the ID elements whose descr attribute equals the given ID. Every argument is
 * quoted through XPathLiteral before it goes into an XPath expression. Exceptions are swallowed,
 * so callers get sentinel results ("not found", "0") or whatever partial list was built before an
 * error. If loading fails, the document stays empty and lookups fall back to those defaults or to
 * empty lists.
 */
using System;
using System.Xml; 
using System.Collections;


namespace CalveRix
{
    /// <summary>
    /// З дапамогай гэтага класу чытаецца і выкарыстоўваецца файл bname.xml
    /// File bname.xml is read and used by this class
    /// </summary>
    public class ZefBookNames
    {
        private const string version = "1.8";									// версія класу
        private XmlDocument FXmlBnames = new XmlDocument();
        
        /// <summary>
        /// With XmlResolver set to null before Load, the parser does not fetch external resources
        /// the file refers to. A missing or malformed file is not reported; the object is still
        /// built around an empty document.
        /// </summary>
        public ZefBookNames(string FPath2BnamesXml)
        {
            try
            {
                FXmlBnames.XmlResolver = null;
                FXmlBnames.Load(FPath2BnamesXml);
            }
            catch (Exception)
            {
			}
		}

        /// <summary>
        /// Picks an XPath 1.0 string literal that can hold the value: single quotes if it has none,
        /// double quotes if it has no double quote, otherwise a concat of pieces. For example, a'b
        /// becomes concat('a',"'",'b'). Null becomes the empty literal.
        /// </summary>
        private static string XPathLiteral(string value)
        {
            if (value == null) return "''";
            if (value.IndexOf('\'') < 0) return "'" + value + "'";
            if (value.IndexOf('"') < 0) return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Returns the bnumber of a BOOK whose bshort starts with ShortBookName, or "not found". An
        /// empty ShortBookName is a prefix of every bshort, so the last book in order with a
        /// bnumber is returned.
        /// </summary>
        public string GetBookNumberAsString(string ShortBookName, string ID)
        {
            string bnr = "not found";
            try
            {
                XmlNodeList bl = FXmlBnames.SelectNodes("descendant::ID[@descr=" + XPathLiteral(ID) + "]/BOOK");
                foreach (XmlNode n in bl)
                {
                    XmlNode nbshort = n.Attributes.GetNamedItem("bshort");
                    if (nbshort != null)
                    {
                        // This is a prefix match that keeps looping, so when several short names
                        // start with the argument, the last matching BOOK in document order wins,
                        // unless one is the argument itself: that one ends the search.
                        if (nbshort.Value.StartsWith(ShortBookName))
                        {
                            XmlNode nbnr = n.Attributes.GetNamedItem("bnumber");
                            if (nbnr != null) bnr = nbnr.Value;
                            if (nbshort.Value == ShortBookName) break;
                        }
                    }
                }

            }
            catch (Exception)
            {
            }

            return bnr;
        }

        /// <summary>
        /// Matches the long name against the BOOK's text and returns its cn attribute unparsed. It
        /// returns "0" when the book or attribute is absent or the query throws.
        /// </summary>
        public string CountChapterL(string LongBookName, string ID)
        {
			try
			{
				XmlNode nr = FXmlBnames.SelectSingleNode("descendant::ID[@descr=" + XPathLiteral(ID) + "]/BOOK[text()=" + XPathLiteral(LongBookName) + "]");
				if (nr != null)
				{
					XmlNode n = nr.Attributes.GetNamedItem("cn");
					if (n != null) return n.Value; else return "0";
				}
				else return "0";
			}
			catch (Exception)
			{
				return "0";
			}
        }

        /// <summary>
        /// Works like CountChapterL, but matches bshort exactly rather than by prefix as
        /// GetBookNumberAsString does.
        /// </summary>
        public string CountChapter(string ShortBookName, string ID)
        {
			try
			{
				XmlNode nr = FXmlBnames.SelectSingleNode("descendant::ID[@descr=" + XPathLiteral(ID) + "]/BOOK[@bshort=" + XPathLiteral(ShortBookName) + "]");
				if (nr != null)
				{
					XmlNode n = nr.Attributes.GetNamedItem("cn");
					if (n != null) return n.Value; else return "0";
				}
				else return "0";
			}
			catch (Exception)
			{
				return "0";
			}
        }

        /// <summary>
        /// Choice "long" returns the BOOK's inner text, and any other value returns bshort. A
        /// matched book without bshort throws on the null node, giving "not found". So does an
        /// empty document, because DocumentElement is null.
        /// </summary>
        public string GetBookName(string BookNumber, string ID, string Choice)
        {
            string bname = "not found";
            try
            {
                XmlNode nr = FXmlBnames.DocumentElement.SelectSingleNode("descendant::ID[@descr=" + XPathLiteral(ID) + "]/BOOK[@bnumber=" + XPathLiteral(BookNumber) + "]");
                if (nr != null)
                    if (Choice == "long") bname = nr.InnerText; 
                    else
                    {
                        XmlNode n = nr.Attributes.GetNamedItem("bshort");
                        bname = n.Value;
                    }
            }
            catch (Exception)
            {
            }

            return bname;
        }

        /// <summary>
        /// Collects descr from every ID element in document order and keeps duplicates. An ID
        /// without descr throws and ends the list there, keeping the values already added.
        /// </summary>
        public void GetDescriptionList(out ArrayList DescrListe)
        {
            DescrListe = new ArrayList();
            try
            {
				XmlNode n;
                XmlNodeList nr = FXmlBnames.SelectNodes("descendant::ID");
                foreach (XmlNode nx in nr)
                {
                    n = nx.Attributes.GetNamedItem("descr");
                    DescrListe.Add(n.Value);
                }
            }
            catch (Exception)
            {
            }
        }

        public void GetShortBookNamesList(out ArrayList ShortNamesListe, string ID, biblePortion portion)
        {
            // The list is created before the try, so the out parameter is always assigned, even
            // when the loop stops early.
            ShortNamesListe = new ArrayList();
            try
            {
                XmlNodeList nr = FXmlBnames.SelectNodes("descendant::ID[@descr=" + XPathLiteral(ID) + "]/BOOK");
                foreach (XmlNode x in nr)
                {
                    XmlNode nbn = x.Attributes.GetNamedItem("bnumber");
                    XmlNode nsn = x.Attributes.GetNamedItem("bshort");
                    // Book numbers are split by range: 1-39 are ot, 40-66 are nt, and 67 and up
                    // are apo. For the other portions than "all", a missing or non-numeric bnumber
                    // throws and stops the list at that book.
                    if (portion.ToString() == "allotnt" && Convert.ToUInt16(nbn.Value) < 67) ShortNamesListe.Add(nsn.Value);
                    // The "all" case never reads bnumber, because && skips the conversions in the
                    // other tests. A BOOK without bshort still throws here.
                    if (portion.ToString() == "all") ShortNamesListe.Add(nsn.Value);
                    if (portion.ToString() == "ot" && Convert.ToUInt16(nbn.Value) < 40) ShortNamesListe.Add(nsn.Value);
                    if (portion.ToString() == "nt" && Convert.ToUInt16(nbn.Value) > 39 & Convert.ToUInt16(nbn.Value) < 67) ShortNamesListe.Add(nsn.Value);
                    if (portion.ToString() == "apo" && Convert.ToUInt16(nbn.Value) > 66) ShortNamesListe.Add(nsn.Value);
                }
            }
            catch (Exception)
            {
            }
        }

        public void GetLongBookNamesList(out ArrayList LongNamesListe, string ID, biblePortion portion)
        {
            // Applies the same number ranges as the short-name list, so for one ID and portion
            // both lists line up entry by entry as long as every BOOK has a bshort and a numeric
            // bnumber.
            LongNamesListe = new ArrayList();
            try
            {
                XmlNodeList nr = FXmlBnames.SelectNodes("descendant::ID[@descr=" + XPathLiteral(ID) + "]/BOOK");
                foreach (XmlNode x in nr)
                {
                    XmlNode nbn = x.Attributes.GetNamedItem("bnumber");
                    XmlNode nsn = x.Attributes.GetNamedItem("bshort");
                    if (portion.ToString() == "allotnt" && Convert.ToUInt16(nbn.Value) < 67) LongNamesListe.Add(x.InnerText);
                    if (portion.ToString() == "all") LongNamesListe.Add(x.InnerText);
                    if (portion.ToString() == "ot" && Convert.ToUInt16(nbn.Value) < 40) LongNamesListe.Add(x.InnerText);
                    if (portion.ToString() == "nt" && Convert.ToUInt16(nbn.Value) > 39 & Convert.ToUInt16(nbn.Value) < 67) LongNamesListe.Add(x.InnerText);
                    if (portion.ToString() == "apo" && Convert.ToUInt16(nbn.Value) > 66) LongNamesListe.Add(x.InnerText);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
