/*
 * Main window of a converter that turns Bible texts in several source formats into one XML Bible.
 * The user picks a source type in listBoxFileTyp, which shows the matching controls and, for some
 * types, scans the drives for the source. buttonStart_Click then hands the listed files and
 * options to a small worker class, which runs one converter method of the shared ZefBibleBuilder
 * on a new thread. The builder's per-verse and message events come back through Invoke onto the
 * window thread, where each verse's book number is looked up in the editable name template table
 * to set the book names. When a worker raises FinishedEvent the window offers to save, and saving
 * writes a temporary file, turns escaped angle brackets back into real ones and then drops the
 * builder so the next run starts a new Bible.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Threading;
using System.Diagnostics;
using System.Xml;
using System.IO;
using System.Text;
using CalveRix;


namespace winZefConv
{
	/// <summary>
	/// Hauptfenster des Zefania XML Textkonverters.
	/// </summary>
	public class WinForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Shared builder that every conversion worker writes into and that Save writes out. It is
		/// set to null after a successful save or after a verse whose book has no template entry.
		/// buttonStart_Click then builds a new one from snames.xml under AppDir, while this first
		/// instance opens the relative name against the current directory at construction time.
		/// </summary>
		private CalveRix.ZefBibleBuilder NewBible = new ZefBibleBuilder(@"snames.xml") ;
		/// <summary>
		/// Name table used only on the window thread: it fills comboBoxBookNames, maps the chosen
		/// short name to a book number for source type 4, and supplies the lists from which
		/// makeTemplates writes missing template files.
		/// </summary>
		private CalveRix.ZefBookNames MapBnames = new ZefBookNames(@"snames.xml");
		
		/// <summary>
		/// Holds the single table BUCH with the columns Buchnummer (Int16), BuchKurz and BuchLang,
		/// created in WinForm_Load before any template is read. The whole set is passed to the
		/// workers for types 2, 3 and 4.
		/// </summary>
		private DataSet dsBnames =new DataSet("Buchnamen");
		/// <summary>
		/// Points to the BUCH table of dsBnames; OnVersesAdded searches it for every verse.
		/// </summary>
		private DataTable Buch ;
		/// <summary>
		/// Result of the latest lookup in OnVersesAdded, read only right after it is set there.
		/// </summary>
		private DataRow[] foundRows ;
		/// <summary>
		/// AppDir is the executable's folder and the base for the template and name files.
		/// SourceDir and ModulDir start as subfolders of it and then follow the last folder the
		/// user picked, so each dialog reopens there. TemplateName is the file name inside
		/// AppDir\template that readBookNames loads.
		/// </summary>
		private string AppDir , SourceDir, ModulDir, TemplateName = "german.xml";
		
		/// <summary>
		/// Holds the template tab while it is out of tabControl1, so it can be added back when type
		/// 2 is selected; WinForm_Load removes it at start.
		/// </summary>
		private TabPage TabVorlage;
		/// <summary>
		/// Set by Row_Changed and cleared after the template is saved or loaded; WinForm_Closing
		/// offers to save the template only while it is true.
		/// </summary>
		private bool vorlageChanged;
		
		/// <summary>
		/// One field per source type, holding the last thread started for that type. A field stays
		/// set after its thread ends, and the suspend, abort and resume helpers below call every
		/// field that is not null.
		/// </summary>
		private Thread ConvertOsis ,ConvertUnbound , ConvertVPL , ConvertHFA, ConverteSword, 
			ConvertAufbruch, ConvertEUE;
		
		#region GUI-Code
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPageQuelldateien;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.ListBox listBoxFileTyp;
		private System.Windows.Forms.ListBox listBoxSourceFiles;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Button buttonStart;
		private System.Windows.Forms.Button buttonDateien;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Button buttonSave;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Button buttonXmlBibel;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog2;
		private System.Windows.Forms.Button buttonVorlageSpeich;
		private System.Windows.Forms.Button buttonVorlage;
		private System.Windows.Forms.TextBox textBoxSwordPass;
		private System.Windows.Forms.Label labelSwordPass;
		private System.Windows.Forms.ComboBox comboBoxBookNames;
		private System.Windows.Forms.CheckBox checkBoxRtf2UniCode;
		private System.Windows.Forms.ComboBox comboBoxEncodings;
		private System.Windows.Forms.CheckBox checkBoxRawRtf;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.OpenFileDialog openFileDialog2;

		/// <summary>
		/// Only builds the controls; paths, tables, templates and the type list are set up later in
		/// WinForm_Load.
		/// </summary>
		public WinForm()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Creates, places and wires the controls; the event handlers attached here are the user's
		/// only entry points. The file-type list stays empty here and is filled in WinForm_Load.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(WinForm));
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPageQuelldateien = new System.Windows.Forms.TabPage();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.checkBoxRawRtf = new System.Windows.Forms.CheckBox();
			this.comboBoxEncodings = new System.Windows.Forms.ComboBox();
			this.checkBoxRtf2UniCode = new System.Windows.Forms.CheckBox();
			this.comboBoxBookNames = new System.Windows.Forms.ComboBox();
			this.labelSwordPass = new System.Windows.Forms.Label();
			this.textBoxSwordPass = new System.Windows.Forms.TextBox();
			this.buttonXmlBibel = new System.Windows.Forms.Button();
			this.buttonSave = new System.Windows.Forms.Button();
			this.buttonDateien = new System.Windows.Forms.Button();
			this.buttonStart = new System.Windows.Forms.Button();
			this.listBoxSourceFiles = new System.Windows.Forms.ListBox();
			this.listBoxFileTyp = new System.Windows.Forms.ListBox();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.buttonVorlage = new System.Windows.Forms.Button();
			this.buttonVorlageSpeich = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.saveFileDialog2 = new System.Windows.Forms.SaveFileDialog();
			this.openFileDialog2 = new System.Windows.Forms.OpenFileDialog();
			this.tabControl1.SuspendLayout();
			this.tabPageQuelldateien.SuspendLayout();
			this.tabPage1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPageQuelldateien);
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Multiline = true;
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(634, 362);
			this.tabControl1.TabIndex = 0;
			// 
			// tabPageQuelldateien
			// 
			this.tabPageQuelldateien.Controls.Add(this.linkLabel1);
			this.tabPageQuelldateien.Controls.Add(this.statusBar1);
			this.tabPageQuelldateien.Controls.Add(this.checkBoxRawRtf);
			this.tabPageQuelldateien.Controls.Add(this.comboBoxEncodings);
			this.tabPageQuelldateien.Controls.Add(this.checkBoxRtf2UniCode);
			this.tabPageQuelldateien.Controls.Add(this.comboBoxBookNames);
			this.tabPageQuelldateien.Controls.Add(this.labelSwordPass);
			this.tabPageQuelldateien.Controls.Add(this.textBoxSwordPass);
			this.tabPageQuelldateien.Controls.Add(this.buttonXmlBibel);
			this.tabPageQuelldateien.Controls.Add(this.buttonSave);
			this.tabPageQuelldateien.Controls.Add(this.buttonDateien);
			this.tabPageQuelldateien.Controls.Add(this.buttonStart);
			this.tabPageQuelldateien.Controls.Add(this.listBoxSourceFiles);
			this.tabPageQuelldateien.Controls.Add(this.listBoxFileTyp);
			this.tabPageQuelldateien.Location = new System.Drawing.Point(4, 22);
			this.tabPageQuelldateien.Name = "tabPageQuelldateien";
			this.tabPageQuelldateien.Size = new System.Drawing.Size(626, 336);
			this.tabPageQuelldateien.TabIndex = 0;
			this.tabPageQuelldateien.Text = "Quelldateien";
			// 
			// linkLabel1
			// 
			this.linkLabel1.Location = new System.Drawing.Point(152, 8);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(344, 16);
			this.linkLabel1.TabIndex = 25;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "Klicke hier: Bezugsmöglichkeit für SmartCard \"Aufbruch ins Leben\"";
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 314);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(626, 22);
			this.statusBar1.TabIndex = 24;
			this.statusBar1.Text = "statusBar1";
			// 
			// checkBoxRawRtf
			// 
			this.checkBoxRawRtf.Location = new System.Drawing.Point(416, 240);
			this.checkBoxRawRtf.Name = "checkBoxRawRtf";
			this.checkBoxRawRtf.TabIndex = 23;
			this.checkBoxRawRtf.Text = "raw-rtf";
			// 
			// comboBoxEncodings
			// 
			this.comboBoxEncodings.Items.AddRange(new object[] {
																   "windows-1250",
																   "windows-1251",
																   "windows-1252",
																   "windows-1253"});
			this.comboBoxEncodings.Location = new System.Drawing.Point(416, 288);
			this.comboBoxEncodings.Name = "comboBoxEncodings";
			this.comboBoxEncodings.Size = new System.Drawing.Size(120, 21);
			this.comboBoxEncodings.TabIndex = 22;
			// 
			// checkBoxRtf2UniCode
			// 
			this.checkBoxRtf2UniCode.Location = new System.Drawing.Point(416, 264);
			this.checkBoxRtf2UniCode.Name = "checkBoxRtf2UniCode";
			this.checkBoxRtf2UniCode.Size = new System.Drawing.Size(144, 24);
			this.checkBoxRtf2UniCode.TabIndex = 21;
			this.checkBoxRtf2UniCode.Text = "rtf-fragments to utf8";
			// 
			// comboBoxBookNames
			// 
			this.comboBoxBookNames.Location = new System.Drawing.Point(328, 288);
			this.comboBoxBookNames.Name = "comboBoxBookNames";
			this.comboBoxBookNames.Size = new System.Drawing.Size(72, 21);
			this.comboBoxBookNames.TabIndex = 20;
			this.comboBoxBookNames.Text = "alles";
			// 
			// labelSwordPass
			// 
			this.labelSwordPass.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.labelSwordPass.Location = new System.Drawing.Point(16, 288);
			this.labelSwordPass.Name = "labelSwordPass";
			this.labelSwordPass.Size = new System.Drawing.Size(128, 23);
			this.labelSwordPass.TabIndex = 18;
			this.labelSwordPass.Text = "Sword-Modul-Passwort";
			this.labelSwordPass.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// textBoxSwordPass
			// 
			this.textBoxSwordPass.BackColor = System.Drawing.SystemColors.InactiveBorder;
			this.textBoxSwordPass.Location = new System.Drawing.Point(152, 288);
			this.textBoxSwordPass.Name = "textBoxSwordPass";
			this.textBoxSwordPass.Size = new System.Drawing.Size(160, 20);
			this.textBoxSwordPass.TabIndex = 17;
			this.textBoxSwordPass.Text = "";
			// 
			// buttonXmlBibel
			// 
			this.buttonXmlBibel.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.buttonXmlBibel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonXmlBibel.Location = new System.Drawing.Point(20, 248);
			this.buttonXmlBibel.Name = "buttonXmlBibel";
			this.buttonXmlBibel.TabIndex = 16;
			this.buttonXmlBibel.Text = "XML-Bibel";
			this.toolTip1.SetToolTip(this.buttonXmlBibel, "Öffnen Sie eine schon vorhandene Zefania XML Bibel (optional)");
			this.buttonXmlBibel.Click += new System.EventHandler(this.buttonXmlBibel_Click);
			// 
			// buttonSave
			// 
			this.buttonSave.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.buttonSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonSave.Location = new System.Drawing.Point(332, 248);
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.Size = new System.Drawing.Size(72, 23);
			this.buttonSave.TabIndex = 13;
			this.buttonSave.Text = "Save";
			this.toolTip1.SetToolTip(this.buttonSave, "Speichern Sie die Zefania XML Bible.");
			this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
			// 
			// buttonDateien
			// 
			this.buttonDateien.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.buttonDateien.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonDateien.Location = new System.Drawing.Point(156, 248);
			this.buttonDateien.Name = "buttonDateien";
			this.buttonDateien.TabIndex = 12;
			this.buttonDateien.Text = "Source";
			this.toolTip1.SetToolTip(this.buttonDateien, "Wählen Sie die Datei(en) zum konvertieren aus.");
			this.buttonDateien.Click += new System.EventHandler(this.buttonDateien_Click);
			// 
			// buttonStart
			// 
			this.buttonStart.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.buttonStart.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonStart.Location = new System.Drawing.Point(244, 248);
			this.buttonStart.Name = "buttonStart";
			this.buttonStart.Size = new System.Drawing.Size(72, 24);
			this.buttonStart.TabIndex = 8;
			this.buttonStart.Text = "Start";
			this.toolTip1.SetToolTip(this.buttonStart, "Starten Sie hier die Konvertierung.");
			this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
			// 
			// listBoxSourceFiles
			// 
			this.listBoxSourceFiles.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.listBoxSourceFiles.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.listBoxSourceFiles.Location = new System.Drawing.Point(148, 32);
			this.listBoxSourceFiles.Name = "listBoxSourceFiles";
			this.listBoxSourceFiles.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
			this.listBoxSourceFiles.Size = new System.Drawing.Size(464, 197);
			this.listBoxSourceFiles.TabIndex = 5;
			this.toolTip1.SetToolTip(this.listBoxSourceFiles, "Die Liste der Quelldatei(en).");
			this.listBoxSourceFiles.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBoxSourceFiles_KeyDown);
			// 
			// listBoxFileTyp
			// 
			this.listBoxFileTyp.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.listBoxFileTyp.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.listBoxFileTyp.Location = new System.Drawing.Point(20, 32);
			this.listBoxFileTyp.Name = "listBoxFileTyp";
			this.listBoxFileTyp.Size = new System.Drawing.Size(112, 197);
			this.listBoxFileTyp.TabIndex = 2;
			this.toolTip1.SetToolTip(this.listBoxFileTyp, "Wählen Sie den Typ der Quelldatei(en).");
			this.listBoxFileTyp.SelectedIndexChanged += new System.EventHandler(this.listBoxFileTyp_SelectedIndexChanged);
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.buttonVorlage);
			this.tabPage1.Controls.Add(this.buttonVorlageSpeich);
			this.tabPage1.Controls.Add(this.label1);
			this.tabPage1.Controls.Add(this.dataGrid1);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.tabPage1.Size = new System.Drawing.Size(626, 336);
			this.tabPage1.TabIndex = 1;
			this.tabPage1.Text = "Buchkennungen";
			// 
			// buttonVorlage
			// 
			this.buttonVorlage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonVorlage.Location = new System.Drawing.Point(464, 96);
			this.buttonVorlage.Name = "buttonVorlage";
			this.buttonVorlage.Size = new System.Drawing.Size(144, 23);
			this.buttonVorlage.TabIndex = 4;
			this.buttonVorlage.Text = "Vorlage öffnen";
			this.buttonVorlage.Click += new System.EventHandler(this.buttonVorlage_Click);
			// 
			// buttonVorlageSpeich
			// 
			this.buttonVorlageSpeich.Enabled = false;
			this.buttonVorlageSpeich.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonVorlageSpeich.Location = new System.Drawing.Point(464, 56);
			this.buttonVorlageSpeich.Name = "buttonVorlageSpeich";
			this.buttonVorlageSpeich.Size = new System.Drawing.Size(144, 23);
			this.buttonVorlageSpeich.TabIndex = 3;
			this.buttonVorlageSpeich.Text = "Vorlage speichern";
			this.buttonVorlageSpeich.Click += new System.EventHandler(this.buttonVorlageSpeich_Click);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.ForeColor = System.Drawing.Color.OrangeRed;
			this.label1.Location = new System.Drawing.Point(464, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(144, 23);
			this.label1.TabIndex = 1;
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.toolTip1.SetToolTip(this.label1, "Aktuelle Vorlage");
			// 
			// dataGrid1
			// 
			this.dataGrid1.DataMember = "";
			this.dataGrid1.FlatMode = true;
			this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.Location = new System.Drawing.Point(8, 8);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.PreferredColumnWidth = 100;
			this.dataGrid1.Size = new System.Drawing.Size(440, 304);
			this.dataGrid1.TabIndex = 0;
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Multiselect = true;
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.CheckPathExists = false;
			this.saveFileDialog1.DefaultExt = "*.xml";
			this.saveFileDialog1.Filter = "XML-Dateien|*.xml";
			this.saveFileDialog1.OverwritePrompt = false;
			this.saveFileDialog1.Title = "Zefania XML Bibel abspeichern";
			// 
			// toolTip1
			// 
			this.toolTip1.AutoPopDelay = 5000;
			this.toolTip1.InitialDelay = 200;
			this.toolTip1.ReshowDelay = 100;
			this.toolTip1.ShowAlways = true;
			// 
			// saveFileDialog2
			// 
			this.saveFileDialog2.DefaultExt = "*.xml";
			this.saveFileDialog2.FileName = "template";
			this.saveFileDialog2.Filter = "XML-Dateien|*.xml";
			this.saveFileDialog2.InitialDirectory = ".\\template";
			this.saveFileDialog2.Title = "Vorlage speichern";
			// 
			// openFileDialog2
			// 
			this.openFileDialog2.Filter = "XML-Dateien|*.xml";
			this.openFileDialog2.InitialDirectory = ".\\template";
			this.openFileDialog2.Multiselect = true;
			this.openFileDialog2.Title = "Vorlage für Buchkennung öffen";
			// 
			// WinForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(634, 362);
			this.Controls.Add(this.tabControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.Name = "WinForm";
			this.Text = "Zefania XML Textkonverter [17.07.2005]";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.WinForm_Closing);
			this.Load += new System.EventHandler(this.WinForm_Load);
			this.tabControl1.ResumeLayout(false);
			this.tabPageQuelldateien.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		
		//
		// Hier deployen wir uns und verzweigen danach zum Ereigniss-Handler
		//
		[STAThread]
		static void Main() 
		{		
			// Any exception that escapes the message loop is shown in a message box instead of an
			// unhandled-exception report.
			try
			{
				Application.Run(new WinForm());
				// Environment.Exit ends the whole process, so conversion threads that
				// WinForm_Closing left suspended or running do not keep it alive after the window
				// closes.
				Environment.Exit(2555);
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "Zefania XML Textkonverter");
			}
		}

		
		/// <summary>
		/// Handler for the builder's per-verse event. verses is a verse node whose parent carries
		/// cnumber and whose grandparent carries bnumber. The book number is looked up in the
		/// template table, the title bar shows the verse, and the book's long and short names are
		/// written onto its book element, so every verse of one book sets the same two attributes
		/// again.
		/// </summary>
		private void OnVersesAdded(object sender, EventArgs e, XmlNode verses )
		{
			//XML-Bible-Markup-Language arbeitet buchorientiert
			//Für jeden Vers wird der bookname 
			//für das Buch des Verses gesetzt.
			string book_name = "not found", book_name_short = "not found";
			// The builder raises this on the worker thread; the window is changed on its own thread.
			if(InvokeRequired)
			{
				// Invoke blocks the worker until this handler has run on the window thread, so
				// verses are handled one at a time and in order.
				Invoke(new ZefBibleBuilder.OnVersesAddedEventHandler(OnVersesAdded), new object[] {sender, e, verses});
				return;
			}
			//Ab hier einige XmlNode -- Lookups
			try
			{
				// GetNamedItem gives null for a missing attribute, so a verse without vnumber,
				// cnumber or bnumber fails on a Value access below and ends up in the catch.
				XmlNode vnumber = verses.Attributes.GetNamedItem("vnumber");
				XmlNode cnumber = verses.ParentNode.Attributes.GetNamedItem("cnumber");
				XmlNode bnumber = verses.ParentNode.ParentNode.Attributes.GetNamedItem("bnumber");

				// For bnumber "40" the filter reads Buchnummer = '40' and is compared against the
				// Int16 column. Quotes are doubled so that a value holding ' stays one string
				// literal.
				string sLookupfor = "Buchnummer = '" + bnumber.Value.Replace("'", "''") + "'";
				// Select returns an empty array, not null, when no row matches, which leads to the
				// else branch.
				foundRows = Buch.Select(sLookupfor); 
								
				//Suche in der Vorlage der Buchnamen
				if (foundRows.Length >0)
				{
					// ItemArray follows the column order fixed in WinForm_Load: 0 Buchnummer, 1
					// BuchKurz, 2 BuchLang. When the template holds a number twice, the first row
					// wins.
					book_name = foundRows[0].ItemArray[2].ToString();
					book_name_short = foundRows[0].ItemArray[1].ToString();
				}
				else
				{
					// Builds a message such as "bnumber 3,16 verse text" so the user can see which
					// verse has no entry in the template.
					string[] message = new string[8];
					message[0] = verses.ParentNode.ParentNode.Attributes.GetNamedItem("bnumber").Value;
					message[1] = " ";
					message[2] = verses.ParentNode.Attributes.GetNamedItem("cnumber").Value;
					message[3] = ",";
					message[4] = verses.Attributes.GetNamedItem("vnumber").Value;
					message[5] = " ";
					message[6] = verses.InnerText;
					message[7] = "\n\nkann kein Buchname zugeordnet werden!";
					MessageBox.Show(string.Concat(message));
					// Start is re-enabled and the builder is dropped, so the next Start creates a
					// fresh one. The running conversion thread is aborted, so OnConvertFinished is
					// not raised.
					buttonStart.Enabled = true;
					NewBible = null;
					AbortConvertierungThreads();
					return;
				}
				
				// For long name "Genesis", chapter 1 and verse 3 the title becomes "Genesis 1,3 "
				// followed by the verse text, giving visible progress.
				string[] title = new string[7];
				title[0] = book_name;
				title[1] = " ";
				title[2] = cnumber.Value;
				title[3] = ",";
				title[4] = vnumber.Value;
				title[5] = " ";
				title[6] = verses.InnerText;
				this.Text = string.Concat(title);
				
				// Called for every verse, with the same book number and names for all verses of
				// one book.
				NewBible.SetAttributeOnBIBLEBOOK(bnumber.Value, attBibleBook.bname, book_name);
				NewBible.SetAttributeOnBIBLEBOOK(bnumber.Value, attBibleBook.bsname, book_name_short);
			}
			catch(Exception ex)
			{
				// A failed lookup or builder call shows only in the title bar; the worker goes on
				// with the next verse.
				this.Text = ex.Message;
			}//Ende OnVersesAdded
		}
		
		/// <summary>
		/// Raised by a worker when its conversion ends. Runs on the window thread, enables Start
		/// and Save again, then either reports the builder's error flag or offers to save.
		/// </summary>
		private void OnConvertFinished(object sender, System.EventArgs e)
		{
			if(InvokeRequired)
			{
				// Invoke waits until the handler has run, so the worker thread ends only after the
				// user has answered the dialogs below.
				Invoke(new EventHandler(OnConvertFinished), new object[] {sender, e});
				return;
			}
			// OnVersesAdded dropped the builder for a book without a template entry.
			if(NewBible == null) return;
			buttonStart.Enabled = true;
			buttonSave.Enabled = true;
			// hasError is read from the builder, which may hold output of earlier runs when it was
			// kept.
			if(NewBible.hasError) 
				MessageBox.Show("Es ist ein Fehler bei der Konvertierung aufgetreten! Bitte kontrollieren Sie die Source-Datei!","Zefania XML Textkonverter");
			else
			{
				DialogResult message =	MessageBox.Show("Möchten Sie das Ergebnis der Konvertierung speichern?",
					"Zefania XML Textkonverter",
					MessageBoxButtons.YesNo);
				// This opens the same save dialog as the Save button and then drops the builder. It
				// is called directly, as PerformClick does nothing while the template tab hides the
				// button.
				if(message == DialogResult.Yes) buttonSave_Click(buttonSave, EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// Starts one conversion for the type selected in listBoxFileTyp. The shared builder is
		/// created if needed and its events wired; then both buttons are disabled. A worker object
		/// is built on this thread with the current list contents and options and run on a new
		/// thread. An empty source list returns at once.
		/// </summary>
		private void buttonStart_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(listBoxSourceFiles.Items.Count == 0 ) return;
				// Relative paths used by the builder and the workers then resolve against the
				// executable's folder, even after a file dialog has moved the current directory.
				Directory.SetCurrentDirectory(AppDir);
                
				// Die Instanz NewBible muss nach einem Neustart der Bibelkonvertierung neu initialisiert werden
				if (NewBible == null) 
					NewBible = new ZefBibleBuilder( AppDir + "\\" + "snames.xml");
				// A kept builder already has the handlers, so they are taken off before they are added.
				NewBible.OnVersesAdded -= new ZefBibleBuilder.OnVersesAddedEventHandler(this.OnVersesAdded);
				NewBible.OnMessage -= new ZefBibleBuilder.OnMessageEventHandler(this.NewBible_OnMessage);
				NewBible.OnVersesAdded += new ZefBibleBuilder.OnVersesAddedEventHandler(this.OnVersesAdded);
                NewBible.OnMessage +=new ZefBibleBuilder.OnMessageEventHandler(this.NewBible_OnMessage);
				
				// The buttons are disabled before the worker starts, so that a short conversion,
				// whose OnConvertFinished enables them again, leaves them enabled.
				buttonStart.Enabled = false;
				buttonSave.Enabled =false;

				// Case numbers follow the order in which WinForm_Load adds entries to
				// listBoxFileTyp. With no selection the index is -1, no case runs, and Start and
				// Save stay disabled.
				switch (listBoxFileTyp.SelectedIndex)
				{
					case 0:
						// The worker copies the list items in its constructor, which runs here on
						// the window thread.
						ThreadWithOsis workerOsis = new ThreadWithOsis(this.listBoxSourceFiles,NewBible);
						workerOsis.FinishedEvent +=new ThreadWithOsis.FinishedEventHandler(this.OnConvertFinished);
						ConvertOsis = new Thread(new ThreadStart(workerOsis.ConvertOsis));
						ConvertOsis.Start();
						break;

					case 1:
						ThreadWithUnbound workerUnbound = new ThreadWithUnbound(this.listBoxSourceFiles,NewBible);
						workerUnbound.FinishedEvent +=new ThreadWithUnbound.FinishedEventHandler(this.OnConvertFinished);
						ConvertUnbound = new Thread(new ThreadStart(workerUnbound.ConvertUnbound));
						ConvertUnbound.Start();
						break;

					case 2:
						// ref passes the field itself, but the worker stores a copy of the current
						// reference, so a later NewBible = null on the form does not reach the
						// running worker.
						ThreadWithVpl workerVPL = new ThreadWithVpl(this.listBoxSourceFiles,ref NewBible, this.dsBnames,":");
						workerVPL.FinishedEvent +=new ThreadWithVpl.FinishedEventHandler(this.OnConvertFinished);
						 ConvertVPL = new Thread(new ThreadStart(workerVPL.ConvertVpl));
						ConvertVPL.Start();
						break;

					case 3:
						ThreadWithHFA workerHFA = new ThreadWithHFA(this.listBoxSourceFiles,ref NewBible, this.dsBnames,":");
						workerHFA.FinishedEvent +=new ThreadWithHFA.FinishedEventHandler(this.OnConvertFinished);
						 ConvertHFA = new Thread(new ThreadStart(workerHFA.ConvertHFA));
						 // The header values are set before the thread starts, so they are on the
						 // builder before the worker reads the source.
						 WriteInfo_hfa2();
						ConvertHFA.Start();
						break;	
					
					case 4:
						// EncodingName is set on the shared builder and stays there for later runs
						// that reuse it.
						NewBible.EncodingName = comboBoxEncodings.Text;
						// The short name chosen in comboBoxBookNames is mapped to a book number
						// using the German name table.
						string book_number = MapBnames.GetBookNumberAsString(comboBoxBookNames.Text,"german");
						// The worker reads the list's SelectedItem now; with nothing selected it
						// holds null and fails inside its own try, so FinishedEvent is not raised.
						ThreadWith_eSword workereSword = new ThreadWith_eSword(this.listBoxSourceFiles,ref NewBible,this.dsBnames, 
							this.textBoxSwordPass.Text, book_number, this.checkBoxRtf2UniCode.Checked, this.checkBoxRawRtf.Checked);
						workereSword.FinishedEvent +=new ThreadWith_eSword.FinishedEventHandler(this.OnConvertFinished);
						ConverteSword= new Thread(new ThreadStart(workereSword.ConverteSword)); 
						ConverteSword.Start();
						break;

					case 5:
						ThreadWithAufbruch workerAufbruch = new ThreadWithAufbruch(this.listBoxSourceFiles,ref NewBible);
						workerAufbruch.FinishedEvent +=new ThreadWithAufbruch.FinishedEventHandler(this.OnConvertFinished);
						ConvertAufbruch = new Thread(new ThreadStart(workerAufbruch.ConvertAufbruch));
						ConvertAufbruch.Start();
						break;

					case 6:
						// Source type 6 uses a separate name file in the template folder instead
						// of the editable template table.
						ThreadWithEUE workerEUE = new ThreadWithEUE(this.listBoxSourceFiles,ref NewBible, AppDir + "\\template\\sc_eue.xml");
						workerEUE.FinishedEvent +=new ThreadWithEUE.FinishedEventHandler(this.OnConvertFinished);
						ConvertEUE = new Thread(new ThreadStart(workerEUE.ConvertEUE));
						ConvertEUE.Start();
						break;
				}//End switch
				}//End try
					catch(Exception)
						{
							// Any failure before the thread starts enables both buttons again
							// without a message.
							buttonStart.Enabled = true;
							buttonSave.Enabled =true;
						}
			}
		
		/// <summary>
		/// Order matters here. AppDir is set first because makeTemplates and readBookNames build
		/// paths from it. The BUCH table and its typed columns exist before readBookNames, so
		/// ReadXml fills those columns. The type list is filled last, and setting its index then
		/// triggers the layout handler.
		/// </summary>
		private void WinForm_Load(object sender, System.EventArgs e)
		{
			AppDir = Path.GetDirectoryName(Application.ExecutablePath);
			SourceDir = AppDir + @"\source";
			ModulDir = AppDir + @"\zefmodule";
			// Preselects the first of the four code pages offered for type 4.
			comboBoxEncodings.SelectedIndex = 0;
			buttonSave.Enabled = false;
			TabVorlage = this.tabPage1;
			// The template tab is shown only while type 2 is selected;
			// listBoxFileTyp_SelectedIndexChanged adds it back.
			tabControl1.TabPages.Remove(this.TabVorlage);
			this.comboBoxBookNames.Items.Clear();
			ArrayList BookNamesShort;
			// "alles" comes first in the combo box, followed by the German short names in the
			// order the name table returns them.
			MapBnames.GetShortBookNamesList(out BookNamesShort,"german",biblePortion.all); 
			
			this.comboBoxBookNames.Items.Add ("alles");
			foreach(string bookname in BookNamesShort) comboBoxBookNames.Items.Add(bookname);

			// These header values go only to this first builder; builders created later in
			// buttonStart_Click or buttonXmlBibel_Click do not get them.
			NewBible.SetAttributeOnXMLBIBLE(attXmlBible.version, "2.0.0.0");
			NewBible.SetAttributeOnXMLBIBLE(attXmlBible.status, "v");
			NewBible.SetDublinCore(dublinCore.title,"holy bible");
			NewBible.SetDublinCore(dublinCore.creator,"Your Organisation");
			NewBible.SetDublinCore(dublinCore.identifier, "Zefania XML Bible Markup Language");
			// Gives the current day as four-digit year, month and day joined by hyphens.
			string date = string.Format("{0:yyyy-MM-dd}", System.DateTime.Today);
			NewBible.SetDublinCore(dublinCore.date,date);
			// Cleared so that closing without a conversion asks no question.
			NewBible.isChanged = false;


			dsBnames.Tables.Add("BUCH");
			Buch = dsBnames.Tables["BUCH"];
			Buch.RowChanged += new DataRowChangeEventHandler(this.Row_Changed);
			Buch.Columns.Add("Buchnummer" );
			Buch.Columns.Add("BuchKurz" );
			Buch.Columns.Add("BuchLang");
			// Set before any row exists; a template whose book number is not numeric or lies
			// outside -32768 to 32767 fails in ReadXml, and readBookNames shows that in the title
			// bar.
			Buch.Columns["Buchnummer"].DataType = Type.GetType("System.Int16");


			// Runs before readBookNames, so on first start the default german.xml has been written
			// if the name table lists that language.
			makeTemplates();
			readBookNames();
			// ReadXml raised Row_Changed for each loaded row, which marked the template as
			// changed; that flag and the button are reset here.
			buttonVorlageSpeich.Enabled = false;
			vorlageChanged = false;

			// Shows the version the builder reports for its library.
			statusBar1.Text = "CalveRix Version: " + NewBible.DllVersion;
			
			this.listBoxFileTyp.Refresh();
			this.listBoxFileTyp.Items.Add("OSIS");
			this.listBoxFileTyp.Items.Add("Unbound");
			this.listBoxFileTyp.Items.Add("Verses per Line");
			this.listBoxFileTyp.Items.Add("SmartCard HFA 2"); 
			this.listBoxFileTyp.Items.Add("e-Sword");
			this.listBoxFileTyp.Items.Add("Aufbruch ins Leben");
			this.listBoxFileTyp.Items.Add("EÜ 3-460-01015-0");
			this.listBoxFileTyp.Focus();
			// Setting the index raises SelectedIndexChanged, which arranges the controls for type
			// 0.
			this.listBoxFileTyp.SelectedIndex = 0;
			listBoxFileTyp.Refresh();
		}
		
		/// <summary>
		/// Lets the user add source files from SourceDir. New names are added after the ones
		/// already listed, so a file picked twice appears twice and is converted twice.
		/// </summary>
		private void buttonDateien_Click(object sender, System.EventArgs e)
		{
			openFileDialog1.InitialDirectory = SourceDir;
			openFileDialog1.Filter = "Alle Dateien (*.*)|*.*";
			openFileDialog1.Title = "Quelldatei(en) auswählen";
			if(openFileDialog1.ShowDialog()==DialogResult.OK)
			{
				listBoxSourceFiles.Items.AddRange(openFileDialog1.FileNames);
				// FileName is the first selected file, so SourceDir becomes the folder of the
				// selection.
				SourceDir = Path.GetDirectoryName(openFileDialog1.FileName);
			}
		}
		
		/* internal function for converting Sword-Pass */
		string GetSwordPassFromHex(string HexPass,string encoding)
		{
			// Turns space-separated hex bytes into a string using the named code page. For "41 4F"
			// the pieces "41" and "4F" give bytes 65 and 79, each decoded on its own and appended,
			// so one character results per byte for single-byte code pages.
			try
			{
				System.Text.Encoding passEncoding = System.Text.Encoding.GetEncoding(encoding);
				string password = "";
				byte[] bpass = new Byte[1];
				char[] s = {' '};

				// Splitting on single spaces means two spaces in a row give an empty piece; that
				// piece, or a value above FF, makes Convert.ToByte throw, and the catch then
				// returns the exception message as the result.
				string[] pass = HexPass.Split(s);
				foreach (string p in pass)
				{
					byte b = Convert.ToByte(p,16);
					bpass[0] = b;
					password += passEncoding.GetString(bpass);
				}
				return password;
			}
			catch (Exception ex)
			{return ex.Message;}
		}
		
		/// <summary>
		/// Saves the shared builder to a file the user chooses. The XML goes to a temporary file
		/// beside the target, and SpitzeKlammern copies it to the target with escaped brackets
		/// restored. On success the builder and the source list are dropped so the next Start
		/// begins a new Bible. Cancelling the dialog changes nothing.
		/// </summary>
		private void buttonSave_Click(object sender, System.EventArgs e)
		{
			saveFileDialog1.InitialDirectory = ModulDir;
			if(saveFileDialog1.ShowDialog()==DialogResult.OK)
			{
				// ModulDir briefly holds the full file path and is cut back to its folder after
				// the save.
				ModulDir= saveFileDialog1.FileName;
				bool saved;
				try
				{
					// For bible.xml the temporary file is bible.~tmp in the same folder.
					NewBible.SaveBible(Path.ChangeExtension(ModulDir,"~tmp"));
					saved = SpitzeKlammern(Path.ChangeExtension(ModulDir,"~tmp"),ModulDir);
				}
				catch (Exception) { saved = false; }
				
				// Keeps only the folder, so the next save and open dialogs start there.
				ModulDir = Path.GetDirectoryName(ModulDir);
				if(!saved)
				{
					// The builder and the source list stay, so the result can be saved again.
					NewBible.isChanged = true;
					MessageBox.Show("Die Bibel konnte nicht gespeichert werden!","Zefania XML Textkonverter");
					return;
				}
				// Um in einer Sitzung mehrere verschiedene Quell-Dateien
				// abarbeiten zu können, kann man anschließend die NewBible=null; setzen
				NewBible = null;
				listBoxSourceFiles.Items.Clear();
			}
		}
		
		/// <summary>
		/// Copies the file line by line and turns &amp;lt; and &amp;gt; back into angle brackets.
		/// Any exception gives false; since the delete comes last, a failure leaves the temporary
		/// file in place.
		/// </summary>
		private bool SpitzeKlammern(string path, string target)
		{
			StreamReader srte = null;
			StreamWriter swri = null;
			try
			{
				srte = File.OpenText( path);
				swri = File.CreateText(target);
				string tempstr;
				while ((tempstr=srte.ReadLine())!=null)
				{
					// Plain text replacement: a line holding &lt;br/&gt; is written as <br/>,
					// whatever element or attribute it stood in.
					tempstr = tempstr.Replace("&lt;","<");
					tempstr = tempstr.Replace("&gt;",">");
					swri.WriteLine(tempstr);
				}
				// Both streams are closed before the delete, since an open reader keeps the file
				// in use; the second Close in finally has no further effect.
				srte.Close();
				swri.Close();
				File.Delete(path);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				if (srte != null) srte.Close();
				if (swri != null) swri.Close();
			}
		}

		private void WinForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Beim Schließen der Anwenung SuspendThreads()
			// um keine verwaisten Arbeitsprozesse zu lassen.
			SuspendConvertingThreads();
			string sMeldung="Möchten Sie das Ergebnis der Konvertierung speichern?";
			string sKopf = "Zefania XML Textkonverter";
			MessageBoxButtons buttons = MessageBoxButtons.YesNoCancel;
			
			try
			{
				// Only an unsaved builder raises the question; No closes without saving and leaves
				// the threads suspended until Main ends the process.
				if (NewBible!=null && NewBible.isChanged)
				{
					DialogResult result =	MessageBox.Show(this,sMeldung,sKopf,buttons,MessageBoxIcon.Question,MessageBoxDefaultButton.Button1);
					// Prüfung der Benutzereingabe
					if ( result == DialogResult.Yes ) 
					{
						// Hier kommen alle Code-Bausteine rein, welche beim Speichern
						// der Elemente ablaufen sollen
						AbortConvertierungThreads();
						this.buttonSave.Enabled =true;
						// Uses the same dialog and temporary-file path as the Save button; if the
						// user cancels that dialog nothing is saved and the form still closes.
						this.buttonSave_Click(this.buttonSave, EventArgs.Empty);
						
						// The template question comes only after Yes for the Bible. The chosen
						// file gets the table via WriteXml, while TemplateName keeps its old
						// value.
						if (vorlageChanged)
							if (MessageBox.Show("Möchten Sie die Änderung in der Vorlage für Buchkennungen speichern?","Zefania XML Textkonverter",MessageBoxButtons.YesNo)==DialogResult.Yes)
							{
								if (saveFileDialog2.ShowDialog()==DialogResult.OK)
									dsBnames.WriteXml(saveFileDialog2.FileName);
							}
					}			
					if (result == DialogResult.Cancel) 
					{
						// Hier kommen alle Code-Bausteine rein, welche abgebrochen 
						// werden soll, so das man im Programm weiterarbeiten kann.
						ResumesConvertierungThreads();
						// Keeps the window open with the workers running again.
						e.Cancel = true;
						return;
					}
				}
			}
				//try abgeschlossen
			catch(Exception)
			{}//Ende WinForm_Closing
		} //WinForm_Ende

		/// <summary>
		/// In a multi-selection SelectedItem is the first selected entry, so one key press removes
		/// one file.
		/// </summary>
		private void listBoxSourceFiles_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Delete) 
				listBoxSourceFiles.Items.Remove(listBoxSourceFiles.SelectedItem);
		}
		
		/// <summary>
		/// Replaces the shared builder with one loaded from an existing XML Bible, so the next
		/// conversion adds to it. The old builder is replaced without a question about unsaved
		/// changes, the header values from WinForm_Load are not applied, and the event handlers are
		/// attached at the next Start. Cancel keeps the old builder.
		/// </summary>
		private void buttonXmlBibel_Click(object sender, System.EventArgs e)
		{
			// openFileDialog1 is shared with buttonDateien_Click, so each handler sets its own
			// title, filter and folder before showing it.
			openFileDialog1.Title = "Zefania XML Bibelmodul öffen";
			openFileDialog1.Filter = "Zefania XML|*.xml";
			openFileDialog1.InitialDirectory = ModulDir;
			if(openFileDialog1.ShowDialog()==DialogResult.OK)
			{
				string mod_name = openFileDialog1.FileName;
				NewBible = new ZefBibleBuilder(mod_name,AppDir + "\\" + "snames.xml");		
				ModulDir = Path.GetDirectoryName(mod_name);
			}
		}
		
		/// <summary>
		/// ReadXml adds the rows of the template to the existing BUCH table, matching the element
		/// names written by makeTemplates. Callers that load a different template clear the set
		/// first. A failure shows in the title bar and leaves the grid as it was.
		/// </summary>
		private void readBookNames()
		{
			try
			{
				dsBnames.ReadXml(AppDir + "\\template\\" + TemplateName);
				dataGrid1.DataSource = dsBnames;
				dataGrid1.DataMember = "BUCH";
				dataGrid1.CaptionText = dataGrid1.DataMember;
			}
			catch (Exception ex) { this.Text = ex.Message;}
		}
			
		/// <summary>
		/// Fires for every added or changed row, including rows loaded by ReadXml, so callers that
		/// read a template reset the flag and the button afterwards.
		/// </summary>
		private void Row_Changed(Object ob, DataRowChangeEventArgs e)
		{
			
			this.label1.Text = TemplateName;
			vorlageChanged = true;
			this.buttonVorlageSpeich.Enabled = true;				
		}
		/// <summary>
		/// Only the file name chosen in the dialog is used: the table is always written into
		/// AppDir\template under that name, which becomes the current TemplateName.
		/// </summary>
		private void buttonVorlageSpeich_Click(object sender, System.EventArgs e)
		{
			saveFileDialog2.InitialDirectory = AppDir + @"\template\";
			if(saveFileDialog2.ShowDialog()==DialogResult.OK)
			{
				TemplateName= Path.GetFileName(saveFileDialog2.FileName);
				label1.Text = TemplateName;
				dsBnames.WriteXml(AppDir + @"\template\" + TemplateName);
				vorlageChanged = false;
				this.buttonVorlageSpeich.Enabled = false;
			}
		}
		/// <summary>
		/// For each language description in the name table, writes
		/// AppDir\template\&lt;language&gt;.xml unless that file exists, so templates the user
		/// edited are kept. Each file has a Buchnamen root with one BUCH element per book. A
		/// missing template folder makes CreateText throw; the title bar shows the message and the
		/// remaining languages are skipped.
		/// </summary>
		private void makeTemplates() 
		{
			try
			{
				StreamWriter wrvorl;
				ArrayList templates;
				string templateSuffix = ".xml";
				MapBnames.GetDescriptionList(out templates);
				
				foreach (string Lang in templates)
					if (File.Exists(AppDir + @"\template\" + Lang + templateSuffix)) {}
					else
					{
						wrvorl = File.CreateText(AppDir + @"\template\" + Lang + templateSuffix);
						wrvorl.WriteLine("<Buchnamen>");
						ArrayList BookNamesLong, BookNamesShort;
						MapBnames.GetLongBookNamesList(out BookNamesLong, Lang, biblePortion.all); 
						MapBnames.GetShortBookNamesList(out BookNamesShort, Lang, biblePortion.all); 
						// The long and short lists are read by the same index x, so the x-th long
						// name is paired with the x-th short name, and the book number is looked
						// up from that short name.
						for (int x = 0;x < BookNamesLong.Count;x++)
						{
							wrvorl.WriteLine("<BUCH>");
							wrvorl.WriteLine("<Buchnummer>" + MapBnames.GetBookNumberAsString(BookNamesShort[x].ToString(),Lang) + "</Buchnummer>");
							wrvorl.WriteLine("<BuchKurz>" + BookNamesShort[x].ToString() + "</BuchKurz>");
							wrvorl.WriteLine("<BuchLang>" + BookNamesLong[x].ToString() + "</BuchLang>");
							wrvorl.WriteLine("</BUCH>");
						}
						wrvorl.WriteLine("</Buchnamen>");
						wrvorl.Close();
					}
			}
			catch (Exception ex) { this.Text = ex.Message;}
		}
		/// <summary>
		/// Loads another template file. Only its file name is kept, and readBookNames reads it from
		/// AppDir\template; with several files selected only the first one counts. The set is
		/// cleared first so rows of the old template do not remain, and the changed flag is reset
		/// after loading because reading raised Row_Changed.
		/// </summary>
		private void buttonVorlage_Click(object sender, System.EventArgs e)
		{
			openFileDialog2.InitialDirectory = AppDir + @"\template\";

			if(this.openFileDialog2.ShowDialog()==DialogResult.OK)
			{
				TemplateName= Path.GetFileName(openFileDialog2.FileName);
				label1.Text = TemplateName;
				dsBnames.Clear();
				readBookNames();
				this.buttonVorlageSpeich.Enabled = false;
				vorlageChanged = false;
			}
		}

		private void listBoxFileTyp_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// All type-specific controls are hidden and all buttons enabled first, Save only when
			// there is a Bible to save. Each type block below then changes only what it needs.
			linkLabel1.Visible = false;
			// MultiExtended is the default here; type 4 narrows it to one selection below.
			listBoxSourceFiles.SelectionMode = SelectionMode.MultiExtended;
			checkBoxRawRtf.Visible = false;
			checkBoxRtf2UniCode.Visible = false;
			comboBoxEncodings.Visible = false;
			labelSwordPass.Visible = false;
			textBoxSwordPass.Visible= false;
			comboBoxBookNames.Visible = false;
			// Save stays disabled while no builder exists, for example after a save has dropped
			// it.
			buttonSave.Enabled = NewBible != null;
			buttonStart.Enabled = true;
			buttonXmlBibel.Enabled = true;
			buttonDateien.Enabled = true;
			this.listBoxSourceFiles.Enabled = true;
			// The tab is removed on every change, so type 2 never adds it a second time.
			if(TabVorlage != null) tabControl1.TabPages.Remove(this.TabVorlage);

			//HFA = Hoffnung für alle
			if(listBoxFileTyp.SelectedIndex == 3)// Smart_HFA
			{
				// When found, the list holds two status lines; they pass the non-empty check in
				// buttonStart_Click, and ThreadWithHFA passes the first of them to SmartHFACard.
				if (File.Exists(@"C:\Programme\BibelCarD\DB\Verse.DB"))
				{
					listBoxSourceFiles.Items.Clear();
					listBoxSourceFiles.Items.Add("Bibel Card 2.0-HFA gefunden!");
					listBoxSourceFiles.Items.Add("Zum Konvertieren 'Start' drücken.");
					buttonDateien.Enabled = false;
					this.listBoxSourceFiles.Enabled = false;
					this.labelSwordPass.Visible = false;
					this.textBoxSwordPass.Visible = false;
					this.comboBoxBookNames.Visible = false;
				}
				else
				{
					// When not found, Start, Save, the XML button and the source button are
					// disabled, leaving one status line.
					listBoxSourceFiles.Items.Clear();
					listBoxSourceFiles.Items.Add("Bibel Card 2.0-HFA nicht gefunden!");
					buttonSave.Enabled = false;	
					buttonStart.Enabled = false;
					buttonXmlBibel.Enabled = false;
					buttonDateien.Enabled = false;
				}
			}
			/* Bitte beachten:Die Datei "SNAMES.xml" muss sich im Programmverzeichnis befinden
			 *		SNAMES.xml - ENGLISH//SNAMES.xml - FRENCH//SNAMES.xml - GERMAN 
			 */
			if(listBoxFileTyp.SelectedIndex == 2) // VPL
			{
				// Type 2 reads book names from the template table, so the template tab is shown
				// for editing.
				if(TabVorlage != null) tabControl1.TabPages.Add(this.TabVorlage);
				listBoxSourceFiles.Items.Clear();
				this.labelSwordPass.Visible = false;
				this.textBoxSwordPass.Visible = false;
				this.comboBoxBookNames.Visible = false;
				buttonDateien.Enabled = true;
				this.listBoxSourceFiles.Enabled = true;
			}

			if(listBoxFileTyp.SelectedIndex == 0) // OSIS
			{
				listBoxSourceFiles.Items.Clear();
				this.labelSwordPass.Visible = false;
				this.textBoxSwordPass.Visible = false;
				this.comboBoxBookNames.Visible = false;
				buttonDateien.Enabled = true;
				this.listBoxSourceFiles.Enabled = true;
			}

			if(listBoxFileTyp.SelectedIndex ==1)
			{
				listBoxSourceFiles.Items.Clear();
				this.labelSwordPass.Visible = false;
				this.textBoxSwordPass.Visible = false;
				this.comboBoxBookNames.Visible = false;
				buttonDateien.Enabled = true;
				this.listBoxSourceFiles.Enabled = true;
			}

			if(listBoxFileTyp.SelectedIndex == 4)
			{
				// One selection only, because ThreadWith_eSword converts just the selected module.
				listBoxSourceFiles.SelectionMode = SelectionMode.One;
				listBoxSourceFiles.Items.Clear();
				ListESwordModuls();
				this.labelSwordPass.Visible = true;
				this.textBoxSwordPass.Visible = true;
				this.comboBoxBookNames.Visible = true;
				this.checkBoxRtf2UniCode.Visible = true;
				this.comboBoxEncodings.Visible = true;
				this.checkBoxRawRtf.Visible = true;
				buttonDateien.Enabled = true;
				this.listBoxSourceFiles.Enabled = true;
			}

			if(listBoxFileTyp.SelectedIndex == 5) //Aufbruch ins Leben - bibel\at\B001K001.htm
			{
				string SmartCardPath ="";
				bool cardFound = false;
				// Drive names such as "C:\" end with a backslash, so plain concatenation forms the
				// full path. Each drive checked before the first hit gets its own status line.
				string[] drives = Environment.GetLogicalDrives();
				listBoxSourceFiles.Items.Clear();
				foreach (string drive in drives)
				{
					if(!drive.StartsWith("A")) // ich überspringe absichtlich das A: Laufwerk, damit es nicht sinnlos von GetLogicalDrives liest
					{
						if (File.Exists(drive + @"bibel\at\B001K001.htm"))
						{
							SmartCardPath=drive + @"bibel\";
							listBoxSourceFiles.Items.Add(drive + @"bibel\at\B001K001.htm -- OK!");
							cardFound = true;
							break;
						}
						else
							listBoxSourceFiles.Items.Add(drive + @"bibel\at\B001K001.htm -- NEIN!");
					}
				}// Ende foreach für alle Laufwerke
				// The worker scans the drives again itself, so only the fact that the card was
				// found is used here.
				if(cardFound)
				{
					listBoxSourceFiles.Items.Add("SmartCard \"Aufbruch ins Leben\" Gute Nachricht Bibel gefunden!");
					listBoxSourceFiles.Items.Add("Zum Konvertieren 'Start' drücken.");
					buttonDateien.Enabled = false;
					this.listBoxSourceFiles.Enabled = false;
					this.labelSwordPass.Visible = false;
					this.textBoxSwordPass.Visible = false;
					this.comboBoxBookNames.Visible = false;
					this.buttonXmlBibel.Enabled = false;
				}
				else
				{
					listBoxSourceFiles.Items.Add("SmartCard \"Aufbruch ins Leben\" Gute Nachricht Bibel leider nicht gefunden :(");
					// Shows the link and disables every button, so nothing can be started for this
					// type.
					this.linkLabel1.Visible = true;
					this.buttonSave.Enabled = false;	
					this.buttonStart.Enabled = false;
					this.buttonXmlBibel.Enabled = false;
					this.buttonDateien.Enabled = false;
				}
			}//End (FilteTyp == 5) //Aufbruch ins Leben

			if(listBoxFileTyp.SelectedIndex == 6) //Einheitsübersetzung - atx\AMOS001.HTM bzw. at\AMOS001.HTM
			{
				// Vor Jahren wurde einmal die Bibel der Einheitsübersetzung als HTML-Bibel heruntergeladen
				// und auf CD gebrannt: 
				// http://bibel.katechumenat.at/html/

				string SmartCardPath ="";
				bool cardFound = false;
				string[] drives = Environment.GetLogicalDrives();
				listBoxSourceFiles.Items.Clear();
				foreach (string drive in drives)
					if(!drive.StartsWith("A")) // überspringen des unnötigen Lese-Versuches auf dem A:
					{
						// On one drive the atx folder is checked before at; a drive with neither
						// adds one status line.
						if (File.Exists(drive + @"atx\AMOS001.HTM"))
						{
							SmartCardPath=drive + @"";
							listBoxSourceFiles.Items.Add("Download von http://bibel.katechumenat.at/html/ gefunden!");
							cardFound = true;
							break;
						}
						else
							if (File.Exists(drive + @"at\AMOS001.HTM"))
						{
							SmartCardPath=drive + @"";
							listBoxSourceFiles.Items.Add(drive + @"at\AMOS001.HTM -- OK!");
							cardFound = true;
							break;
						}
						else
							listBoxSourceFiles.Items.Add(drive + @"at\AMOS001.HTM -- NEIN!");
					}// ende foreach
					
				if(cardFound)
				{
					listBoxSourceFiles.Items.Add("Einheitsübersetzung gefunden!");
					listBoxSourceFiles.Items.Add("Zum Konvertieren 'Start' drücken.");
					buttonDateien.Enabled = false;
					this.listBoxSourceFiles.Enabled = false;
					this.labelSwordPass.Visible = false;
					this.textBoxSwordPass.Visible = false;
					this.comboBoxBookNames.Visible = false;
					this.buttonXmlBibel.Enabled = false;
				}
				else
				{
					// Start stays enabled here; ThreadWithEUE then finds no drive and passes an
					// empty source to SC_EUEToZef.
					listBoxSourceFiles.Items.Add("SmartCard \"Suchen.Und Finden\" Einheitsübersetzung leider nicht gefunden. :(");
				}
			}
		}//xmlFileTyp.SelectedIndexChanged Ende

		/// <summary>
		/// Fills the source list with the .bbl files of a fixed program folder. A missing folder
		/// makes GetFiles throw, and the exception text goes to the title bar, leaving the list
		/// empty.
		/// </summary>
		private	void ListESwordModuls()
		{
			try 
			{
				string[] files = Directory.GetFiles(@"C:\Programme\e-Sword",  "*.bbl");
				foreach (string fileName in files)
				{
					listBoxSourceFiles.Items.Add(fileName);
				}
			} 
			catch (Exception ex)
			{
				this.Text = "The process failed:" + ex.ToString();
			}
		}

		/// <summary>
		/// Writes fixed header and metadata values for source type 3 onto the shared builder;
		/// contributors gets the current Windows user name.
		/// </summary>
		private void WriteInfo_hfa2() // Hoffnung für Alle _SmartCard_2
		{
				NewBible.SetAttributeOnXMLBIBLE(attXmlBible.version, "2.0.0.0");
				NewBible.SetAttributeOnXMLBIBLE(attXmlBible.status, "v");
				NewBible.SetAttributeOnXMLBIBLE(attXmlBible.biblename, "Hoffnung für Alle SC2");
				NewBible.SetAttributeOnXMLBIBLE(attXmlBible.revision, "0");
				NewBible.SetAttributeOnXMLBIBLE(attXmlBible.type, "x-bible");
				//Dublin Core Standards
				NewBible.SetDublinCore(dublinCore.title,"Heilige Schrift");
				NewBible.SetDublinCore(dublinCore.creator,"Private");
				NewBible.SetDublinCore(dublinCore.identifier, "Zefania XML Bible Markup Language");
				string date = string.Format("{0:yyyy-MM-dd}", System.DateTime.Today);
				NewBible.SetDublinCore(dublinCore.date,date);
				NewBible.SetDublinCore(dublinCore.language,"Hoffnung für Alle SC2");
				NewBible.SetDublinCore(dublinCore.source,"Bibel Card 2.0 - Best.-Nr 198 210");
				NewBible.SetDublinCore(dublinCore.type,"HFAsc2");
				NewBible.SetDublinCore(dublinCore.format,"GER");
				NewBible.SetDublinCore(dublinCore.subject,"Die Bibelübersetzung Hoffnung für Alle ist eine sogenannte kommunikative Bibelübersetzung. "
					+ "Hierzu wurden die bekannten griechischen und hebräischen Urtexte des Alten und Neuen Testament der Bibel gesichtet und übersetzt. Diese Übersetzung legt mehr Wert auf inhaltliche Verständlichkeit als auf Worttreue.");
				NewBible.SetDublinCore(dublinCore.publisher,"Brunnen-Verlag");
				NewBible.SetDublinCore(dublinCore.rights,"Brunnen-Verlag");
				NewBible.SetDublinCore(dublinCore.description,"Lese täglich in der Bibel");
				NewBible.SetDublinCore(dublinCore.contributors,Environment.UserName);
				NewBible.SetDublinCore(dublinCore.coverage,"bible");
				// Reset after the header is set, so these values alone do not count as unsaved
				// work when closing.
				NewBible.isChanged = false;
		}
		/// <summary>
		/// Pauses every started conversion thread while the closing question is open. All calls
		/// share one try, so the first thread that cannot be suspended, such as one that has
		/// already ended, makes the remaining calls skip.
		/// </summary>
		private void SuspendConvertingThreads()
		{
			try 
			{
				if(ConvertUnbound != null) ConvertUnbound.Suspend();
				if(ConvertOsis != null) ConvertOsis.Suspend();
				if(ConvertVPL != null) ConvertVPL.Suspend();
				if(ConvertHFA != null) ConvertHFA.Suspend();
				if(ConverteSword != null) ConverteSword.Suspend();
				if(ConvertAufbruch != null) ConvertAufbruch.Suspend();
				if(ConvertEUE != null) ConvertEUE.Suspend();
			}
			catch (Exception) {}
		}
		/// <summary>
		/// Stops the conversion threads when a book has no template entry and before saving on
		/// close; it shares the single try of the suspend helper.
		/// </summary>
		private void AbortConvertierungThreads()
		{
			try 
			{
				if(ConvertUnbound != null) ConvertUnbound.Abort();
				if(ConvertOsis != null) ConvertOsis.Abort();
				if(ConvertVPL != null) ConvertVPL.Abort();
				if(ConvertHFA != null) ConvertHFA.Abort();
				if(ConverteSword != null) ConverteSword.Abort();
				if(ConvertAufbruch != null) ConvertAufbruch.Abort();
				if(ConvertEUE != null) ConvertEUE.Abort();
			}
			catch (Exception) {}
		}

		/// <summary>
		/// Undoes SuspendConvertingThreads after the user cancels closing; the first call that
		/// throws skips the rest.
		/// </summary>
		private void ResumesConvertierungThreads()
		{
			try 
			{
				if(ConvertUnbound != null) ConvertUnbound.Resume();
				if(ConvertOsis != null) ConvertOsis.Resume();
				if(ConvertVPL != null) ConvertVPL.Resume();
				if(ConvertHFA != null) ConvertHFA.Resume();
				if(ConverteSword != null) ConverteSword.Resume();
				if(ConvertAufbruch != null) ConvertAufbruch.Resume();
				if(ConvertEUE != null) ConvertEUE.Resume();
			}
			catch (Exception) {}
		}

		/// <summary>
		/// Opens the page with ordering information for the type 5 source in the default browser
		/// through the shell.
		/// </summary>
		private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start (@"http://project-site.example/SmartCard/Aufbruch");
		}

		/// <summary>
		/// Shows a message from the builder in the title bar after moving to the window thread; the
		/// next verse title in OnVersesAdded overwrites it.
		/// </summary>
		private void NewBible_OnMessage(object sender, EventArgs e, string message)
		{
			if(InvokeRequired)
			{
				Invoke(new ZefBibleBuilder.OnMessageEventHandler(NewBible_OnMessage), new object[] {sender, e, message});
				return;
			}
			this.Text = message;
		}


		#region ThreadClasses
		/// <summary>
		/// Worker for type 6: finds the drive holding the source and converts it with the name file
		/// passed in. buttonStart_Click subscribes FinishedEvent before starting the thread, so the
		/// event is not null when raised.
		/// </summary>
		public class ThreadWithEUE
		{
			private ZefBibleBuilder WorkBible;
			private ListBox FileList;
			private string pnames;
			public event FinishedEventHandler FinishedEvent;
			
			public ThreadWithEUE(ListBox InBox, ref ZefBibleBuilder inBible, string path2Names)
			{
				this.WorkBible = inBible;
				this.FileList = InBox;
				pnames = path2Names;
			}
			
			/// <summary>
			/// The first drive, A excluded, that holds either folder becomes the source, for
			/// example "C:\"; when none matches, source stays empty.
			/// </summary>
			public void ConvertEUE()
			{
				string source = "";
				string[] drives = Environment.GetLogicalDrives();
				foreach (string drive in drives)
				{
					if(!drive.StartsWith("A")) // überspringen des unnötigen Lese-Versuches auf dem A:
						// The web edition in atx is found as the window's card scan finds it.
						if (File.Exists(drive + @"atx\AMOS001.HTM") || File.Exists(drive + @"at\AMOS001.HTM"))
						{
							source = drive;
							break;
						}
				}

				WorkBible.SC_EUEToZef(source, pnames);
				EventArgs e = new EventArgs();
				FinishedEvent(this,e);
			}
		
			public delegate void FinishedEventHandler(object sender, EventArgs e);
		}

		/// <summary>
		/// Worker for type 5: finds the drive with the card's folder and converts it.
		/// </summary>
		public class ThreadWithAufbruch
		{
			private ZefBibleBuilder WorkBible;
			private ListBox FileList;
			public event FinishedEventHandler FinishedEvent;
			

			public ThreadWithAufbruch(ListBox InBox, ref ZefBibleBuilder inBible)
			{
				this.WorkBible = inBible;
				this.FileList = InBox;
			}
			
			public void ConvertAufbruch()
			{
				// ".." stays when no drive matches; buttonStart_Click has set the current
				// directory to AppDir, so it then names the parent of the program folder.
				string source = "..";
				string[] drives = Environment.GetLogicalDrives();
				foreach (string drive in drives)
				{
					if(!drive.StartsWith("A")) // überspringen des unnötigen Lese-Versuches auf dem A:
						if (File.Exists(drive + @"bibel\at\B001K001.htm"))
						{
							// For drive "C:\" this gives "C:\bibel".
							source = Path.Combine(drive, "bibel");
							break;
						}
				}

				WorkBible.AufbruchInsLebenToZef(source);
				EventArgs e = new EventArgs();
				FinishedEvent(this,e);
			}
		
			public delegate void FinishedEventHandler(object sender, EventArgs e);
		}//ThreadWithAufbruch -- Ende

		/// <summary>
		/// Worker for type 1: converts each listed file in list order into the same builder, then
		/// raises FinishedEvent.
		/// </summary>
		public class ThreadWithUnbound
		{
			private ZefBibleBuilder WorkBible;
			private ListBox FileList;
			private ArrayList Files;
			public event FinishedEventHandler FinishedEvent;
			

			public ThreadWithUnbound(ListBox InBox, ZefBibleBuilder inBible)
			{
				this.WorkBible = inBible;
				this.FileList = InBox;
				// A snapshot of the list items taken on the window thread when the worker is
				// built.
				this.Files = new ArrayList(InBox.Items);
			}
			
			public void ConvertUnbound()
			{
				// The items were copied on the form's thread, so the list may change meanwhile.
				foreach (string file in Files) 
				{
					WorkBible.UnBound2Zef(file);
				}
				EventArgs e = new EventArgs();
				FinishedEvent(this,e);
			}
		
			public delegate void FinishedEventHandler(object sender, EventArgs e);
		}//Ende class ThreadWithUnbound
		
		/// <summary>
		/// Worker for type 0: converts each listed file in list order into the same builder, then
		/// raises FinishedEvent.
		/// </summary>
		public class ThreadWithOsis
		{
			private ZefBibleBuilder WorkBible;
			private ListBox FileList;
			private ArrayList Files;
			public event FinishedEventHandler FinishedEvent;
			

			public ThreadWithOsis(ListBox InBox, ZefBibleBuilder inBible)
			{
				this.FileList = InBox;
				this.Files = new ArrayList(InBox.Items);
				this.WorkBible = inBible;
			}
			
			public void ConvertOsis()
			{
				foreach (string file in Files) 
				{
					WorkBible.OsisBible2Zef(file);
				}
				EventArgs e = new EventArgs();
				FinishedEvent(this,e);
			}
		
			public delegate void FinishedEventHandler(object sender, EventArgs e);

		}//End class ThreadWithOsis

		/// <summary>
		/// Worker for type 2: converts each listed file with the template table, so book names come
		/// from the template the user edited.
		/// </summary>
		public class ThreadWithVpl
		{
			private ZefBibleBuilder WorkBible;
			private ListBox FileList;
			private ArrayList Files;
			private string Sign;
			private DataSet Bnames;
			public event FinishedEventHandler FinishedEvent;
			

			public ThreadWithVpl(ListBox InBox, ref ZefBibleBuilder inBible, DataSet bnames, string sig)
			{
				this.FileList = InBox;
				this.Files = new ArrayList(InBox.Items);
				this.WorkBible = inBible;
				this.Bnames = bnames;
				this.Sign = sig;
			}
			
			public void ConvertVpl()
			{
				// An exception from a file is swallowed and FinishedEvent is then not raised, so
				// Start and Save stay disabled.
				try
				{
					foreach (string file in Files) 
					{
						WorkBible.CommonVpl2Zef(file,Bnames);
					}

					EventArgs e = new EventArgs();
					FinishedEvent(this,e);
				}
				catch(Exception)
				{
				}
			}
		
			public delegate void FinishedEventHandler(object sender, EventArgs e);
		}//Ende class ThreadWithVPL
		
		/// <summary>
		/// Worker for type 4: converts the single module selected when the worker was built, with
		/// password, book number and the two text options from the window.
		/// </summary>
		public class ThreadWith_eSword
		{
			private ZefBibleBuilder WorkBible;
			private ListBox FileList;
			private object SelectedFile;
			private string paswo, bookn;
			private bool rtf2utf8, rawrtf;
			private DataSet Bnames;
			public event FinishedEventHandler FinishedEvent;
			

			public ThreadWith_eSword(ListBox InBox, ref ZefBibleBuilder inBible, DataSet bnames, string pasw, string book, bool rtf2utf, bool rawtext)
			{
				this.FileList = InBox;
				this.SelectedFile = InBox.SelectedItem;
				this.WorkBible = inBible;
				this.Bnames = bnames;
				this.paswo = pasw;
				this.bookn = book;
				this.rtf2utf8 = rtf2utf;
				this.rawrtf = rawtext;
			}
			
			public void ConverteSword()
			{	
				// A null selection or a failing conversion is swallowed here and FinishedEvent is
				// not raised, leaving Start and Save disabled.
				try
				{
					string file=SelectedFile.ToString();
					WorkBible.eSwordtoZEef(file, paswo, bookn, rtf2utf8 ,rawrtf);

					EventArgs e = new EventArgs();
					FinishedEvent(this,e);
				}
				catch(Exception)
				{
				}
			}
		
			public delegate void FinishedEventHandler(object sender, EventArgs e);
		}//Ende class ThreadWith_eSword
		
		/// <summary>
		/// Worker for type 3: reads the card through SmartHFACard once, using the first list entry,
		/// then raises FinishedEvent.
		/// </summary>
		public class ThreadWithHFA
		{
			private ZefBibleBuilder WorkBible;
			private ListBox FileList;
			private ArrayList Files;
			private string Sign;
			private DataSet Bnames;
			public event FinishedEventHandler FinishedEvent;
			

			public ThreadWithHFA(ListBox InBox, ref ZefBibleBuilder inBible, DataSet bnames, string sig)
			{
				this.FileList = InBox;
				this.Files = new ArrayList(InBox.Items);
				this.WorkBible = inBible;
				this.Bnames = bnames;
				this.Sign = sig;
			}
			
			public void ConvertHFA()
			{
				try
				{
					foreach (string file in Files) 
					{
						// The list holds only status lines and SmartHFACard reads the card's fixed
						// folder, so the card is converted once.
						WorkBible.SmartHFACard(file); //smart card 
						break;
					}

					EventArgs e = new EventArgs();
					FinishedEvent(this,e);
				}
				catch(Exception)
				{
				}
			}
		
			public delegate void FinishedEventHandler(object sender, EventArgs e);
		}//Ende class ThreadWithHFA
		#endregion		

	}//Ende class WinForm
}
