/*
 * Builds, edits and saves one XML Bible held in FXmlBible: an XMLBIBLE root with an INFORMATION
 * block of Dublin Core tags and BIBLEBOOK/CHAPTER/VERS elements keyed by number attributes. Each
 * converter reads its own source format (database rows through ODBC, tab-separated text, OSIS XML,
 * VPL text or HTML chapter files) and sends every verse through AddAVersesToBible, and its
 * metadata through SetDublinCore and SetAttributeOnXMLBIBLE. The VPL path works in two steps:
 * CommonVpl2Zef adds verses and writes every tag and verse line into the in-memory buffer
 * srl/myStream, and CommonAssoZef reads that buffer back to attach CAPTION, REMARK, XREF and
 * PROLOG elements to their verses. Most book-name lookups go through FBookNames, which either
 * constructor creates. Errors are mostly caught where they occur; many converters set the shared
 * hasError flag, and the setter methods set isChanged, which SaveBible clears.
 */
using System;
using System.Xml;
using System.IO;
using System.Data;
using System.Text;
using System.Data.Odbc;
using System.Collections;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

using CalveRix;

namespace CalveRix
{
    /// <summary>
    /// Owns one XmlDocument, FXmlBible, that every public method reads or changes in place. The
    /// converters also share instance fields (SkipLine, srl, myStream, hasError, DirGNB and the
    /// Last… fields), so only one conversion should run on an instance at a time.
    /// </summary>
    public class ZefBibleBuilder
    {
        /// <summary>
        /// Member names are used verbatim. AddAElement2Chapter turns them into the element name,
        /// into the &lt;NAME&gt; and &lt;/NAME&gt; markers it strips, and into the test that
        /// decides whether the element goes before or after the verse, so renaming a member changes
        /// the XML that is produced.
        /// </summary>
        enum childChapter
        {
            XREF,
            REMARK,
            FOOTNOTE,
            CAPTION,
            PROLOG
        }
        public delegate void OnBibleLoadedEventHandler( object sender, EventArgs e);
        /// <summary>
        /// Raised by AddAVersesToBible after each verse is written, with the VERS element itself,
        /// so a handler sees the live node and any change it makes goes into FXmlBible.
        /// </summary>
        public delegate void OnVersesAddedEventHandler( object sender, EventArgs e, XmlNode verses);
        /// <summary>
        /// Raised by ZefGetLines once per verse with the formatted line and its 1-based index as a
        /// string. It is raised once more with an exception message and index "1" when the walk
        /// fails.
        /// </summary>
        public delegate void OnLinesEventHandler( object sender, EventArgs e,string verses, string aIndex);
        /// <summary>
        /// Raised only by AT_EUEToZef, with progress text while it rewrites and reads files.
        /// </summary>
        public delegate void OnMessageEventHandler( object sender, EventArgs e, string message);
        public event OnBibleLoadedEventHandler OnBibleLoaded;
        public event OnVersesAddedEventHandler OnVersesAdded;
        public event OnLinesEventHandler OnGetLine;
        public event OnMessageEventHandler OnMessage;

        /// <summary>
        /// DllVersion returns this unchanged; it is never written into the XML, whose version
        /// attribute is set separately.
        /// </summary>
        private const string version = "2.22";
        /// <summary>
        /// Use Zefania XML for this
        /// </summary>
        public  XmlDocument FXmlBible = new XmlDocument();
        /// <summary>
        /// srl writes into myStream. CommonVpl2Zef creates both on each call and writes one line
        /// per source tag or verse; CommonAssoZef rewinds myStream and reads those lines back. For
        /// that to work, srl must be flushed before the read and closed only after it.
        /// </summary>
        private StreamWriter srl;
        private MemoryStream myStream;
        /// <summary>
        /// use this to skip XML tags
        /// </summary>
        private bool SkipLine=false;
        /// <summary>
        /// The last buffered verse line CommonAssoZef has seen. REMARK and XREF blocks take their
        /// book, chapter and verse from it, so they attach to the verse that comes before them.
        /// </summary>
        private string LastLine;
        /// <summary>
        /// Reference text taken from a VPL line that starts with "*". It is put in front of later
        /// lines while IsAalerich or IsType6 is set.
        /// </summary>
        private string LastReference;
        /// <summary>
        /// Root directory of the source files. AufbruchInsLebenToZef sets it before parsing because
        /// ReplaceSWV, which is called from inside Regex.Replace, has no other way to receive it.
        /// </summary>
        private string DirGNB;
        /// <summary>
        /// Chapter part taken from a VPL line that starts with "#". CommonVpl2Zef joins it to
        /// LastReference with a "|" before the verse line.
        /// </summary>
        private string LastChaptReference;
        /// <summary>
        /// Set by a "#" line and then kept for the rest of the file. CommonVpl2Zef clears it only
        /// at the start of each call.
        /// </summary>
        private bool IsType6;
        /// <summary>
        /// Set by a "*" line and cleared by a "#" line. While it is set, each verse line gets
        /// LastReference and two spaces in front of it.
        /// </summary>
        private bool IsAalerich;
        /// <summary>
        /// These three fields hold the numbers CommonVpl2Zef parsed from its most recent verse
        /// line. The book entry is the looked-up number, or "-1" when the lookup found nothing.
        /// </summary>
        private string LastBookNumber;
        private string LastChapterNumber;
        private string LastVersesNumber;

        /// <summary>
        /// Backs EncodingName. It stays null until the setter runs, and ReplaceRtfFragments passes
        /// it to Encoding.GetEncoding, so it needs a value before eSwordtoZEef runs with rtf2utf8
        /// set.
        /// </summary>
        private string encodingName;

        /// <summary>
        /// set when a conversion step failed
        /// </summary>
        public bool hasError;

        /// <summary>
        /// load a XML-Bible
        /// </summary>
        /// <param name="Path2ZefXmlBible"></param>
        /// <param name="Path2BnamesXml"></param>
         public ZefBibleBuilder(string Path2ZefXmlBible, string Path2BnamesXml)
        {
                // Any exception in this block is caught and dropped, whether from the names file,
                // a Bible file that is not well-formed XML or the event call. The constructor
                // therefore never reports a failure, and FXmlBible may be left empty.
                try
                {
                        // The names file is read first, so when reading it fails the Bible file is
                        // never loaded.
                        FBookNames = new ZefBookNames( Path2BnamesXml);
                        FXmlBible.Load(Path2ZefXmlBible);
                        EventArgs e =new EventArgs();
                        OnBibleLoaded(this,e);
                }
                catch (Exception){}           
        }

         /// <summary>
         /// build a empty Bible
         /// </summary>
         /// <param name="Path2BnamesXml"></param>
        public ZefBibleBuilder( string Path2BnamesXml)
        {
            // Replaces the document from the field initializer. Each InsertBefore below places its
            // node directly ahead of the root, so the result is the declaration, then two
            // comments, then the XMLBIBLE root, in that order.
            FXmlBible = new XmlDocument();
            try
            {
                FBookNames = new ZefBookNames(Path2BnamesXml);
                // The root carries only the xsi namespace declaration and a schema location;
                // INFORMATION and the books are added later as child elements.
                FXmlBible.LoadXml( "<XMLBIBLE xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"zef2005.xsd\"></XMLBIBLE>");
                // Encoding and standalone are passed as null, so the declaration holds only the
                // version.
                XmlDeclaration xmldecl = FXmlBible.CreateXmlDeclaration("1.0", null, null); 
                XmlElement root = FXmlBible.DocumentElement; 
                FXmlBible.InsertBefore(xmldecl, root);
                XmlComment comment = FXmlBible.CreateComment( "built with the new CalveRix 2"); 
                FXmlBible.InsertBefore(comment, root);
                comment = FXmlBible.CreateComment("http://www.bibletools.example/CalveRix2/"); 
                FXmlBible.InsertBefore(comment, root);

                // Created with an empty namespace, so later XPath lookups such as
                // descendant::INFORMATION match it without a namespace manager.
                XmlNode Information = FXmlBible.CreateNode(XmlNodeType.Element, "INFORMATION","");
                // One child is created for each dublinCore member, in the order Enum.GetValues
                // returns, and each holds the text "no content". This way GetDublinCore finds
                // every tag in a new Bible instead of falling back to its prompt string.
                Array m = Enum.GetValues(typeof(dublinCore));
                XmlNode node;
                foreach (dublinCore i in m)
                {
                    node = FXmlBible.CreateNode(XmlNodeType.Element, i.ToString(),"");
                    node.InnerText = "no content";
                    Information.AppendChild(node);
                }
                // INFORMATION with the Dublin Core defaults is the first child of XMLBIBLE.
                FXmlBible.DocumentElement.AppendChild(Information);
                EventArgs e = new EventArgs();
                OnBibleLoaded(this, e);
            }
            catch (Exception) {}
        }
        /// <summary>
        /// the Dll version
        /// </summary>
        public string DllVersion
        {
            get { return version; }
        }

        public string EncodingName
        {
            get { return encodingName; }
            // Only the empty string is mapped to windows-1252; null is stored as null. Example:
            // setting "" gives "windows-1252", and setting "utf-8" keeps "utf-8".
            set { encodingName = (value != "" ? value : "windows-1252"); }
        }

        /// <summary>
        /// Gives all Verses per line from the Bible
        /// </summary>
        /// <param name="sep">Separator</param>
        public void ZefGetLines(string ID,string sep)
        {
            // Selects every VERS at any depth in document order, so lines come out book by book in
            // the order the books sit in the document, which need not be numeric order.
            XmlNodeList Verses = FXmlBible.DocumentElement.SelectNodes("descendant::VERS");
            EventArgs e = new EventArgs();
            try
            {
                     
                string Line;
                XmlNode Chapter,Book;
                string VerseNumber, ChaptNumber, BookNumber, BookName;
                int LineIndex = 0;
              
                foreach (XmlNode vers in Verses)
                {
                    //remove childs
                    XmlNodeList childs = vers.SelectNodes("descendant::child");
                    // Removes elements named child from the verse before its text is read, so
                    // their text is left out of the line. This edits FXmlBible itself, not a copy.
                    foreach (XmlNode cld in childs)vers.RemoveChild(cld);

                    // Expects each VERS to sit directly under a CHAPTER and each CHAPTER under a
                    // BIBLEBOOK, as AddAVersesToBible builds them; the chapter and book numbers
                    // are read from those parents.
                    Chapter = vers.ParentNode;
                    Book = Chapter.ParentNode;


                    // Incremented before it is used, so the first line has index 1.
                    LineIndex++;

                    VerseNumber = vers.Attributes.GetNamedItem("vnumber").InnerText;
                    ChaptNumber = Chapter.Attributes.GetNamedItem("cnumber").InnerText;
                    BookNumber = Book.Attributes.GetNamedItem("bnumber").InnerText;
                    // FBookNames turns the bnumber into the name that starts the line; ID is
                    // passed through to that lookup.
                    BookName = FBookNames.GetBookName( BookNumber,ID , " ");
                    // Example: BookName "Gen", chapter 1, verse 1, sep set to a tab and verse text
                    // T give "Gen 1:1", a tab, then T.
                    Line = BookName + " " + ChaptNumber + ":" + VerseNumber + sep + vers.InnerText;
                    OnGetLine(this, e, Line, LineIndex.ToString());

                }
            }
            catch (Exception Ex)
            {
                // An exception ends the walk, and its message goes out through OnGetLine as if it
                // were a line, with index "1".
                OnGetLine(this, e, Ex.Message,"1");
            }
        }

        /// <summary>
        /// check for existing Book
        /// </summary>
        /// <param name="BookNumberOrName">Booknumber or Name</param>
        /// <returns>if booknumer exists true</returns>
        public bool HaveBook(string BookNumberOrName, string ID)
        {
            try
            {
                string BookNumber;
                // A string made only of digits is used as the book number unchanged. StrIsNumber
                // also returns true for an empty string, which then matches no book. Any other
                // string is looked up by name through FBookNames.
                if (StrIsNumber(BookNumberOrName))
                    BookNumber = BookNumberOrName;
                else
                    BookNumber = FBookNames.GetBookNumberAsString(BookNumberOrName, ID).Trim();
                // The number is placed inside a quoted XPath literal. A value that holds an
                // apostrophe makes the expression invalid, and the catch turns that into false.
                XmlNode ba = FXmlBible.DocumentElement.SelectSingleNode("descendant::BIBLEBOOK[@bnumber='" + BookNumber + "']");
                if (ba != null)
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public bool HaveChapter(string reference, string ID)
        {
            // The reference must be "Book chapter", split at the last space so that a book name
            // such as "1 Mo" keeps its number; with no space Substring throws, and this happens
            // before the try.
            string bName = reference.Substring(0, reference.LastIndexOf(" "));
            // Like the Substring above, this name lookup runs before the try, so any exception it
            // throws reaches the caller.
            string bNumber = FBookNames.GetBookNumberAsString(bName, ID).Trim();
            // The Substring from the last space keeps that space, and Trim removes it. Example: "1
            // Mo 3" gives book name "1 Mo" and chapter "3".
            string chapterNumber = reference.Substring(reference.LastIndexOf(" ")).Trim();
            try
            {
                XmlNode ba = FXmlBible.DocumentElement.SelectSingleNode("descendant::BIBLEBOOK[@bnumber='" +bNumber+ "']");
                if (ba != null)
                {
                    // The chapter is searched for only inside the book that was found, so the same
                    // chapter number in another book does not count.
                    XmlNode cp = ba.SelectSingleNode("descendant::CHAPTER[@cnumber='" + chapterNumber + "']");
                    if (cp != null)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Set a XMLBIBLE Attribute
        /// </summary>
        /// <param name="myAttribute">e.g. biblename</param>
        /// <param name="value">value to set</param>
        public void SetAttributeOnXMLBIBLE(attXmlBible  myAttribute, string value)
        {
            try
            {
                XmlNode XmlBible = FXmlBible.DocumentElement;
                // The attribute is looked up by the enum member's name in the empty namespace,
                // which matches how the attribute is created below.
                XmlNode att = XmlBible.Attributes.GetNamedItem(myAttribute.ToString(),"");
                if (att != null)
                    att.Value = value;
                else
                {
                    // A new attribute is created only when none exists, so each name occurs at
                    // most once on the root.
                    att = FXmlBible.CreateAttribute(myAttribute.ToString(), myAttribute.ToString(), "");
                    att.Value = value;
                    // Only the insertion is inside lock(this); the lookup and the value assignment
                    // above run without the lock.
                    lock (this)
                    {
                        XmlBible.Attributes.SetNamedItem(att);
                    }
                }
                // Set after any successful write. SaveBible is the only place that clears it.
                isChanged = true;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Get a XML-Bible Attribute
        /// </summary>
        /// <param name="myAttribute">e.g. biblename</param>
        /// <returns>Value of attrubute</returns>
        public string GetAttributeOnXMLBIBLE(attXmlBible myAttribute)
        {
            try
            {
                XmlNode XmlBible = FXmlBible.DocumentElement;
                XmlNode att = XmlBible.Attributes.GetNamedItem(myAttribute.ToString(), "");
                // A missing attribute leaves att null, and the resulting NullReferenceException
                // lands in the catch. "not found" therefore covers both a missing attribute and a
                // missing root, and callers cannot tell those apart from a stored value of "not
                // found".
                return att.Value;
            }
            catch (Exception)
            {
                return "not found";
            }
        }

        /// <summary>
        /// Get a BIBLEBOOK attribute
        /// </summary>
        /// <param name="BookNumber">BookNumber</param>
        /// <param name="myAttribute">e.g. bname</param>
        /// <returns>value of attribute</returns>
        public string GetAttributeOnBIBLEBOOK(string BookNumber,attBibleBook myAttribute)
        {
            try
            {
                // Takes the first BIBLEBOOK with that bnumber anywhere in the document. A missing
                // book makes the next line throw inside the try, so the result is "not found".
                XmlNode XmlBook = FXmlBible.DocumentElement.SelectSingleNode("descendant::BIBLEBOOK[@bnumber='" + BookNumber + "']");
                XmlNode att = XmlBook.Attributes.GetNamedItem(myAttribute.ToString(), "");
                return att.Value;
            }
            catch (Exception)
            {
                return "not found";
            }
        }
        /// <summary>
        /// set a BIBLEBOOK attribute
        /// </summary>
        /// <param name="BookNumber">BookNumber</param>
        /// <param name="myAttribute">e.g. bname</param>
        /// <param name="value">value of attribute</param>
        public void SetAttributeOnBIBLEBOOK(string BookNumber, attBibleBook myAttribute,string value)
        {
            try
            {
                // When no book has this number, the next line throws and the catch ends the call
                // silently, so nothing is set and isChanged keeps its old value.
                XmlNode XmlBook = FXmlBible.DocumentElement.SelectSingleNode("descendant::BIBLEBOOK[@bnumber='" + BookNumber + "']");
                XmlNode att = XmlBook.Attributes.GetNamedItem(myAttribute.ToString(), "");
                if (att != null)
                    att.Value = value;
                else
                {
                    att = FXmlBible.CreateAttribute(myAttribute.ToString(), myAttribute.ToString(), "");
                    att.Value = value;
                    XmlBook.Attributes.SetNamedItem(att);
                }
                isChanged = true;
            }
            catch (Exception) {}
        }
        
        /// <summary>
        /// get Dublin Core tag value
        /// </summary>
        /// <param name="name">e.g. identifier</param>
        /// <returns>value of tag</returns>
        public string GetDublinCore(dublinCore name)
        {
            try
            {
                // The path INFORMATION/name finds the tag only when it is a direct child of an
                // INFORMATION element, which is how SetDublinCore creates it.
                XmlNode Dcr = FXmlBible.DocumentElement.SelectSingleNode("descendant::INFORMATION/" + name.ToString());
                return Dcr.InnerText;
            }
            catch (Exception)
            {
                // A missing tag gives a fixed prompt text with the tag name in brackets in front,
                // for example "[title]" followed by the prompt. SetE_Sword_DublinCore copies
                // whatever this method returns into biblename.
                return "[" + name.ToString() + "]Bitte einen vernünftigen Wert eingeben.";
            }
        }

        /// <summary>
        /// set a Dublin Core tag
        /// </summary>
        /// <param name="name">e.g. identifier</param>
        /// <param name="value">value of tag</param>
        public void SetDublinCore(dublinCore name, string value)
        {
            try
            {
                // When the document has no INFORMATION element, for example a file loaded without
                // one, a new one is created and appended after all existing children of the root.
                XmlNode Information = FXmlBible.DocumentElement.SelectSingleNode("descendant::INFORMATION");
                if (Information == null)
                {
                    Information = FXmlBible.CreateNode(XmlNodeType.Element, "INFORMATION", "");
                    FXmlBible.DocumentElement.AppendChild(Information);
                }
                // Searches only under INFORMATION, so an element with the same name elsewhere in
                // the Bible is not touched.
                XmlNode Dcr = Information.SelectSingleNode("descendant::" + name.ToString());
                
                if (Dcr == null)
                    Dcr  = FXmlBible.CreateNode(XmlNodeType.Element, name.ToString(), "");
                Dcr.InnerText = value;
                // AppendChild on a node that is already a child moves it to the end, so every call
                // reorders INFORMATION and the tag set last ends up last. Example: setting title
                // on a new Bible moves title behind all the other default tags.
                Information.AppendChild(Dcr);
                isChanged = true;
            }
            catch (Exception) { }
        }


        /// <summary>
        /// to check for changes
        /// </summary>
        public bool isChanged;

        /// <summary>
        /// save the Bible as Zefania XML to a file
        /// </summary>
        /// <param name="path">path of save file</param>
        public void SaveBible(string path)
        {
            // Exceptions from Save are not caught, so isChanged is cleared only after the file has
            // been written.
            FXmlBible.Save(path);
            isChanged = false;
        }

        /// <summary>
        /// add Attributes enumber and aix to verses
        /// </summary>
        /// <param name="BN">BookNumber</param>
        /// <param name="CN">ChapterNumber</param>
        /// <param name="VN">VersesNumber</param>
        /// <param name="eNumber">when -1 not changed</param>
        /// <param name="Aix">when -1 not changed</param>
        public void AddEnumberAiX(string BN,string CN, string VN, string eNumber, string Aix)
        {
            try
            {
                XmlElement XmlBible = FXmlBible.DocumentElement;
                // Needs the exact book, chapter and verse path. When the verse does not exist,
                // nothing is written and no error is flagged.
                XmlNode Verse = XmlBible.SelectSingleNode("descendant::BIBLEBOOK[@bnumber='" + BN + "']" + "/CHAPTER[@cnumber='" + CN + "']/VERS[@vnumber='" + VN + "']");
                if (Verse != null)
                {
                    // The string "-1" means leave the attribute alone; the HTML converters pass it
                    // for verses that have no range or letter.
                    if (eNumber != "-1")
                    {
                        XmlNode EnumberAtt = Verse.Attributes.GetNamedItem("enumber", "");
                        if (EnumberAtt != null)
                            EnumberAtt.Value = eNumber;
                        else
                        {
                            // The same create-or-update step is used for aix below: an existing
                            // attribute keeps its place and only gets a new value.
                            EnumberAtt = FXmlBible.CreateAttribute("enumber", "enumber", "");
                            EnumberAtt.Value = eNumber;
                            Verse.Attributes.SetNamedItem(EnumberAtt);
                        }
                    }
                    if (Aix != "-1")
                    {
                        XmlNode aixAtt = Verse.Attributes.GetNamedItem("aix", "");
                        if (aixAtt != null)
                            aixAtt.Value = Aix;
                        else
                        {
                            aixAtt = FXmlBible.CreateAttribute("aix", "aix", "");
                            aixAtt.Value = Aix;
                            Verse.Attributes.SetNamedItem(aixAtt);
                        }
                    }
                }
            }
            catch (Exception) { hasError = true; }
        }
         
        /// <summary>
        /// add a verse to the Bible
        /// </summary>
        /// <param name="BookNumber">Booknumber</param>
        /// <param name="ChapterNumber">Chapternumber</param>
        /// <param name="VersesNumber">VersesNumber</param>
        /// <param name="VersesText">VersesText</param>
        public void AddAVersesToBible(string BookNumber, string ChapterNumber, string VersesNumber, string VersesText)
        {
            try
            {
                // A text of exactly one character is replaced by "**", while an empty text is kept
                // as it is. Example: "A" is stored as "**".
                if (VersesText.Length == 1)
                    VersesText = "**";

                XmlElement XmlBible = FXmlBible.DocumentElement;


                // Books, chapters and verses are each found by their number attribute, or created
                // and appended at the end of their parent. The XML order is therefore the order in
                // which the numbers first arrive, not numeric order.
                XmlNode Book = XmlBible.SelectSingleNode("descendant::BIBLEBOOK[@bnumber='" + BookNumber + "']");
                if (Book == null)
                {
                    Book = FXmlBible.CreateNode(XmlNodeType.Element, "BIBLEBOOK","");
                    XmlNode bnum = FXmlBible.CreateAttribute("bnumber");
                    bnum.Value = BookNumber;
                    Book.Attributes.SetNamedItem(bnum);
                    XmlBible.AppendChild(Book);
                }
                XmlNode Chapter = Book.SelectSingleNode("descendant::CHAPTER[@cnumber='" + ChapterNumber + "']");
                if (Chapter == null)
                {
                    Chapter = FXmlBible.CreateNode(XmlNodeType.Element, "CHAPTER","");
                    XmlNode cnum = FXmlBible.CreateAttribute("cnumber");
                    cnum.Value = ChapterNumber;
                    Chapter.Attributes.SetNamedItem(cnum);
                    Book.AppendChild(Chapter);
                }

                // A verse number that already exists in the chapter is reused, so a second call
                // for the same reference replaces the text instead of adding a second VERS.
                XmlNode Verse = Chapter.SelectSingleNode("descendant::VERS[@vnumber='" + VersesNumber + "']");
                if (Verse == null)
                {
                    Verse = FXmlBible.CreateNode(XmlNodeType.Element, "VERS","");
                    XmlNode vnum = FXmlBible.CreateAttribute("vnumber");
                    vnum.Value = VersesNumber;
                    Verse.Attributes.SetNamedItem(vnum);
                    Chapter.AppendChild(Verse);
                }
                // InnerText replaces all children of the verse with a single text node. Markup
                // strings built by the converters are therefore stored as text, and their angle
                // brackets are escaped when the document is saved.
                Verse.InnerText = VersesText;
                EventArgs e = new EventArgs();
                // The null check lets verses be added when no handler is attached.
                if (OnVersesAdded != null)
                    OnVersesAdded(this, e, Verse);
                isChanged = true;
            }
            catch (Exception) { }
        }
        /// <summary>
        /// get the Dublin Core Information for a eSword Bible
        /// </summary>
        /// <param name="Path2eSwordModul">path to eSword module</param>
        /// <param name="Pword">eSword password</param>
        public void SetE_Sword_DublinCore(string Path2eSwordModul,string Pword)
        {
            OdbcDataReader DataReader = null;
            try
            {               
                OdbcConnection MyConnection = new OdbcConnection();
                // The module path and the password are put directly into the ODBC connection
                // string for the .mdb driver.
                MyConnection.ConnectionString = "Driver={Microsoft Access Driver (*.mdb)};Dbq=" + Path2eSwordModul + ";Uid=''; Pwd=" + Pword;
                try
                {
                    string SQLcommand = "SELECT Description from Details";
                    OdbcCommand myCommand = new OdbcCommand(SQLcommand, MyConnection);

                    MyConnection.Open();
                    DataReader = myCommand.ExecuteReader();
                    // Every row overwrites title, so when Details has several rows the last one
                    // wins.
                    while (DataReader.Read())
                        SetDublinCore(dublinCore.title, DataReader.GetString(0));
                    DataReader.Close();
                    MyConnection.Close();

                    SQLcommand = "SELECT Abbreviation from Details";
                    myCommand = new OdbcCommand(SQLcommand, MyConnection);

                    MyConnection.Open();
                    DataReader = myCommand.ExecuteReader();
                    // Starts empty, so a table with no rows still yields an identifier, which is
                    // empty after the Replace.
                    string AbbV = "";
                    while (DataReader.Read())
                        AbbV = DataReader.GetString(0);
                    DataReader.Close();
                    MyConnection.Close();
                    // Removes every plus sign from the abbreviation before it becomes the
                    // identifier.
                    AbbV = AbbV.Replace("+", "");
                    SetDublinCore(dublinCore.identifier, AbbV);
                }
                finally
                {
                    // This runs after the try closes the reader; if the first query failed
                    // DataReader is still null.
                    if (DataReader != null) DataReader.Close();
                    MyConnection.Close();
                    // This block runs even after a failed query, so the fixed values below are
                    // written whenever the inner try is reached. biblename is copied from title;
                    // on a new Bible whose title query returned nothing, that is "no content".
                    SetAttributeOnXMLBIBLE(attXmlBible.biblename, GetDublinCore(dublinCore.title));
                    SetAttributeOnXMLBIBLE(attXmlBible.revision, "0");
                    SetAttributeOnXMLBIBLE(attXmlBible.status, "v");
                    SetAttributeOnXMLBIBLE(attXmlBible.version, "2.0.0.0");
                    SetAttributeOnXMLBIBLE(attXmlBible.type, "x-bible");
                    // These fixed values overwrite whatever the Bible held for these tags.
                    SetDublinCore(dublinCore.publisher, "somebody");
                    SetDublinCore(dublinCore.creator, "http://www.bibletools.example/wiki/index.php/ZefaniaXML:Textkonverter");
                    SetDublinCore(dublinCore.source, "http://www.e-sword.net/bibles.html");
                    SetDublinCore(dublinCore.subject, "holy bible");
                    SetDublinCore(dublinCore.rights,"Without payment you have received; without payment you are to give.");
                    SetDublinCore(dublinCore.language, "PLEASE SET THIS ACCORDING TO ISO 639-2");
                    SetDublinCore(dublinCore.coverage, "provide the bible to the world");
                }
            }
            catch (Exception) {hasError = true; }
        }

        /// <summary>
        /// convert eSword Module to Zefania XML
        /// </summary>
        /// <param name="Path2eSwordModul">path to eSword module</param>
        /// <param name="Pword">eSword modul password</param>
        /// <param name="BookNumber">Booknumber</param>
        /// <param name="rtf2utf8">convert Rtf to UTF-8, this used when you have problems with the Bible</param>
        /// <param name="raw">don't convert Strong and G-Nummber</param>
        public void eSwordtoZEef(string Path2eSwordModul, string Pword, string BookNumber,bool rtf2utf8,bool raw)
        {
            string LineCommand ="";
            SetE_Sword_DublinCore(Path2eSwordModul, Pword);
            try
            {
                // "not found", the string the Get…Attribute methods return on failure, means
                // convert all books; any other value filters the rows on [Book ID].
                bool filterBook = BookNumber != "not found";
                if (!filterBook)
                    LineCommand = "SELECT * FROM Bible WHERE (Scripture IS NOT NULL) order by [Book ID],Chapter,Verse";
                else
                    LineCommand = "SELECT * FROM Bible WHERE [Book ID]=? AND (Scripture IS NOT NULL) order by [Book ID],Chapter,Verse";
                OdbcConnection MyConnection = new OdbcConnection();
                MyConnection.ConnectionString = "Driver={Microsoft Access Driver (*.mdb)};Dbq=" + Path2eSwordModul + ";Uid=''; Pwd=" + Pword;

                OdbcCommand myCommand = new OdbcCommand(LineCommand, MyConnection);
                if (filterBook)
                    myCommand.Parameters.AddWithValue("@bookId", BookNumber);

                MyConnection.Open();
                OdbcDataReader DataReader = myCommand.ExecuteReader();
                try
                {
                    // Column 0 is not read. Columns 1 to 4 must hold book, chapter, verse and
                    // text, and each is read with GetString.
                    while (DataReader.Read())
                                // Book               Chapter                  Versnumber             Versestext
                        AddAVersesToBible(DataReader.GetString(1), DataReader.GetString(2), DataReader.GetString(3), AddeSwordStrong2Gram(DataReader.GetString(4), rtf2utf8, raw));

                    DataReader.Close();
                    MyConnection.Close();
                }
                finally
                {
                    // Closing the reader and the connection again after the normal close above has
                    // no further effect.
                    DataReader.Close();
                    MyConnection.Close();
                }
            }
            catch (Exception) { hasError = true; }
        }
        /// <summary>
        /// convert a SmartHFA Bible to Zefania XML
        /// </summary>
        /// <param name="Path2SmartHFAFile">path to SmartHFA file</param>
        public void SmartHFACard(string Path2SmartHFAFile)
        {
            try
            {
                // Joins verses to chapters and chapters to books, and sorts by book id, then
                // chapter name, then verse name, so verses arrive in that order.
                string LineCommand = "SELECT Buecher.ID,Buecher.name,Kapitel.Name,Verse.Name,Verse.Vers FROM Verse,Buecher,Kapitel WHERE Verse.kapitelID=Kapitel.KapitelID AND Kapitel.buchID=Buecher.BuchID ORDER BY Buecher.ID, Kapitel.Name,Verse.Name";
                OdbcConnection MyConnection = new OdbcConnection();
                MyConnection.ConnectionString = "Driver={Microsoft Paradox Driver (*.db )};DriverID=538;Fil=Paradox 5.X;DefaultDir=C:\\Programme\\BibelCarD\\DB\\;Dbq=C:\\Programme\\BibelCarD\\DB\\;CollatingSequence=ASCII";
                OdbcCommand myCommand = new OdbcCommand(LineCommand, MyConnection);

                MyConnection.Open();
                OdbcDataReader DataReader = myCommand.ExecuteReader();
                try
                {
                    while (DataReader.Read())
                        AddAVersesToBible(DataReader.GetString(0), DataReader.GetString(2), DataReader.GetString(3), DataReader.GetString(4));

                    DataReader.Close();
                    MyConnection.Close();
                }
                finally
                {
                    MyConnection.Close();
                }
            }
            catch (Exception) { hasError = true; }

        }

        /// <summary>
        /// convert a Unbound Bible to Zefania XML
        /// </summary>
        /// <param name="Path2UnboundTextFile">path to UnboundBible txt file</param>
        public void UnBound2Zef(string Path2UnboundTextFile)
        {
            try
            {
                string BN, CN, VN, Vtext;
                // Metadata comes from a side file with the same path and the extension .info, when
                // such a file exists.
                string InfoFile = Path.ChangeExtension(Path2UnboundTextFile, ".info");
                
                if (File.Exists(InfoFile))
                {
                    StreamReader sr = File.OpenText(InfoFile);
                    string Line;
                    string  par;
                    while ((Line = sr.ReadLine()) != null)
                    { 
                      // The first word of each .info line must exactly match a dublinCore member
                      // name, because IsDefined is case-sensitive; other lines are ignored. A line
                      // with no space makes Substring throw, which ends the import with hasError
                      // set.
                      par=Line.Substring( 0,Line.IndexOf(" "));
                      if (Enum.IsDefined(typeof(dublinCore), par))
                         AddInfoTags(Line);
                    }
                    sr.Close();
                }
                StreamReader sr2 = new StreamReader(Path2UnboundTextFile);
                try
                {
                    // Each verse line is split at tabs, and empty lines are skipped.
                    string delimStr = "\t";
                    char[] delimiter = delimStr.ToCharArray();
                    string[] split = null;
                    string Eingabe;
                    while ((Eingabe = sr2.ReadLine()) != null) 
                    {
                        if (Eingabe == "")  continue;
                        split = Eingabe.Split(delimiter);
                        BN = split[0];
                        // A trailing O or N is cut from the book code, then one leading zero.
                        // Example: "01O" gives "1", "40N" gives "40", and "001" would give "01".
                        if (BN.EndsWith("O")|BN.EndsWith("N"))
                            BN = BN.Remove(BN.Length - 1, 1);
                        if (BN.StartsWith("0"))
                            BN = BN.Substring(1, BN.Length - 1);


                        CN = split[1];
                        VN = split[2];
                        // With exactly 8 columns the text comes from the last column, otherwise
                        // from the fourth. Example: "01O", tab, "1", tab, "1", tab, T adds T as
                        // book 1, chapter 1, verse 1.
                        if(split.Length==8)
                           Vtext = split[7];
                        else
                            Vtext = split[3];
                        AddAVersesToBible(BN, CN, VN, Vtext);
                      }
                }
                finally
                {
                    // Disposing the reader closes the file even when a line fails to parse.
                    if (sr2 != null) sr2.Dispose();
                }
            }
            catch (Exception) {  hasError = true; }
        }

        /// <summary>
        /// convert a Osis Bible to Zefania XML
        /// </summary>
        /// <param name="Path2OsisXmlFile"></param>
        public void OsisBible2Zef(string Path2OsisXmlFile)
        {
            XmlDocument Bible = new XmlDocument();
            XmlNodeList Verses;
            string Bnumber, Cnumber, VersesNumber;
            string delimStr = ".";
            char[] delimiter = delimStr.ToCharArray();
            string[] split = null;

            try
            {
                string InfoFile = Path.ChangeExtension( Path2OsisXmlFile, ".info");

                if (File.Exists(InfoFile))
                {
                    StreamReader sr = File.OpenText(InfoFile);
                    string Line;

                    string par;
                    while ((Line = sr.ReadLine()) != null)
                    {
                        par = Line.Substring(0, Line.IndexOf(" "));
                        if (Enum.IsDefined(typeof(dublinCore), par))
                            AddInfoTags(Line);
                    }
                    sr.Close();
                }

                Bible.Load(Path2OsisXmlFile);

                // Up to three selections are tried, and the first non-empty result is used. The
                // first takes verse elements with no namespace. The second takes def:verse under
                // /osis/osisText, with the OSIS namespace on the default prefix. The third takes
                // unprefixed verse descendants under an osis:osis root.
                Verses = Bible.DocumentElement.SelectNodes("descendant::verse");
                if (Verses.Count == 0) //try with namespace as used in the original osis bibles
                {
                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(Bible.NameTable);
                    nsmgr.AddNamespace("def", "http://www.bibletechnologies.net/2003/OSIS/namespace");
                    nsmgr.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
                    Verses = Bible.DocumentElement.SelectNodes("/def:osis/def:osisText/descendant::def:verse", nsmgr);
                }
                if (Verses.Count == 0) // namespace as used in kjv.xml
                {
                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(Bible.NameTable);
                    nsmgr.AddNamespace("osis", "http://www.bibletechnologies.net/2003/OSIS/namespace");
                    nsmgr.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
                    Verses = Bible.DocumentElement.SelectNodes("/osis:osis/descendant::verse",nsmgr);
                }
                foreach (XmlNode ND in Verses)
                {
                    XmlNode attri;
                    attri = ND.Attributes.GetNamedItem("osisID");
                    // osisID is split at dots. Example: "Gen.1.1" gives "Gen", "1" and "1";
                    // FBookNames then maps the book name to a number using the "x-osis" ID.
                    split = attri.Value.Split( delimiter);
                    Bnumber = split[0];
                    Bnumber =  FBookNames.GetBookNumberAsString(Bnumber, "x-osis");
                    Cnumber = split[1];
                    VersesNumber = split[2];
                    // InnerText gathers the text of every descendant of the verse element,
                    // including any nested notes.
                    AddAVersesToBible(Bnumber, Cnumber, VersesNumber, ND.InnerText);
                }
            }
            catch (Exception) {hasError = true; }
        }
        /// <summary>
        /// convert a common VPL Bible to Zefania XML
        /// </summary>
        /// <param name="Path2VplFile"></param>
        /// <param name="DS"></param>
        public void CommonVpl2Zef(string Path2VplFile, DataSet DS)
        {
            try
            {
                string ChapterRef,BookRef;
                // Opened with byte-order-mark detection, so files that start with a BOM are
                // decoded accordingly; without a BOM the reader's default UTF-8 is used.
                StreamReader sr = new StreamReader(Path2VplFile,true);
                try
                {
                    string Line,par,Line2,Line3,Line4;
                    StringCollection SC = new StringCollection();
                    DataRow[] dtr;
                    // The parse state is reset here because these fields outlive one call; without
                    // the reset, a second import would inherit the previous file's prefixes or
                    // skip state.
                    IsAalerich = false;
                    IsType6 = false;
                    SkipLine = false;
                    LastReference = "";
                    // 5,000,000 is only the initial capacity; the MemoryStream grows if the
                    // buffered lines need more room.
                    myStream = new MemoryStream(5000000);
                    srl = new StreamWriter(myStream);
                    // DS must contain a table named BUCH with BuchKurz and BuchLang columns and
                    // the book number in its first column. If the table is missing, Buch is null,
                    // the first Select throws and the import stops with hasError set.
                    DataTable Buch = DS.Tables["BUCH"];
                    // This is the only place hasError is cleared, at the start of this converter;
                    // every other method only sets it.
                    hasError = false;
                    while ((Line = sr.ReadLine()) != null)
                    {
                        Line=Line.Trim();
                        if (Line == "") continue;
                        // The <skip> line falls through to the SkipLine test below, so it is
                        // dropped together with everything up to and including </skip>. Skip
                        // blocks do not nest.
                        if (Line.StartsWith("<skip>")) SkipLine = true;
                        if (Line.StartsWith("</skip>"))
                        {
                            SkipLine = false;
                            continue;
                        }
                        if (SkipLine ) continue;

                        // A "*" line is not a verse; the rest of it becomes the prefix for the
                        // following lines. Example: "*Gen 1:" followed by "1 T" gives "Gen 1:  1
                        // T", which the separator step turns into "Gen 1:1 T".
                        if (Line.StartsWith("*"))
                        {
                            LastReference = Line.Substring(1);
                            IsAalerich = true;
                            continue;
                        }
                        // A "#" line sets the chapter part. Example: with LastReference "Gen", the
                        // lines "#1" and then "1 T" give "Gen  1|1 T".
                        if (Line.StartsWith("#"))
                        {
                            LastChaptReference = Line.Substring(1);
                            LastChaptReference = LastChaptReference.Trim(); 
                            IsAalerich = false;
                            IsType6 = true;
                            continue;
                        }

                        // Tag lines are written to the buffer unchanged, in source order between
                        // the verse lines, for CommonAssoZef to attach later; they are not added
                        // as verses.
                        if (Line.StartsWith("<CAPTION>"))
                        {
                            srl.WriteLine(Line);
                            continue;
                        }
                        if (Line.StartsWith("<REMARK>"))
                        {
                            srl.WriteLine(Line);
                            continue;
                        }
                        if (Line.StartsWith("<XREF>"))
                        {
                            srl.WriteLine(Line);
                            continue;
                        }
                        if (Line.StartsWith("<PROLOG>"))
                        {
                            srl.WriteLine(Line);
                            continue;
                        }

                        // The first word of any other line is tested against the dublinCore names,
                        // and a match makes the line metadata. A book abbreviation equal to one of
                        // those names would therefore be read as metadata. A line with no space
                        // makes Substring throw and ends the import.
                        par=Line.Substring( 0,Line.IndexOf(" "));
                        if (Enum.IsDefined(typeof(dublinCore), par))
                        {
                            AddInfoTags(Line);
                            continue;
                        }
                        if (IsAalerich)
                        {
                            Line = LastReference + "  " + Line;
                        }
                        if (IsType6)
                        {
                            Line = LastReference + "  " + LastChaptReference + "|" + Line;
                        }

                        // GetSeparator scans the whole line, verse text included, so the first
                        // ':', ';' or ',' anywhere on the line decides the separator.
                        string Sep = GetSeparator(Line);

                         // When the line has a "|", the bar becomes the separator. Otherwise two
                         // spaces after the separator are closed up. Example: "Gen  1|1 T" with
                         // separator ":" gives "Gen  1:1 T".
                         if(Line.IndexOf("|")>0)//neuestes format
                            Line = Line.Replace("|", Sep);
                        else
                            Line = Line.Replace(Sep + "  ", Sep);

                        Line3 = Line.Substring(Line.IndexOf(Sep) + 1);
                        // A line that holds only a reference, such as "Gen 1:1", gets a
                        // placeholder text. Without it, the space searched for below would not
                        // exist and Substring would get a length of -1.
                        if (StrIsNumber(Line3))
                            Line += " Verszeile ohne Text";
                       
                        int i = Line.IndexOf(Sep);

                        // Worked example for "Gen 1:1 T": the separator at index 5 gives BookRef
                        // "Gen 1". ChapterRef is cut from the separator to the next space, giving
                        // ":1". So Line2 becomes "Gen 1:1" and Line4 becomes "T".
                        BookRef = Line.Substring(0, i);
                        ChapterRef = Line.Substring(i, Line.Length - i-1);
                        i = ChapterRef.IndexOf(" ");
                        ChapterRef = ChapterRef.Substring(0, i);

                        // trim off eventually existing verse text
                        Line2 = BookRef + ChapterRef;
                        // Removes every occurrence of the reference, so the same text repeated
                        // inside the verse is removed as well.
                        Line4 = Line.Replace(Line2, "");
                        Line4 = Line4.Trim();
                        // separate chapter from verse no.

                        i = Line2.IndexOf(Sep);
                        // Example: Line2 "Gen 1:1" gives VersesNumber ":1". Line2 then becomes
                        // "Gen 1", and VersesNumber becomes "1".
                        string VersesNumber = Line2.Substring(i, Line2.Length - i);
                        Line2 = Line2.Replace(VersesNumber, "").Trim();
                        VersesNumber = VersesNumber.Replace(Sep, "").Trim();
                        // separate book name from chapter no.
                        i = Line2.LastIndexOf(" ");
                        // The last space separates the name from the chapter, so book names that
                        // contain spaces stay whole. Example: "1 Mo 3" gives "1 Mo" and "3".
                        string BookName = Line2.Substring(0, i).Trim();
                        string ChapterNumber = Line2.Replace(BookName, "").Trim();


                        LastChapterNumber = ChapterNumber;
                        LastVersesNumber = VersesNumber;

                        // Apostrophes are doubled to fit DataTable.Select filter syntax. The short
                        // name is tried first, then the long name.
                        par = "BuchKurz = '" + BookName.Replace("'", "''") + "'";
                        dtr = Buch.Select(par);
                        if (dtr.Length == 0)
                        {
                            par = "BuchLang = '" + BookName.Replace("'", "''") + "'";
                            dtr = Buch.Select(par);
                        }
                        if (dtr.Length > 0)
                            BookName = dtr[0].ItemArray[0].ToString();
                        else
                            BookName = "-1";

                        LastBookNumber = BookName;
                        Line4 = AddStrong2Gram2(Line4);
                                // The buffer format is book:chapter:verse:text, for example
                                // "1:1:1:T". CommonAssoZef splits these lines at ':' and uses the
                                // first three fields.
                                srl.WriteLine( BookName + ":" + ChapterNumber + ":" + VersesNumber + ":" + Line4);
              
                        this.AddAVersesToBible(BookName, ChapterNumber, VersesNumber, Line4);
                    }
                }
                finally
                {
                    if (sr != null) sr.Dispose();
                }
                // The flush must come before CommonAssoZef, so that all pending lines from the
                // StreamWriter are in myStream. Closing srl afterwards also closes myStream.
                srl.Flush();
                CommonAssoZef(Path2VplFile);
                srl.Close();
            }
            catch (Exception)
            {
                // srl is still null when the first file of this builder cannot be opened.
                if (srl != null) srl.Close();
                hasError = true;
            }
        }

        /// <summary>
        /// add the Dublin Core info tags to the Bible
        /// </summary>
        /// <param name="Iline">Dublin Core tag</param>
        private void AddInfoTags(string Iline)
        {
            // Example: "title My Bible" gives par "title" and specTag " My Bible", so biblename
            // and the title tag both become "My Bible".
            string par = Iline.Substring(0, Iline.IndexOf(" "));
            string specTag = Iline.Substring(par.Length);
            if (par.ToLower() == "title")
                SetAttributeOnXMLBIBLE(attXmlBible.biblename, specTag.Trim());

            // Enum.Parse ignores case here, but the callers check IsDefined first, which is
            // case-sensitive, so only exact member names arrive.
            SetDublinCore( (dublinCore)Enum.Parse(typeof(dublinCore), par.Trim(), true), specTag.Trim());
        }

        private string ReplaceRtfFragments(Match m)
        {
            // The encoding is fetched outside the try, so a missing or unknown EncodingName throws
            // out of Regex.Replace into the catch of AddeSwordStrong2Gram.
            Encoding encoding = Encoding.GetEncoding(EncodingName);
            try
            {
                string value = m.Groups[0].ToString();
                // Example: the fragment \'e4 becomes "e4", Convert.ToByte reads that as 228, and
                // the single byte is decoded in the chosen encoding, giving ä in windows-1252.
                value = value.Replace("\\'", "");
                byte code = Convert.ToByte(value, 16);
                byte[] bytes = { code };
                value = encoding.GetString(bytes);
                return value;
            }
            catch (Exception Ex)
            {
                // On failure, the exception message takes the fragment's place in the verse text.
                return Ex.Message;
            }

        }
        /// <summary>
        /// Turns the RTF-like verse text into XML-style markup in stages. It first decodes bytes
        /// when asked, then pads braces and splits the text into words. Separate passes follow for
        /// Strong groups, italics, red text and superscripts, then a reordering of the &lt;gr&gt;
        /// tags and a final join.
        /// </summary>
        private string AddeSwordStrong2Gram(string inVers, bool rtf2utf8, bool rawrtf)
        {

            bool hasSuperscript = false;
            string outVers="";
            MatchEvaluator me = ReplaceRtfFragments;
            try
            {
                outVers = inVers.Trim();
                if (rtf2utf8)
                    outVers = Regex.Replace(outVers, @"(?<word>\\'[a-f0-9][a-f0-9])", me);

                // With raw set, the result is the trimmed and possibly decoded text with every RTF
                // code left in place.
                if (rawrtf) 
                    return outVers;

                outVers = outVers.Replace("\\f0", "");

                // When the text starts with one of these font-group openers, every occurrence of
                // that opener is removed, not just the first one.
                if (outVers.StartsWith("{\\f5"))
                    outVers = outVers.Replace("{\\f5", "");
                if (outVers.StartsWith("{\\f1"))
                    outVers = outVers.Replace("{\\f1", "");

                // Padding the braces with spaces makes each group opener such as {\cf6, and each
                // }, a word of its own after the split. Example: "{\cf6 word}" becomes " {\cf6
                // word } ".
                outVers = outVers.Replace("{", " {");
                outVers = outVers.Replace("}", " } ");

                string delimStr = " ";
                char[] delimiter = delimStr.ToCharArray();
                string[] split = outVers.Split(delimiter);

                ArrayList PreprocessString = new ArrayList();
                ArrayList ProcessString = new ArrayList();
                bool Concat = false;
                string StrNum="<gr str=\"";

                foreach (string wort in split)
                {
                    if (wort == "") continue;

                    // Words between {\cf11\super and the next } are gathered into one opening <gr
                    // str=…> token, followed at once by a </gr> token. Commas become spaces, the
                    // text is lowercased, and a \cf2 inside the group starts an rmac attribute.
                    if (wort.ToLower()=="{\\cf11\\super")
                    {
                        Concat = true;
                    }
                    else if (wort == "}" & Concat)
                    {
                        Concat = false;
                        StrNum += "\">";
                        StrNum = StrNum.Replace(",", " ");
                        StrNum = StrNum.ToLower().Replace("\\cf2", "\" rmac=\"");

                        PreprocessString.Add(StrNum);
                        StrNum = "<gr str=\"";
                        PreprocessString.Add("</gr>");
                        
                    }
                    else if (Concat)
                    {
                        StrNum = StrNum + wort + " ";
                        StrNum = StrNum.Replace("\"", "'");
                    }

                    else
                        PreprocessString.Add(wort);
                }



                
                Concat = false;
                // Each of the next three passes turns one kind of group opener into a STYLE start
                // tag and the first } after it into </STYLE>. A } outside such a group passes
                // through unchanged.
                foreach (String wort in PreprocessString)
                    if (wort.ToLower().Trim() == "{\\cf15\\i")
                    {
                        Concat = true;
                        ProcessString.Add("<STYLE css=\"color:#808080;font-style:italic\">");
                    }
                    else if (wort.Trim() == "}" & Concat)
                    {
                        Concat = false;
                        ProcessString.Add("</STYLE>");
                    }

                    else
                        ProcessString.Add(wort.Trim());
                PreprocessString.Clear();


                Concat = false;
                foreach (String wort in ProcessString)
                    if (wort.ToLower().Trim() == "{\\cf6")
                    {
                        Concat = true;
                        PreprocessString.Add("<STYLE css=\"color:#ff0000\">");
                    }
                    else if (wort.Trim() == "}" & Concat)
                    {
                        Concat = false;
                        PreprocessString.Add("</STYLE>");
                    }

                    else
                        PreprocessString.Add(wort.Trim());
                ProcessString.Clear();

                Concat = false;
                foreach (String wort in PreprocessString)
                    if (wort.ToLower().Trim() == "{\\cf2\\super")
                    {
                        // Records that at least one superscript group was seen; the final step
                        // uses this to convert any leftover braces.
                        hasSuperscript = true;
                        Concat = true;
                        ProcessString.Add("<STYLE ID=\"user:var\" css=\"color:#00CC33;font-size:8pt;vertical-align:super\">"); 
                    }
                    else if (wort.Trim() == "}" & Concat)
                    {
                        Concat = false;
                        ProcessString.Add("</STYLE>");
                    }

                    else
                        ProcessString.Add(wort.Trim());
                PreprocessString.Clear();
                // After this copy, PreprocessString holds the finished token list that the
                // reordering loop works on.
                PreprocessString.AddRange(ProcessString);



                string strTmp,nextStr,previousStr = "";


                // Each <gr token is moved in front of the word before it, so that word ends up
                // between <gr …> and </gr>. Example: the tokens W, <gr…>, </gr> become <gr…>, W,
                // </gr>.
                for (int a = 0; a < PreprocessString.Count; a++)
                {
                    strTmp = PreprocessString[a].ToString();
                    if (a > 0 & strTmp.StartsWith("<gr"))
                    {
                        previousStr = PreprocessString[a - 1].ToString();
                        nextStr = PreprocessString[a + 1].ToString();
                        if (previousStr.IndexOf("</STYLE") == -1)
                        {
                            PreprocessString[a - 1] = strTmp;
                            PreprocessString[a] = previousStr;
                        }
                        else
                        {
                            // When a style closes just before the tag, the four tokens T,
                            // </STYLE>, <gr…>, </gr> are rearranged to <gr…>, T, </gr>, </STYLE>,
                            // which keeps the tagged word inside the style. This step is skipped
                            // when the token before T is also a style end.
                            string ThirdStr = PreprocessString[a - 2].ToString();
                            if (ThirdStr.IndexOf("</STYLE") == -1 && a > 0 & a + 1 < PreprocessString.Count)
                            {
                                PreprocessString[a - 1] = strTmp;
                                PreprocessString[a] = previousStr;
                                PreprocessString[a - 2] = strTmp;
                                PreprocessString[a - 1] = ThirdStr;

                                PreprocessString[a + 1] = PreprocessString[a];
                                PreprocessString[a] = nextStr;
                            }
                        }

                    }
                }
                outVers = "";
                string work;
                // Plain words get one trailing space. Tokens that contain '>' are joined without
                // one, so tags sit directly against their neighbours.
                foreach (String wort in PreprocessString)
                {
                    work = wort;
                    if (work.IndexOf(">") == -1) //Trennzeichen nur setzen wenn Style nicht im Wort
                        work = work.Trim() + " ";
                    outVers += work;
                }

                if (outVers.IndexOf("[") > -1)
                {
                    outVers = outVers.Replace("[", "\" il=\"");
                    outVers = outVers.Replace("]", "");
                }
                // A space is put before each ( only when no " (" exists anywhere in the text, so a
                // single spaced parenthesis stops all insertions.
                if (outVers.IndexOf("(") > -1 && outVers.IndexOf(" (") == -1)
                    outVers = outVers.Replace("(", " (");

                outVers = outVers.Trim();
                // Only one trailing } is removed.
                if (outVers.EndsWith("}"))
                    outVers = outVers.Remove(outVers.Length - 1, 1);
                if (hasSuperscript)
                {
                    // When superscripts were seen, the remaining } become </STYLE> and the
                    // remaining {\cf2 openers become the superscript STYLE tag.
                    outVers = outVers.Replace("}", "</STYLE>");
                    outVers = outVers.Replace("{\\cf2", "<STYLE ID=\"user:var\" css=\"color:#00CC33;font-size:8pt;vertical-align:super\">");
                }

               
                return outVers;
            }
            
            
            catch (Exception) { return "STRONGERROR " + inVers; }
        }

        /// <summary>
        /// Converts VPL inline markup. &lt;f2&gt;…&lt;/f2&gt; holds Strong numbers for the word
        /// before it and becomes &lt;gr str="…"&gt;word&lt;/gr&gt;. &lt;f7&gt;…&lt;/f7&gt; becomes
        /// a study-note DIV, and its marker tokens are dropped at the end.
        /// </summary>
        private string AddStrong2Gram2(string inVers)
        {
            string VersHelp = "";
            string Aline;
            bool Concat = false;
            string StrNum="";
            string prevStr="";
            int i = 0, pI = 0;
            ArrayList AL = new ArrayList();
            ArrayList AL2 = new ArrayList();
            // A Strong tag at the very start has no word before it, so it is moved to the first
            // space in the rest of the text. Example: "<f2>1</f2>word rest" becomes
            // "word<f2>1</f2> rest".
            if (inVers.StartsWith("<f2>"))
            {
                int ii = inVers.IndexOf("</f2>");
                Aline = inVers.Substring(0, ii + 5);
                inVers = inVers.Substring(Aline.Length);
               
                inVers = inVers.Insert(inVers.IndexOf(" "), Aline);
            }

            // Splitting at spaces, < and > turns the tags into bare tokens such as f2 and /f2, and
            // every token kept gets one trailing space.
            string delimStr = " <>";
            char[] delimiter = delimStr.ToCharArray();
            try
            {
                string[] split = inVers.Split(delimiter);

                foreach (string wort in split)
                    if (wort!="")
                        AL.Add(wort + " ");

                for (int a = 0; a <= AL.Count - 1; a++)
                {
                    i = a;
                    Aline = AL[i].ToString();

                    // Any token containing f2 is dropped here, and the exact f2 and /f2 tokens are
                    // replaced by <gr str=" and </gr>. f7 tokens are kept and also produce the
                    // note tags.
                    if (Aline.IndexOf("f2") == -1 && Aline.IndexOf("/f2") == -1)
                        AL2.Add(Aline);
                    if (Aline.Trim() == "f2") AL2.Add( "<gr str=\"");
                    if (Aline.Trim() == "/f2") AL2.Add("</gr>");
                    if (Aline.Trim() == "f7") AL2.Add("<DIV><NOTE type=\"x-studynote\">");
                    if (Aline.Trim() == "/f7") AL2.Add("</NOTE></DIV>");
                }
                AL.Clear();

                for (int a = 0; a <= AL2.Count - 1; a++)
                {
                    i = a;
                    Aline = AL2[i].ToString();
                    // In the second pass, a <gr opener makes the previous token the tagged word.
                    // While a group is being collected, only all-digit tokens are added to the
                    // number list, and the other tokens inside the group are left out.
                    if (Aline.IndexOf("<gr str=") != -1)
                    {
                        prevStr = AL2[i - 1].ToString();
                        pI = i - 1;
                        StrNum = Aline;
                        Concat = true;
                    }

                    if (Concat & StrIsNumber(Aline.Trim()))
                    {

                        StrNum = StrNum + " "+ Aline;
                        StrNum = StrNum.Trim();
                    }
                    if (Aline.IndexOf("</gr>") != -1)
                    {
                        Concat = false;
                        // Example: the tokens "word ", <gr str=", "1234 " and </gr> build <gr
                        // str="1234">word </gr>. The Replace removes the space that the first
                        // number left after str=".
                        StrNum = StrNum + "\">" + prevStr + Aline;
                        StrNum = StrNum.Replace("<gr str=\" ", "<gr str=\"");
                        AL.Add(StrNum);
                        StrNum = "";

                    }
                    
                    if (!Concat & Aline.IndexOf("</gr>") == -1) AL.Add(Aline);

                }

                for (int a = 0; a <= AL.Count - 1; a++)
                {
                    i=a;
                    Aline = AL[i].ToString();
                    // In the third pass, the token before each finished <gr entry is the word
                    // already copied into it, so that token is marked "#" and skipped when
                    // joining.
                    if (Aline.IndexOf("<gr str=") != -1) AL[i - 1] = "#";

                }


                foreach (string w in AL)
                    if (w != "#" && w.IndexOf("f7") == -1) VersHelp += w;

                return VersHelp;
            }
            catch (Exception) { return "STRONGERROR " + inVers; }
        }
        /// <summary>
        /// Returns true for an empty string. Char.IsDigit also accepts non-ASCII decimal digits.
        /// </summary>
        private bool StrIsNumber(string str)
       {

           foreach(char ch in str)
                    if (!Char.IsDigit(ch))
                        return false;
           return true;

    }

        /// <summary>
        /// get the separator and is used in VPL Bibles
        /// </summary>
        /// <param name="vers"></param>
        /// <returns></returns>
        private string GetSeparator(string vers)
        {
            // Scans left to right and returns the first ':', ';' or ','; if none is found it
            // returns ":". Example: "Ps 23;1 T" gives ";".
            string sep=":";

            foreach (char ch in vers)
            {
                if (ch == ':')
                {
                   sep=":";
                   return sep;
                }
                 if (ch == ';')
                    {
                        sep=";";
                        return sep;
                    }
                    if (ch == ',')
                    {
                        sep=",";
                        return sep;
                    }
             }

            
           return sep;
        }
        /// <summary>
        /// add Asso data to the VPL Bible
        /// </summary>
        /// <param name="Path2VplFile"></param>
        public void CommonAssoZef(string Path2VplFile)
        {
            // Must run after CommonVpl2Zef has filled and flushed myStream, and before srl is
            // closed, because closing the writer closes the stream. Each line it reads is either a
            // buffered verse line in the form book:chapter:verse:text or a raw tag line.
            try
            {
                myStream.Seek(0, SeekOrigin.Begin);
                // The reader's default UTF-8 matches the StreamWriter's default, so the text read
                // back is the text that was written.
                StreamReader sr = new StreamReader(myStream);
                string Line;
                ArrayList AL = new ArrayList();
                string[] split;
                // Pending holds the line a tag block read ahead but did not consume. The loop
                // takes it before reading further, so that line is processed normally next.
                string Bn,Chapter,VersesNumber,intLine,Pending = null;
                char[] delimiter = ":".ToCharArray();
                while ((Line = Pending ?? sr.ReadLine()) != null)
                {
                    Pending = null;
                    Line=Line.Trim();
                    if (Line == "") continue;
                    // The buffer holds no skip markers, but SkipLine carries over from
                    // CommonVpl2Zef. An unclosed <skip> there leaves it true, and every buffered
                    // line is then ignored here.
                    if (Line.StartsWith("<skip>")) SkipLine = true;
                    if (Line.StartsWith("</skip>"))
                    {
                        SkipLine = false;
                        continue;
                    }
                    if (SkipLine ) continue;
                    // Only verse lines become LastLine; tag lines never overwrite it.
                    if (!Line.StartsWith("<CAPTION>") & !Line.StartsWith("<REMARK>") & !Line.StartsWith("<XREF>")  & !Line.StartsWith("<PROLOG>"))
                        LastLine = Line;


                    // Example buffer: "<CAPTION>H</CAPTION>" followed by "1:1:1:T" puts a CAPTION
                    // with vref 1 before verse 1 of book 1, chapter 1.
                    if (Line.StartsWith("<CAPTION>"))
                    {
                        AL.Add(Line);

                        do// get possible more tags
                        {
                           // Reads on while tag lines of the same kind follow, so they all get the
                           // same verse; the end of the buffer ends the block like an empty line.
                           intLine= sr.ReadLine() ?? "";
                           if (intLine.IndexOf("<CAPTION>") > -1)
                               AL.Add(intLine);
                        } while (intLine.IndexOf("<CAPTION>") >-1);
                        Pending = intLine;


                        // The first non-caption line after the captions is the verse they go with;
                        // it is read again as the next line, so it becomes LastLine too.
                        split = intLine.Split(delimiter);
                        // The following line must have more than three colon-separated fields.
                        // When the captions are followed by some other tag line, or the buffer
                        // ends, they are not attached.
                        if (split.Length > 3)
                        {
                            Bn = split[0];
                            Chapter = split[1];
                            VersesNumber = split[2];
                            foreach (string ch in AL)
                                this.AddAElement2Chapter(Bn, Chapter, VersesNumber, ch, childChapter.CAPTION);
                        }
                        // AL is cleared after each block so the next block starts empty.
                        AL.Clear();
                        continue;
                    }

                    // Example: "1:1:1:T" followed by "<REMARK>R</REMARK>" puts a REMARK with vref
                    // 1 after verse 1; several remarks in a row all go to that same verse.
                    if (Line.StartsWith("<REMARK>"))
                    {
                        AL.Add(Line);

                        do// get possible more tags
                        {
                            intLine = sr.ReadLine() ?? "";
                            if (intLine.IndexOf("<REMARK>") > -1)
                                AL.Add(intLine);
                        } while (intLine.IndexOf("<REMARK>") > -1);
                        Pending = intLine;


                        // REMARK and XREF take their reference from LastLine, so they attach to
                        // the verse before the block rather than the one after it.
                        split = LastLine.Split(delimiter);
                        if (split.Length > 3)
                        {
                            Bn = split[0];
                            Chapter = split[1];
                            VersesNumber = split[2];
                             foreach (string ch in AL)
                                this.AddAElement2Chapter(Bn, Chapter, VersesNumber, ch, childChapter.REMARK);
                        }
                        AL.Clear();
                        continue;
                    }
                    if (Line.StartsWith("<XREF>"))
                    {
                        AL.Add(Line);

                        do// get possible more tags
                        {
                            intLine = sr.ReadLine() ?? "";
                            if (intLine.IndexOf("<XREF>") > -1)
                                AL.Add(intLine);
                        } while (intLine.IndexOf("<XREF>") > -1);
                        Pending = intLine;


                        // As with REMARK, XREF lines attach after the verse held in LastLine.
                        split = LastLine.Split(delimiter);
                        if (split.Length > 3)
                        {
                            Bn = split[0];
                            Chapter = split[1];
                            VersesNumber = split[2];
                            foreach (string ch in AL)
                                this.AddAElement2Chapter(Bn, Chapter, VersesNumber, ch, childChapter.XREF);
                        }
                        AL.Clear();
                        continue;
                    }
                    if (Line.StartsWith("<PROLOG>"))
                    {
                        AL.Add(Line);

                        do// get possible more tags
                        {
                            intLine = sr.ReadLine() ?? "";
                            if (intLine.IndexOf("<PROLOG>") > -1)
                                AL.Add(intLine);
                        } while (intLine.IndexOf("<PROLOG>") > -1);
                        Pending = intLine;

                        // Like captions, prologs go with the first verse line after them.
                        split = intLine.Split(delimiter);
                        if (split.Length > 3)
                        {
                            Bn = split[0];
                            Chapter = split[1];
                            VersesNumber = split[2];
                            foreach (string ch in AL)
                                this.AddAElement2Chapter(Bn, Chapter, VersesNumber, ch, childChapter.PROLOG);
                        }

                        AL.Clear();
                        continue;
                    }




                }

            }
            catch (Exception)
            {
                hasError = true;
            }
        }

        /// <summary>
        /// count the verses in a Zefania Bible
        /// </summary>
        /// <returns>Versecount</returns>
        public int CountVerses()
        {
            // Counts VERS elements at any depth, across all books.
            XmlNodeList Verses = FXmlBible.DocumentElement.SelectNodes("descendant::VERS");
            if (Verses != null)
                return Verses.Count;
            else
                return 0;
        }
        /// <summary>
        /// add an element to a chapter
        /// </summary>
        /// <param name="BN">BookNumber</param>
        /// <param name="CN">ChapterNumber</param>
        /// <param name="VN">VersesNumber</param>
        /// <param name="Line">content</param>
        /// <param name="Element">childchap</param>
        private void AddAElement2Chapter(string BN, string CN, string VN, string Line, childChapter Element)
        {
            try
            {
                // Example: with Element CAPTION, the Line "<CAPTION>Heading</CAPTION>" leaves
                // "Heading". Entities are converted next, and every </b> is removed.
                Line = Line.Replace("<" + Element.ToString() + ">", "").Trim();
                Line = Line.Replace("</" + Element.ToString() + ">", "").Trim();
                Line = HtmlEntitiesToChar(Line); 
                Line = Line.Replace("</b>", "");
                // Whether an element of this kind with the same vref already exists in the chapter
                // decides the branch. The first one is built fresh, and later ones are clones of
                // it with new text.
                XmlNode  AktElement = FXmlBible.SelectSingleNode("descendant::BIBLEBOOK[@bnumber='" + BN + "']" + "/CHAPTER[@cnumber='" + CN + "']/" + Element.ToString() + "[@vref='" + VN + "']");
                if (AktElement == null)
                {
                    AktElement = FXmlBible.CreateNode(XmlNodeType.Element, Element.ToString(), "");

                    XmlNode vnAtt = FXmlBible.CreateAttribute("vref");
                    vnAtt.Value = VN;
                    AktElement.Attributes.SetNamedItem(vnAtt);

                    AktElement.InnerText = Line;
                    XmlNode Vers = FXmlBible.SelectSingleNode("descendant::BIBLEBOOK[@bnumber='" + BN + "']" + "/CHAPTER[@cnumber='" + CN + "']/VERS[@vnumber='" + VN + "']");

                    XmlNode cpt = FXmlBible.SelectSingleNode("descendant::BIBLEBOOK[@bnumber='" + BN + "']" + "/CHAPTER[@cnumber='" + CN + "']");
                    // When the verse is missing, the new element is never inserted, so the heading
                    // or note is lost without an error.
                    if (Vers != null)
                    {
                        // CAPTION and PROLOG go directly before the verse, and REMARK and XREF
                        // directly after it. Each repeated REMARK or XREF therefore lands right
                        // after the verse, ahead of the earlier ones.
                        if (Element.ToString() == "CAPTION") cpt.InsertBefore(AktElement, Vers);
                        if (Element.ToString() == "PROLOG") cpt.InsertBefore(AktElement, Vers);
                        if (Element.ToString() == "REMARK") cpt.InsertAfter(AktElement, Vers);
                        if (Element.ToString() == "XREF") cpt.InsertAfter(AktElement, Vers);
                    }
                }
                else
                {
                    // Clone copies the vref attribute, so each extra entry becomes another sibling
                    // and nothing is replaced.
                    XmlNode akt = AktElement.Clone();
                    akt.InnerText = Line;
                    XmlNode Vers = FXmlBible.SelectSingleNode("descendant::BIBLEBOOK[@bnumber='" + BN + "']" + "/CHAPTER[@cnumber='" + CN + "']/VERS[@vnumber='" + VN + "']");
                    XmlNode cpt = FXmlBible.SelectSingleNode("descendant::BIBLEBOOK[@bnumber='" + BN + "']" + "/CHAPTER[@cnumber='" + CN + "']");
                    if (Vers != null)
                    {
                        if (Element.ToString() == "CAPTION") cpt.InsertBefore(akt, Vers);
                        if (Element.ToString() == "PROLOG") cpt.InsertBefore(akt, Vers);
                        if (Element.ToString() == "REMARK") cpt.InsertAfter(akt, Vers);
                        if (Element.ToString() == "XREF") cpt.InsertAfter(akt, Vers);
                    }

                }

            }
            catch (Exception) { }
        }

        /// <summary>
        /// replace HTML Entities with UTF-8
        /// </summary>
        /// <param name="vers"></param>
        /// <returns></returns>
        private string HtmlEntitiesToChar(string vers)
        {
            try
            {

                // Only the named entities listed here are converted; any other entity stays in the
                // text unchanged.
                vers = vers.Replace("&auml;", "ä");
                vers = vers.Replace("&Auml;", "Ä");
                vers = vers.Replace("&ouml;", "ö");
                vers = vers.Replace("&Ouml;", "Ö");
                vers = vers.Replace("&uuml;", "ü");
                vers = vers.Replace("&Uuml;", "Ü");
                vers = vers.Replace("&szlig;", "ß");
                vers = vers.Replace("&raquo;", "»");
                vers = vers.Replace("&laquo;", "«");
                vers = vers.Replace("<ol><li>", "");
                // <i>…</i> become the same grey italic STYLE that AddeSwordStrong2Gram produces.
                vers = vers.Replace("<i>", "<STYLE css=\"color:#808080;font-style:italic\">");
                vers = vers.Replace("</i>", "</STYLE>");
                vers = vers.Replace("&quot;", "\"");
                vers = vers.Replace("&lsquo;", "'");
                vers = vers.Replace("&euml;", "ë");
                
                return vers;

            }
            catch (Exception Ex)
            {
                hasError = true;
                return Ex.Message;
            }
        }


        #region Gute Nachricht Bibel

        private string GetStudyNote(string index, string dire)
        {
            try
            {

                // The note file path is built with backslash separators. Example: index "12" gives
                // dire\swv\12.htm.
                string directory = dire +  @"\swv\" + index + ".htm";
                

                bool DoIt=false;

                string strLine = "";
                using (StreamReader sr = new StreamReader(directory))
                {
                    string Line;
                    // Reads until the heading line with class U_SWV and takes the line after it as
                    // the note; if that heading is missing, the note is empty.
                    while ((Line = sr.ReadLine()) != null)
                        if (Line.IndexOf("<h2 class=\"U_SWV\">") != -1)
                            DoIt = true;
                        else if (DoIt)
                        {
                            strLine = Line;
                            break;
                        }
                }

                // The regex strips every tag, and the Replace after it removes any </a> that is
                // left.
                strLine = System.Text.RegularExpressions.Regex.Replace(strLine, @"<.[^>]*>", "");
                strLine = strLine.Replace("</a>","");
                return " <DIV> <NOTE type=\"x-studynote\">" + strLine + "</NOTE> </DIV> ";
               
            }
            catch (Exception Ex)
            {
                hasError = true;
                // On failure, such as a missing note file, the exception message is returned and
                // ends up inside the verse text.
                return Ex.Message;
            }
        }
        private string ReplaceSWV(Match m)
        {
            try
            {
                // Example: a match "…openSVW(12)…*</a>" gives index "12", the text between
                // "openSVW(" and the next ")".
                string strHelp = m.ToString();
                strHelp = strHelp.Substring(strHelp.IndexOf("openSVW("));
                strHelp = strHelp.Replace("openSVW(", "");
                strHelp = strHelp.Substring(0, strHelp.IndexOf(")"));

                string StudyNote= GetStudyNote(strHelp,DirGNB);


                return StudyNote;



            }
            catch (Exception Ex)
            {
                hasError = true;
                return Ex.Message;
            }

        }
        /// <summary>
        /// Sets fixed root attributes and Dublin Core values for this source; biblename and title
        /// get the same string.
        /// </summary>
        private void AufbruchAddInfos()
        {
            try
            {
                SetAttributeOnXMLBIBLE( attXmlBible.biblename, "Gute Nachricht Bibel SC");
                SetAttributeOnXMLBIBLE( attXmlBible.revision , "2");
                SetAttributeOnXMLBIBLE( attXmlBible.status   , "v" );
                SetAttributeOnXMLBIBLE( attXmlBible.type     , "x-bible" );
                SetAttributeOnXMLBIBLE( attXmlBible.version  , "2.0.0.0");

                SetDublinCore(dublinCore.title       , "Gute Nachricht Bibel SC");
                SetDublinCore(dublinCore.identifier  , "GNBAUFB");
                SetDublinCore(dublinCore.language    , "GER");
                SetDublinCore(dublinCore.publisher   , "nobody");
                SetDublinCore(dublinCore.source , "Aufbruch ins Leben Gute Nachricht Bibel - SmartCard ISBN-3-438-01834-9");
                SetDublinCore(dublinCore.contributors, "Deutsche Bibelgesellschaft");
                SetDublinCore(dublinCore.coverage, "Lese täglich in der Bibel!");
                SetDublinCore(dublinCore.rights, " © 2000 Deutsche Bibelgesellschaft, Stuttgart");
                SetDublinCore(dublinCore.description, "Gute Nachricht Bibel, Revidierte Fassung 1997 der Bibel im heutigem Deutsch Durchgesehene Ausgabe in neuer Rechtschreibung");
                SetDublinCore(dublinCore.creator     , "http://www.bibletools.example/mediawiki-1.4.6/index.php/Hauptseite");
            }
            catch (Exception) { hasError = true; }
        }

        /// <summary>
        /// Imports one HTML file per chapter from the at and nt subdirectories. For each file it
        /// collects the heading and verse lines; captions wait in ALChapter until the next verse,
        /// and each verse is added together with its range and letter attributes.
        /// </summary>
        public void AufbruchInsLebenToZef(string Dir)
        {
            // Set before parsing because ReplaceSWV reads DirGNB while Regex.Replace runs.
            DirGNB = Dir;
            ArrayList AL = new ArrayList();
            ArrayList AL1 = new ArrayList();
            ArrayList AL2 = new ArrayList();
            ArrayList ALChapter = new ArrayList();
            MatchEvaluator me = ReplaceSWV;
            try
            {
                AufbruchAddInfos();


                string delimStr2 = "@";
                char[] delimiter2 = delimStr2.ToCharArray();


                // Files are processed in the order Directory.GetFiles returns them, which is not
                // guaranteed to be sorted, and books and chapters are appended to the XML in that
                // order.
                string[] AT = Directory.GetFiles(Path.Combine(Dir, "at"), "*.htm");
                string[] NT = Directory.GetFiles(Path.Combine(Dir, "nt"), "*.htm");

                foreach(string st in AT)
                    AL2.Add(st);

                foreach (string st in NT)
                    AL2.Add(st);

       
                foreach (string ST in AL2)
                {
                    AL.Clear();
                    string fileName = Path.GetFileNameWithoutExtension(ST);
                    string delimStr = "BK";
                    char[] delimiter = delimStr.ToCharArray();
                    // Split with a char array splits at every B and at every K, not at the pair.
                    // Example: "aB045K002" gives "a", "045" and "002", so split[1] is the book and
                    // split[2] the chapter.
                    string[] split = fileName.Split(delimiter);
                    #region Book Anpassung

                    string BookNumber = split[1];

                    // Up to two leading zeros are removed. Example: "045" gives "45", "005" gives
                    // "5", and "100" stays as it is.
                    if (BookNumber.StartsWith("00"))
                        BookNumber=BookNumber.Remove(0, 2);

                    if (BookNumber.StartsWith("0"))
                        BookNumber = BookNumber.Remove(0, 1);


                    // A book part that is not numeric makes Convert.ToInt16 throw, which ends the
                    // whole import with hasError set.
                    int bn = Convert.ToInt16(BookNumber);
                    //bei Gute Nachricht Bibel
                    if (bn > 50)
                    {
                        // Numbers above 50 move down by 11, so 51 gives 40 and 77 gives 66.
                        // Numbers 40 to 50 are remapped by the table below, for example 45 gives
                        // 68. Numbers below 40 stay unchanged.
                        bn -= 11;
                        BookNumber = bn.ToString();
                    }
                    else
                        switch (BookNumber) 
                            {
                                case "40": BookNumber = "69"; break;
                                case "41": BookNumber = "67"; break;
                                case "42": BookNumber = "75"; break;
                                case "43": BookNumber = "72"; break;
                                case "44": BookNumber = "73"; break;
                                case "45": BookNumber = "68"; break;
                                case "46": BookNumber = "70"; break;
                                case "47": BookNumber = "71"; break;
                                case "48": BookNumber = "79"; break;
                                case "49": BookNumber = "74"; break;
                                case "50": BookNumber = "76"; break;
                            }

                    #endregion
                    string ChapterNumber = split[2];
                    if (ChapterNumber.StartsWith("00"))
                        ChapterNumber=ChapterNumber.Remove(0, 2);

                    if (ChapterNumber.StartsWith("0"))
                        ChapterNumber = ChapterNumber.Remove(0, 1);

                    StreamReader SR = new StreamReader(ST);
                    string aLine;
                    while ((aLine = SR.ReadLine()) != null)
                    {
                        aLine=aLine.Trim();
                        // Both heading levels become <CAPTION> lines. The greedy <a.*</a> pattern
                        // removes everything from the first <a to the last </a> on the line.
                        if (aLine.IndexOf("<h1 class=\"HL_1\">") != -1)
                        {
                            if (aLine.StartsWith(">" ))
                                aLine = aLine.Substring(1);
                            aLine = aLine.Replace("<h1 class=\"HL_1\">", "<CAPTION>");
                            aLine = aLine.Replace("</h1>", "</CAPTION>");
                            aLine = System.Text.RegularExpressions.Regex.Replace(aLine, @"<a.*</a>", "");
                            AL.Add(aLine.Trim());
                        }
                        else if (aLine.IndexOf("<h2 class=\"HL_2\">") != -1)
                        {
                            aLine = aLine.Trim();
                            if (aLine.StartsWith(">"))
                                 aLine = aLine.Substring(1);
                            aLine = aLine.Replace("<h2 class=\"HL_2\">", "<CAPTION>");
                            aLine = aLine.Replace("</h2>", "</CAPTION>");
                            aLine = System.Text.RegularExpressions.Regex.Replace(aLine, @"<a.*</a>", "");
                            AL.Add(aLine.Trim());
                        }

                        else if (aLine.IndexOf("<a name=\"V") != -1)
                            AL.Add(aLine);
                    }
                    SR.Close();

                    int chapterCount = 1;
                    string VersText = "";
                    string aKey="0",zKey="-1",sKey="-1";
                    
                    // ALChapter is not cleared between files, so captions at the end of one file
                    // attach to the first verse of the next file.
                    foreach (string fHelp in AL)
                    {
                     
                        if (fHelp.StartsWith("<PROLOG>"))
                            ALChapter.Add(fHelp);
                        else if (fHelp.StartsWith("<CAPTION>"))
                            ALChapter.Add(fHelp);
                        else
                        {
                            aKey="0";zKey="-1";sKey="-1";
                            VersText = fHelp.Trim();
                            // The anchor is separated from the text at </span>. Example: <a
                            // name="V12"><span>12</span>T</a> gives key "12" and text "T</a>".
                            // Only the text up to a second </span> is kept.
                            VersText = VersText.Replace("</span>", "@");
                            string[] split1 = VersText.Split(delimiter2);
                            aKey = split1[0];
                            aKey = aKey.Substring(aKey.IndexOf("V")+1);
                            aKey = aKey.Substring(0, aKey.IndexOf("\""));
                            VersText = split1[1];
                            // A range such as "12-13" keeps its label in the text as "(12-13) ",
                            // stores 12 as the verse number and 13 as enumber.
                            if (aKey.IndexOf("-") != -1)
                            {
                                VersText = "(" + aKey + ") " + VersText;
                                zKey = aKey.Substring(aKey.IndexOf("-") + 1).Trim();
                                aKey = aKey.Substring(0, aKey.IndexOf("-")).Trim();
                            }

                            // A closing </a> at the end of the text is removed.
                            if (VersText.EndsWith("</a>"))
                                VersText = VersText.Remove(VersText.LastIndexOf("</a>"), 4);
                            // A trailing letter becomes aix. Example: "12a" gives verse "12" and
                            // aix "a".
                            if (!StrIsNumber(aKey))
                            {
                                sKey = aKey[aKey.Length - 1].ToString();
                                aKey = aKey.Substring(0, aKey.Length - 1);
                            }

                            VersText = VersText.Replace(">*", "*");
                            // Study-note links that end in * are replaced by the note text through
                            // ReplaceSWV. The > before * is removed first so that the pattern's
                            // [^>]* part can reach the *.
                            VersText = System.Text.RegularExpressions.Regex.Replace(VersText, @"(?<swv><a class=[^>]*\*</a>)", me);
                            VersText = HtmlEntitiesToChar(VersText);
                              
                            // In book 24, chapter 43, entries with the keys "42,1" and "42,2" are
                            // skipped and not imported.
                            if (BookNumber == "24" & ChapterNumber == "43")
                            {
                               if(aKey == "42,1") continue;
                               if(aKey == "42,2") continue;
                            }


                            // Key "0" is stored as verse 1 with aix "a", so text before verse 1
                            // does not create a verse 0.
                            if (aKey == "0")
                            {
                                aKey="1";
                                sKey = "a";
                            }


                            
                            // AddEnumberAiX must come after AddAVersesToBible because it only
                            // updates a verse that already exists.
                            AddAVersesToBible(BookNumber, ChapterNumber, aKey, VersText);
                            AddEnumberAiX(BookNumber, ChapterNumber, aKey, zKey, sKey);
                            // Captions collected since the previous verse are placed before this
                            // verse, and the list is then emptied.
                            if (ALChapter.Count > 0)
                            {
                                foreach (string fHelp2 in ALChapter)
                                {
                                    if (fHelp2.StartsWith("<CAPTION>"))
                                        AddAElement2Chapter(BookNumber, ChapterNumber, aKey, fHelp2, childChapter.CAPTION);
                                    if (fHelp2.StartsWith("<PROLOG>"))
                                        AddAElement2Chapter(BookNumber, ChapterNumber, aKey, fHelp2, childChapter.PROLOG);
                                }

                                ALChapter.Clear();
                            }
                            
                            chapterCount++;
                        }
                    }
                }
            }
            catch (Exception)
            {
                hasError = true;
            }

        }



 #endregion

        #region EinheitsÜbersetzung

        /// <summary>
        /// Reloads the names file on every call. The first BUCH whose BuchKurz is a prefix of name
        /// wins, so entry order matters when one short name starts another. No match gives "-1",
        /// and a failure returns the exception message.
        /// </summary>
        private string GetBN(string name, string PathToNames)
         {
         XmlDocument BNames = new XmlDocument();
         try
         {
             BNames.Load(PathToNames);
               XmlNodeList Buch = BNames.SelectNodes("descendant::BUCH");
                foreach (XmlNode Bk in Buch)
                {
                    XmlNode BKKurz = Bk.SelectSingleNode("descendant::BuchKurz");
                    if (name.StartsWith(BKKurz.InnerText))
                    {
                        XmlNode BKNum = Bk.SelectSingleNode("descendant::Buchnummer");
                        return BKNum.InnerText;
                    }
                }
            return "-1";
         }
         catch (Exception Ex)
         {
             hasError = true;
             return Ex.Message;
         }
        }

        /// <summary>
        /// Works in two phases. First each .htm file is rewritten as a .htmx file with one element
        /// per line; then the .htmx files are sorted by book and chapter and parsed the same way as
        /// in SC_EUEToZef.
        /// </summary>
        public void AT_EUEToZef(string Dir,string PathToNames)
        {
            ArrayList AL = new ArrayList();
            ArrayList AL1 = new ArrayList();
            ArrayList AL2 = new ArrayList();
            ArrayList ALChapter = new ArrayList();
            SortedList SL = new SortedList();
            EventArgs e = new EventArgs();
            try
            {
                EUEAddInfos2();

                // Old .htmx files are deleted first so that earlier output is not imported again.
                string[] AT = Directory.GetFiles(Dir, "*.htmx");
                foreach (string s in AT)
                    File.Delete(s);

                AT = Directory.GetFiles(Dir, "*.htm");
                foreach (string s in AT)
                {
                    StreamReader sR = new StreamReader(s);
                    string Line, Line2 = "";
                    try
                    {
                        // All lines are joined without separators, and newlines are then inserted
                        // before the structural tags. h4 headings become <p><b>…</b></p>, so the
                        // parser below treats them as captions.
                        while ((Line = sR.ReadLine()) != null)
                            Line2 += Line;
                        Line2 = Line2.Replace("<h3>", "\n<h3>");
                        Line2 = Line2.Replace("</a></h3>", "</a></h3>\n");
                        Line2 = Line2.Replace("</h4><div>", "</h4>\n<div>");
                        Line2 = Line2.Replace("<div><a name=", "\n<div><a name=");
                        Line2 = Line2.Replace("<h4>", "\n<p><b>");
                        Line2 = Line2.Replace("</h4>", "</b></p>\n");
                        Line2 = Line2.Replace("<a href=", "\n<a href=");
                        Line2 = Line2.Replace("</body>", "");
                        // s + "x" turns name.htm into name.htmx in the same directory.
                        StreamWriter SW = File.CreateText(s + "x");
                        if (OnMessage != null)
                            OnMessage(this, e, "Transform: " + Path.GetFileName(s));
                        SW.Write(Line2);
                        SW.Close();
                    }
                    finally
                    {
                        if (sR != null) sR.Dispose();
                    }
                }
                AT = Directory.GetFiles(Dir, "*.htmx");
                foreach (string s in AT)
                    AL2.Add(s);

                string BN = "-1";
                string CHAPN = "0";
                string VERSN = "0";
                string enumber = "-1";
                string aixL = "-1";
                int hLen = 0;

                foreach (string ST in AL2)
                {
                    string fileName = Path.GetFileNameWithoutExtension(ST);

                    #region Book Anpassung
                    // The file name is a book code followed by a 3-digit chapter. Example:
                    // "gen001" gives code "gen" and chapter "001".
                    BN = fileName.Substring(0, fileName.Length - 3);
                    BN = BN.ToLower();
                    BN = GetBN(BN, PathToNames);
                    #endregion
                    CHAPN = fileName.Substring(fileName.Length - 3);
                    if (ST.IndexOf("este000.htmx") != -1)
                        continue;
                    else if (ST.IndexOf("test.HTM") != -1)
                        continue;

                    hLen++;
                    // The book number and the 3-digit chapter are joined as text and parsed as a
                    // number, so numeric order means book first, then chapter. Example: book 1,
                    // chapter 001 gives 1001, and book 12, chapter 003 gives 12003. A duplicate
                    // key or a non-numeric book value throws and ends the import.
                    string sortKey = BN + CHAPN;

                    SL.Add(Convert.ToInt32(sortKey), ST);
                }

                // SortedList.Values returns the paths in ascending key order.
                foreach (string ST in SL.Values)
                {
                    if (ST.IndexOf("este000.htmx") != -1)
                        continue;
                    else if (ST.IndexOf("test.HTM") != -1)
                        continue;

                    AL.Clear();
                    string fileName = Path.GetFileNameWithoutExtension(ST);

                    #region Book Anpassung
                    BN = fileName.Substring(0, fileName.Length - 3);
                    BN = BN.ToLower();
                    BN = GetBN(BN, PathToNames);
                    #endregion
                    CHAPN = fileName.Substring(fileName.Length - 3);
                    if (CHAPN.StartsWith("00"))
                        CHAPN = CHAPN.Remove(0, 2);
                    if (CHAPN.StartsWith("0"))
                        CHAPN = CHAPN.Remove(0, 1);
                    if (OnMessage!=null)
                        OnMessage(this, e, "process book: " + BN);
                    AL1.Clear();
                    StreamReader SR = new StreamReader(ST);
                    string Helps;
                    // PROLOG lines come from h3 headings with anchor a0, and CAPTION lines from
                    // the rewritten h4 headings. Lines that start a div with a named anchor are
                    // verses.
                    while ((Helps = SR.ReadLine()) != null)
                        if (Helps.IndexOf("<h3><a name=\"a0\">") != -1)
                        {
                            Helps = Helps.Replace("<h3><a name=\"a0\">", "<PROLOG>");
                            Helps = Helps.Replace("</a></h3>", "</PROLOG>");
                            AL1.Add(Helps.Trim());
                        }
                        else if (Helps.IndexOf("<p><b>") != -1)
                        {
                            Helps = Helps.Replace("<p><b>", "<CAPTION>");
                            Helps = Helps.Replace("</b></p>", "</CAPTION>");
                            AL1.Add(Helps.Trim());
                        }
                        else if (Helps.IndexOf("<div><a name=\"") != -1)
                            AL1.Add(Helps);

                    #region verses
                    string fHelp1 = "";
                    string delimStr2 = "@";
                    char[] delimiter2 = delimStr2.ToCharArray();
                    foreach (string fHelp in AL1)
                    {
                        if (fHelp.StartsWith("<PROLOG>"))
                            ALChapter.Add(fHelp);
                        else if (fHelp.StartsWith("<CAPTION>"))
                            ALChapter.Add(fHelp);
                        else
                        {
                            VERSN = "0";
                            enumber = "-1";
                            aixL = "-1";

                            fHelp1 = fHelp.Trim();
                            // The verse number is read from between <b> and the first </b>, and
                            // the text is the part up to the next </b>. Example: <div><a
                            // name="x"><b>12</b>T</a></div> gives "12" and "T".
                            fHelp1 = fHelp1.Replace("</b>", "@");
                            string[] split1 = fHelp1.Split(delimiter2);

                            VERSN = split1[0];
                            VERSN = VERSN.Substring(VERSN.IndexOf("<b>") + 3);
                            fHelp1 = split1[1];
                            fHelp1 = fHelp1.Replace("</a></div>", "");
                            fHelp1 = HtmlEntitiesToChar(fHelp1);
                            fHelp1 = fHelp1.Replace("<b>", " ");
                            // Every slash is removed from the text, and this happens after the
                            // entity conversion.
                            fHelp1 = fHelp1.Replace("/", "");
                            enumber = "-1";
                            aixL = "-1";
                            if (!StrIsNumber(VERSN)) //möglich aber schlecht zu handlen weil von der zahlenfolge abweichend
                            {
                                aixL = VERSN[VERSN.Length - 1].ToString(); 
                                VERSN = VERSN.Substring(0, VERSN.Length - 1);
                            }

                            // Everything from the first run of digits followed by a colon to the
                            // end of the text becomes a study note. Example: "T 3:16 N" gives "T "
                            // followed by the note DIV holding "3:16 N".
                            if (System.Text.RegularExpressions.Regex.IsMatch(fHelp1, @"\d+:.*"))
                            {
                                string[] parts = System.Text.RegularExpressions.Regex.Split(fHelp1, @"\d+:.*");
                                Match match = System.Text.RegularExpressions.Regex.Match(fHelp1, @"\d+:.*");

                                fHelp1 = "";
                                fHelp1 = parts[0] + "<DIV> <NOTE type=\"x-studynote\">" + match.Value + "</NOTE> </DIV>";


                            }

                            // When an a followed by a capital letter occurs anywhere in the text,
                            // a leading a is cut off. Example: "aThe Lord" becomes "The Lord".
                            if (System.Text.RegularExpressions.Regex.IsMatch(fHelp1, @"[a][A-Z]"))
                            {
                                fHelp1 = fHelp1.Trim();
                                if (fHelp1.StartsWith("a"))
                                    fHelp1 = fHelp1.Substring(1);
                            }
                            fHelp1 = fHelp1.Trim();

                            fHelp1 = System.Text.RegularExpressions.Regex.Replace(fHelp1, @"\t", "");
                            // A single pass replaces pairs of spaces, so four spaces become two,
                            // not one.
                            fHelp1 = System.Text.RegularExpressions.Regex.Replace(fHelp1, @"  ", " ");

                            // A fixed text in the source is replaced by a dash.
                            fHelp1 = fHelp1.Replace("Weitblick-InternetServices.", "-");
                            fHelp1 = fHelp1.Replace("</p>", "");
                            fHelp1 = fHelp1.Replace("<p>", "");

                            AddAVersesToBible(BN, CHAPN, VERSN, fHelp1);
                            AddEnumberAiX(BN, CHAPN, VERSN, enumber, aixL);
                            if (ALChapter.Count > 0)
                            {
                                foreach (string fHelp2 in ALChapter)
                                {
                                    if (fHelp2.StartsWith("<CAPTION>"))
                                        AddAElement2Chapter(BN, CHAPN, VERSN, fHelp2, childChapter.CAPTION);
                                    if (fHelp2.StartsWith("<PROLOG>"))
                                        AddAElement2Chapter(BN, CHAPN, VERSN, fHelp2, childChapter.PROLOG);
                                }

                                ALChapter.Clear();
                            }
                        }
                    }
                    #endregion
                    SR.Close();
                }
            }
            catch (Exception)
            {
                hasError = true;
            }
        }

        /// <summary>
        /// Imports the card-edition files from the at and nt subdirectories, or hands off to
        /// AT_EUEToZef. The parsing steps match AT_EUEToZef, except that the files are read as they
        /// are and &lt;p&gt; and &lt;/p&gt; are not removed.
        /// </summary>
        public void SC_EUEToZef(string Dir, string PathToNames)
        {
            ArrayList AL = new ArrayList();
            ArrayList AL1 = new ArrayList();
            ArrayList AL2 = new ArrayList();
            ArrayList ALChapter = new ArrayList();
            SortedList SL = new SortedList();

            try
            {
                // When Dir holds an atx directory, that directory is imported as the web edition.
                if (Directory.Exists(Path.Combine(Dir, "atx")))
                {
                    AT_EUEToZef( Path.Combine(Dir, "atx"), PathToNames);
                    return;
                }

                // The metadata for this edition is set only on this path; AT_EUEToZef sets its
                // own.
                EUEAddInfos();

                string[] AT = Directory.GetFiles(Path.Combine(Dir, "at"), "*.htm");
                string[] NT = Directory.GetFiles(Path.Combine(Dir, "nt"), "*.htm");
                foreach (string st in AT)
                    AL2.Add(st);
                foreach (string st in NT)
                    AL2.Add(st);

                string BN = "-1";
                string CHAPN = "0";
                string VERSN = "0";
                string enumber = "-1";
                string aixL = "-1";
                int hLen = 0;

                foreach (string ST in AL2)
                {
                    string fileName = Path.GetFileNameWithoutExtension(ST);

                    #region Book Anpassung
                    BN = fileName.Substring(0, fileName.Length - 3);
                    BN = BN.ToLower();
                    BN = GetBN(BN, PathToNames);
                    #endregion
                    CHAPN = fileName.Substring(fileName.Length - 3);
                    // Files whose path contains ESTE000.HTM or test.HTM, matched case-sensitively,
                    // are left out of the sorted list.
                    if (ST.IndexOf("ESTE000.HTM") != -1)
                        continue;
                    else if (ST.IndexOf("test.HTM") != -1)
                        continue;

                    hLen++;
                    string sortKey = BN + CHAPN;

                    // Uses the same numeric book-and-chapter key as AT_EUEToZef; a duplicate key
                    // throws and ends the import with hasError set.
                    SL.Add(Convert.ToInt32(sortKey), ST);
                }

                foreach (string ST in SL.Values)
                {

                    if (ST.IndexOf("ESTE000.HTM") != -1)
                        continue;
                    else if (ST.IndexOf("test.HTM") != -1)
                        continue;
                    string fileName = Path.GetFileNameWithoutExtension(ST);

                    #region Book Anpassung
                    BN = fileName.Substring(0, fileName.Length - 3);
                    BN = BN.ToLower();
                    BN = GetBN(BN, PathToNames);
                    #endregion

                    CHAPN = fileName.Substring(fileName.Length - 3);

                    if (CHAPN.StartsWith("00"))
                        CHAPN = CHAPN.Remove(0, 2);

                    if (CHAPN.StartsWith("0"))
                        CHAPN = CHAPN.Remove(0, 1);

                    AL1.Clear();
                    // Lines are read as stored, so each heading and each verse must already be on
                    // its own line; unlike AT_EUEToZef, there is no rewrite step.
                    StreamReader SR = new StreamReader(ST);
                    string Helps;
                    while ((Helps = SR.ReadLine()) != null)
                        if (Helps.IndexOf("<h3><a name=\"a0\">") != -1)
                        {
                            Helps = Helps.Replace("<h3><a name=\"a0\">", "<PROLOG>");
                            Helps = Helps.Replace("</a></h3>", "</PROLOG>");
                            AL1.Add(Helps.Trim());
                        }
                        else if (Helps.IndexOf("<p><b>") != -1)
                        {
                            Helps = Helps.Replace("<p><b>", "<CAPTION>");
                            Helps = Helps.Replace("</b></p>", "</CAPTION>");
                            AL1.Add(Helps.Trim());
                        }
                        else if (Helps.IndexOf("<div><a name=\"") != -1)
                            AL1.Add(Helps);


                    #region verses
                    string fHelp1 = "";
                    string delimStr2 = "@";
                    char[] delimiter2 = delimStr2.ToCharArray();

                    foreach (string fHelp in AL1)
                    {
                        if (fHelp.StartsWith("<PROLOG>"))
                            ALChapter.Add(fHelp);
                        else if (fHelp.StartsWith("<CAPTION>"))
                            ALChapter.Add(fHelp);
                        else
                        {
                            VERSN   = "0";
                            enumber = "-1";
                            aixL    = "-1";

                            fHelp1 = fHelp.Trim();
                            fHelp1 = fHelp1.Replace("</b>", "@");
                            string[] split1 = fHelp1.Split(delimiter2);

                            VERSN = split1[0];
                            VERSN = VERSN.Substring(VERSN.IndexOf("<b>") + 3);
                            fHelp1 = split1[1];
                            fHelp1 = fHelp1.Replace("</a></div>", "");
                            fHelp1 = HtmlEntitiesToChar(fHelp1);
                            fHelp1 = fHelp1.Replace("<b>", " ");
                            fHelp1 = fHelp1.Replace("/", "");
                            enumber = "-1";
                            aixL = "-1";

                            if (!StrIsNumber(VERSN))
                            {
                                aixL = VERSN[VERSN.Length - 1].ToString(); //möglich aber schlecht zu handlen weil von der zahlenfolge abweichend
                                VERSN = VERSN.Substring(0, VERSN.Length - 1);
                            }

                            if (System.Text.RegularExpressions.Regex.IsMatch(fHelp1, @"\d+:.*"))
                            {
                                string[] parts = System.Text.RegularExpressions.Regex.Split(fHelp1, @"\d+:.*");
                                Match match = System.Text.RegularExpressions.Regex.Match(fHelp1, @"\d+:.*");

                                fHelp1 = "";
                                fHelp1 = parts[0] + "<DIV> <NOTE type=\"x-studynote\">" + match.Value + "</NOTE> </DIV>";
                            }

                            if (System.Text.RegularExpressions.Regex.IsMatch(fHelp1, @"[a][A-Z]"))
                            {
                                fHelp1 = fHelp1.Trim();
                                if (fHelp1.StartsWith("a"))
                                    fHelp1 = fHelp1.Substring(1);
                            }
                            fHelp1 = fHelp1.Trim();

                            fHelp1 = System.Text.RegularExpressions.Regex.Replace(fHelp1, @"\t", "");
                            fHelp1 = System.Text.RegularExpressions.Regex.Replace(fHelp1, @"  ", " ");

                            fHelp1 = fHelp1.Replace("Weitblick-InternetServices.", "-");
                            AddAVersesToBible(BN, CHAPN, VERSN, fHelp1);
                            AddEnumberAiX(BN, CHAPN, VERSN, enumber, aixL);

                            if (ALChapter.Count > 0)
                            {
                                foreach (string fHelp2 in ALChapter)
                                {
                                    if (fHelp2.StartsWith("<CAPTION>"))
                                        AddAElement2Chapter(BN, CHAPN, VERSN, fHelp2, childChapter.CAPTION);
                                    if (fHelp2.StartsWith("<PROLOG>"))
                                        AddAElement2Chapter(BN, CHAPN, VERSN, fHelp2, childChapter.PROLOG);
                                }

                                ALChapter.Clear();
                            }
                        }
                    }
                    #endregion
                    SR.Close();

                }
            }
            catch (Exception)
            {
                hasError = true;
            }
        }
        /// <summary>
        /// Fixed metadata for the card edition. The root revision is "2" here, while EUEAddInfos2
        /// uses "0".
        /// </summary>
        private void EUEAddInfos()
        {
            try
            {
                SetAttributeOnXMLBIBLE(attXmlBible.biblename, "Einheitsübersetzung SC");
                SetAttributeOnXMLBIBLE(attXmlBible.revision, "2");
                SetAttributeOnXMLBIBLE(attXmlBible.status, "v");
                SetAttributeOnXMLBIBLE(attXmlBible.type, "x-bible");
                SetAttributeOnXMLBIBLE(attXmlBible.version, "2.0.0.0");

                SetDublinCore(dublinCore.title, "Einheitsübersetzung SC");
                SetDublinCore(dublinCore.identifier, "EUESC");
                SetDublinCore(dublinCore.language, "GER");
                SetDublinCore(dublinCore.publisher, "nobody");
                SetDublinCore(dublinCore.source, "Suchen.Und Finden - SmartCard ISBN-3-460-01015-0");
                SetDublinCore(dublinCore.contributors, "Verlag Katholisches Bibelwerk");
                SetDublinCore(dublinCore.coverage, "Lese täglich in der Bibel!");
                SetDublinCore(dublinCore.rights, "Verlag Katholisches Bibelwerk");
                SetDublinCore(dublinCore.description, "Die Einheitsübersetzung (so genannt und ins Werk gesetzt als einheitliche Übersetzung der katholischen deutschsprachigen Diözesen, dann auch mit evangelischer Beteiligung, 1980) ist im Neuen Testament und in den Psalmen auch \"ökumenischer Text\". Dies empfiehlt sie in besonderer Weise für den Gebrauch bei ökumenischen Anlässen. Es entspricht der gemeinsamen Intention im Blick auf die ökumenischen Texte der Einheitsübersetzung, daß sie etwa bei gemeinsamen theologischen Ausarbeitungen und Verlautbarungen gebraucht werden. Die Einheitsübersetzung kann in gemeinsamen evangelisch-katholischen Bibelkreisen einen guten Dienst tun und auch beim Bibelstudium evangelischer Gruppen neben der Lutherbibel mit Gewinn gelesen werden. Bei ökumenischen Gottesdiensten sollte sie neben der Lutherbibel verwendet werden.");
                SetDublinCore(dublinCore.creator, "http://www.bibletools.example/mediawiki-1.4.6/index.php/Hauptseite");
            }


            catch (Exception) {hasError = true; }
        }
        /// <summary>
        /// Sets the same tags as EUEAddInfos, with the web edition's name, identifier and source
        /// and revision "0".
        /// </summary>
        private void EUEAddInfos2()
        {
            try
            {
                SetAttributeOnXMLBIBLE(attXmlBible.biblename, "Einheitsübersetzung Web");
                SetAttributeOnXMLBIBLE(attXmlBible.revision, "0");
                SetAttributeOnXMLBIBLE(attXmlBible.status, "v");
                SetAttributeOnXMLBIBLE(attXmlBible.type, "x-bible");
                SetAttributeOnXMLBIBLE(attXmlBible.version, "2.0.0.0");

                SetDublinCore(dublinCore.title, "Einheitsübersetzung Web");
                SetDublinCore(dublinCore.identifier, "EUEWEB");
                SetDublinCore(dublinCore.language, "GER");
                SetDublinCore(dublinCore.publisher, "nobody");
                SetDublinCore(dublinCore.source, "http://bibel.katechumenat.at/html/");
                SetDublinCore(dublinCore.contributors, "Verlag Katholisches Bibelwerk");
                SetDublinCore(dublinCore.coverage, "Lese täglich in der Bibel!");
                SetDublinCore(dublinCore.rights, "Verlag Katholisches Bibelwerk");
                SetDublinCore(dublinCore.description, "Die Einheitsübersetzung (so genannt und ins Werk gesetzt als einheitliche Übersetzung der katholischen deutschsprachigen Diözesen, dann auch mit evangelischer Beteiligung, 1980) ist im Neuen Testament und in den Psalmen auch \"ökumenischer Text\". Dies empfiehlt sie in besonderer Weise für den Gebrauch bei ökumenischen Anlässen. Es entspricht der gemeinsamen Intention im Blick auf die ökumenischen Texte der Einheitsübersetzung, daß sie etwa bei gemeinsamen theologischen Ausarbeitungen und Verlautbarungen gebraucht werden. Die Einheitsübersetzung kann in gemeinsamen evangelisch-katholischen Bibelkreisen einen guten Dienst tun und auch beim Bibelstudium evangelischer Gruppen neben der Lutherbibel mit Gewinn gelesen werden. Bei ökumenischen Gottesdiensten sollte sie neben der Lutherbibel verwendet werden.");
                SetDublinCore(dublinCore.creator, "http://www.bibletools.example/mediawiki-1.4.6/index.php/Hauptseite");
            }
            catch (Exception) { hasError = true; }
        }

        #endregion

        /// <summary>
        /// Set by both constructors. ZefGetLines, HaveBook, HaveChapter and OsisBible2Zef use it to
        /// convert between book names and book numbers.
        /// </summary>
        private ZefBookNames FBookNames;
    }
}
