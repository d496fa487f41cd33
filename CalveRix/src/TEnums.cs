namespace CalveRix
{
	/// <summary>
	/// Тыпы атрыбутаў урочышча Bible, Bookname, Chapter, Versenumber, Subtitle, у якіх зарэзерваваныя значэнні nt Newtestament, ot Oldtestament або apo Apocrypha.
	/// Types of attribute environment Bible, Bookname, Chapter, Versenumber, Subtitle, in which there are reserved values nt Newtestament, ot Oldtestament or apo Apocrypha.
	/// </summary>
	public enum biblePortion
	{
		/// <summary>
		/// Усе кнігі з свяшчэннага пісання.
		/// All scripture books.
		/// </summary>
		all, 
		/// <summary>
		/// Кнігі Старога Запавету.
		/// Old Testament scripture books. 
		/// </summary>
		ot,
		/// <summary>
		/// Кнігі Новага Запавету.
		/// New Testament scripture books.
		/// </summary>
		nt,
		/// <summary>
		/// Дадатковыя кнігі.
		/// Deuterocanonical books. 
		/// </summary>
		apo,
		/// <summary>
		/// Карыстальніцкае значэньне – усе кнігі Старога і Новага Запаветаў, але без дадатковых кніг.
		/// User-defined value - all books of the Old and New Testaments, but without the the Deuterocanonical books.
		/// </summary>
		allotnt
	};

	/// <summary>
	/// Дапушчальныя пазначэньні для кнігі з свяшчэннага пісання.
	/// Valid designations for the books of scripture.
	/// </summary>
	public enum attBibleBook { bname, bsname, bnumber};


	/// <summary>
	/// Дапушчальныя пазначэньні для атрыбутаў кораня ўражыща.
	/// Canonical attributes for Xml's root element in Bible.
	/// </summary>
	public enum attXmlBible { version, encrypted, status, biblename, revision, content, type};

  


	
	
	/// <summary>
	/// Дапушчальныя пазначэньні для атрыбутаў Дубліна Кора.
	/// Dublin core attributes.
	/// </summary>
	public enum dublinCore { 
		/// <summary>
		/// The numeric values of these members follow their declaration order, so inserting or
		/// reordering members shifts the value of every later member.
		/// </summary>
		title, 
		creator,
		subject, 
		description, 
		publisher, 
		contributors, 
		date, 
		type, 
		format, 
		identifier, 
		source, 
		language, 
		coverage, 
		rights };

}
