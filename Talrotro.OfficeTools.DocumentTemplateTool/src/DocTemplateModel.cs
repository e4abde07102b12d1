/*
 * Keeps the state behind a template picker: a template hierarchy, the full and filtered lists of
 * markets, players and model types built from it, the checked subsets, the search text and the
 * selected template. Assigning TemplateHeirarchy builds the full lists, checks every market and
 * player, builds the player folder tree and raises TemplateHeirarchyForDisplayChanged. FilterType,
 * FilterCustomDate, SearchText, UpdateFilter and Search all end in FilterAll. FilterAll sets each
 * template's isIncluded flag, may trim the other categories' available filters, and rebuilds the
 * folder tree. Recent template and tab are read and saved through optional ISetting objects.
 */
using Talrotro.Api.DataTypes;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.DocumentTemplateTool.Accessors;
using Talrotro.OfficeTools.DocumentTemplateTool.Model;
using Talrotro.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;

namespace Talrotro.OfficeTools.DocumentTemplateTool
{
	public class DocTemplateModel
	{
		const string PERSISTENT_DATA_KEY = "TemplateFavorites";
		const string LABEL_NAME_PREFIX = "";

		/// <summary>
		/// Rows of market sector and market name, copied row by row into _mapSectorToMarket by the
		/// constructor; the corporate and government sectors both map to "Fixed Income".
		/// </summary>
		readonly object[,] SecotrAndMarket;
		protected FavoritesModel _favorites;
		protected string _labelNamePrefix;
		Dictionary<CategoryFilterType, Action[]> _trimMap;

		internal FavoritesModel Favorites
		{
			get {return _favorites;}
			set {_favorites = value;}
		}							

		internal string LabelNamePrefix
		{
			get {return _labelNamePrefix;}
		}

		public delegate void ModelInitializedDelegate();

		public event SelectedTemplateChangedDelegate SelectedTemplateChanged;
		public event AcceptSearchButtonDelegate AcceptSearchButton;
		public event AcceptOKButtonDelegate AcceptOKButton;
		public event ModelInitializedDelegate ModelInitialized;
		public event UserSpecifiedNameChangedDelegate UserSpecifiedNameChanged;
        public DocTemplateModel()
            :this(null, null){}

        public DocTemplateModel(ISetting<string> recentTemplate, ISetting<int> recentTab)
		{
			_favorites = new FavoritesModel(PERSISTENT_DATA_KEY);
			_labelNamePrefix = LABEL_NAME_PREFIX;
			_recentTemplate = recentTemplate;
			_recentTab = recentTab;
			Calendar calendar = CultureInfo.InvariantCulture.Calendar;
			// The custom filter date starts six months before today, using the invariant calendar,
			// so choosing Custom before any date is set filters to that window.
			_fitlerCustDate = calendar.AddMonths(DateTime.Today, -6);
		    InitTrimMaps();
		    SecotrAndMarket = new object[,]
		        {
		            {MARKETSECTOR.MARKETSECTOR_COMDTY ,"Futures/Commodity"},
                    {MARKETSECTOR.MARKETSECTOR_CORP, "Fixed Income"},
                    {MARKETSECTOR.MARKETSECTOR_CURNCY, "Currency"},
                    {MARKETSECTOR.MARKETSECTOR_EQUITY, "Equity"},
                    {MARKETSECTOR.MARKETSECTOR_GOVT, "Fixed Income"},
		        };
		    // GetLength(0) is the row count, five here, and each row adds one entry;
		    // Dictionary.Add would throw if two rows shared a sector.
		    for (int i = 0; i < SecotrAndMarket.GetLength(0); i++)
		    {
		        _mapSectorToMarket.Add((MARKETSECTOR)SecotrAndMarket[i, 0], SecotrAndMarket[i, 1].ToString());
		    }

		}

        readonly Dictionary<MARKETSECTOR, string> _mapSectorToMarket = new Dictionary<MARKETSECTOR, string>();
        DbgTemplateHeirarchy _templateHeirarchy = new DbgTemplateHeirarchy(false);
		Dictionary<string,string> _displayTexts = new Dictionary<string,string>();
		ArrayList _marketsOrdered = new ArrayList();
		SortedList _markets = new SortedList();
		SortedList _players = new SortedList();
		SortedList _modelTypes = new SortedList();
		ArrayList _filteredOrderedMarkets = new ArrayList();
		SortedList _filteredPlayers = new SortedList();
		SortedList _filteredModelTypes = new SortedList();

		public DbgTemplateHeirarchy TemplateHeirarchy
		{
			get { return _templateHeirarchy; }
			// Order matters: InitMarkets and InitPlayers set the checked markets and players that
			// FilterAll reads, and UpdatePlayerFolder reads SelectedPlayers, which InitPlayers has
			// just set.
			set 
			{
				_templateHeirarchy = value;
				InitMarkets();
				InitPlayers();
				InitModelTypes();
				UpdatePlayerFolder();
				TemplateHeirarchyForDisplayChanged();
			}
		}

		/// <summary>
		/// Every market starts out checked through a copy of _markets, and the ordered lists follow
		/// the hierarchy's OrderDisplay. Display texts are keyed by id, and Add throws if two
		/// entries share an id.
		/// </summary>
		void InitMarkets()
		{
			Dictionary<string,object> hashDisplayOrder = new Dictionary<string,object>();
			foreach (string key in _templateHeirarchy.Categories.Keys)
			{
				hashDisplayOrder.Add(key, key);
				_markets[key] = key;
			}
			_checkedMarkets = _markets.Clone() as SortedList;
			_marketsOrdered.AddRange(_templateHeirarchy.OrderDisplay(hashDisplayOrder).ToArray());
			_filteredOrderedMarkets = _marketsOrdered.Clone() as ArrayList;
			foreach (object ob in _templateHeirarchy.DisplayTexts.Values)
			{
				DataModel.DbgService.TemplateLibraryReferencesR text = (DataModel.DbgService.TemplateLibraryReferencesR)ob;
				_displayTexts.Add(text.id, text.text);
			}
		}

		/// <summary>
		/// _checkedPlayers becomes the same SortedList instance as _players, not a copy; only
		/// _filteredPlayers gets its own clone.
		/// </summary>
		void InitPlayers()
		{
			foreach (string player in _templateHeirarchy.Players.Keys)
			{
				_players[player] = player;
			}
			_checkedPlayers = _players;
			_filteredPlayers = _players.Clone() as SortedList;
		}

		/// <summary>
		/// Model types are keyed by their ToString text. _checkedModelTypes is not set here, so it
		/// stays null until UpdateFilter, and FilterAll skips the model type check while it is
		/// null.
		/// </summary>
		void InitModelTypes()
		{
			foreach (DbgTemplate template in _templateHeirarchy.Templates)
			{
				foreach (object modelType in template.modelTypes)
				{
					_modelTypes[modelType.ToString()] = modelType.ToString();
				}
			}
			_filteredModelTypes = _modelTypes.Clone() as SortedList;
		}

		T_Folder _playerFolder;

		public T_Folder PlayerFolder
		{
			get {return _playerFolder;}
		}
		/// <summary>
		/// Each template is added to the list of every player it names. A name missing from the
		/// hierarchy's Players throws KeyNotFoundException, as does a checked player missing from
		/// it. The same T_Template object can sit under several player folders.
		/// </summary>
		void UpdatePlayerFolder()
		{
			Dictionary<string,List<T_Template>> hashPlayerTempaltes = new Dictionary<string,List<T_Template>>();
			foreach (string player in _templateHeirarchy.Players.Keys)
			{
				hashPlayerTempaltes[player] = new List<T_Template>();
			}
			foreach (DbgTemplate template in _templateHeirarchy.Templates)
			{
				T_Template item = new T_Template();
				item.name = template.name;
				item.favLabel = template.title;
				// An arrayIndex of -1 marks a template the current filters exclude.
				item.arrayIndex = template.isIncluded ? template.arrayIndex : -1;
				foreach (string player in template.players)
				{
					hashPlayerTempaltes[player].Add(item);
				}
			}
			_playerFolder = new T_Folder();
			// One child folder per checked player, in the SortedList's key order.
			_playerFolder.Folder = new T_Folder[SelectedPlayers.Count];
			int index = 0;
			foreach (string playerId in SelectedPlayers.Keys)
			{
				T_Folder player = new T_Folder();
				player.name = _templateHeirarchy.FindDisplayName(playerId);
				player.Template = hashPlayerTempaltes[playerId].ToArray();
				_playerFolder.Folder[index++] = player;
			}
		}

		int _selectedTabIndex;

		public int SelectedTabIndex { set { _selectedTabIndex = value; } }

		/// <summary>
		/// The getter matches by reference, so only the very object held in Templates is found; -1
		/// means no hierarchy, no templates or no selection.
		/// </summary>
		public int SelectedTemplateIndex
		{
			get
			{
				if (_templateHeirarchy == null
					|| _templateHeirarchy.Templates == null)
				{
					return -1;
				}
				for (int i = 0; i < _templateHeirarchy.Templates.Length; i++)
				{
					if (ReferenceEquals(_selectedTemplate,_templateHeirarchy.Templates[i]))
					{
						return i;
					}
				}
				return -1;
			}
			set
			{
				// A negative index clears the selection; an index past the end of Templates
				// throws.
				this.SelectedTemplate = (value<0) ? null : _templateHeirarchy.Templates[value];
			}
		}

		DbgTemplate _selectedTemplate;

		public DbgTemplate SelectedTemplate
		{
			get {return _selectedTemplate;}
			set 
			{
				_selectedTemplate = value;
				// The event is raised with no null check, so a handler must be subscribed before a
				// template is selected.
				SelectedTemplateChanged(value);
			}
		}

		public int RecentTabIndex 
        { 
            get
            {
                if (_recentTab != null)
                {
                    return _recentTab.Value; 
                }

                return -1;
            }
        }

        public string RecentTemplate
        {
            get
            {
                if (_recentTemplate != null)
                {
                    return _recentTemplate.Value;
                }

                return "";
            }
        }

		/// <summary>
		/// Compares names after ToUpper, so "Report" and "REPORT" match; the first match wins, and
		/// a missing or empty saved name gives -1.
		/// </summary>
		public int RecentTemplateIndex
		{
			get
			{
				if (_templateHeirarchy.Templates == null)
				{
					return -1;
				}
				if (_recentTemplate == null)
				{
					return -1;
				}
				if (string.IsNullOrEmpty(_recentTemplate.Value))
				{
					return -1;
				}
				string name = _recentTemplate.Value.ToUpper();
				for (int i=0; i < _templateHeirarchy.Templates.Length; i++)
				{
					if (_templateHeirarchy.Templates[i].name.ToUpper()==name)
					{
						return i;
					}
				}
				return -1;
			}
		}

		FilterType _filterType;
		DateTime _fitlerCustDate;
		DateTime _filterDate;

		public FilterType FilterType
		{
			get {return _filterType;}
			set
			{
				// Filtering reruns only when the type actually changes.
				if (value != _filterType)
				{
					_filterType = value;
					DoFilter(value);
				}
			}
		}

		public DateTime FilterCustomDate
		{
			get {return _fitlerCustDate;}
			set 
			{
				if (value != _fitlerCustDate)
				{
					// Setting FilterType first may run DoFilter with the old date; the new date is
					// then stored and FilterAll runs again, so the last pass always uses the new
					// date.
					FilterType = FilterType.Custom;
					_fitlerCustDate = value;
					_filterDate = value;
					FilterAll();
				}
			}
		}

		/// <summary>
		/// Templates dated on or after _filterDate pass. For example, SinceAWeekAgo sets it to
		/// today minus seven days, and SinceInception to DateTime.MinValue, which admits any date.
		/// </summary>
		void DoFilter(FilterType type)
		{
			Calendar cal = CultureInfo.InvariantCulture.Calendar;
			switch (type)
			{
				case FilterType.SinceInception : _filterDate = DateTime.MinValue; break;
				case FilterType.SinceAWeekAgo : _filterDate = cal.AddWeeks(DateTime.Today, -1); break;
				case FilterType.SinceAMonthAgo : _filterDate = cal.AddMonths(DateTime.Today, -1); break;
				case FilterType.Custom : _filterDate = _fitlerCustDate; break;
			}
			FilterAll();
		}

		string _searchTxtUCase;

		public string SearchText
		{
			get
			{
				return _searchTxtUCase;
			}
			set
			{
			    // The text is stored trimmed and upper-cased, so " bond " becomes "BOND" and is
			    // what the text filter compares against; null stays null.
			    string t = value == null ? value : value.Trim().ToUpper();
			    if (t != _searchTxtUCase)
				{
					_searchTxtUCase = t;
					FilterAll();
				}
			}
		}

        /// <summary>
        /// Narrows the checked markets to the market of the given security when that can be found,
        /// and otherwise falls back to all markets before running the term search.
        /// </summary>
        public DbgTemplate[] Search(List<string> listSearch,string securityName)
	    {
		    bool securityFound = true;
		    Security security = null;

            _checkedMarkets.Clear();    // need to clear if not we not show everything

		    try
		    {
			    security = new Security(securityName);
		    }
			catch 
			{
				// IF this gets thrown, either its not valid ticker, 
				// the API is down, or the ticker isn't found 
				securityFound = false;
			}

		
			if (security != null && securityFound)
			{
				string marketSector = SectorToMarket(security.MarketSector);
				// Maps the market name back to the display-text id that carries it; with no match,
				// FirstOrDefault yields a pair with a null Key, and the market set stays empty.
				marketSector = _displayTexts.FirstOrDefault(m => m.Value == marketSector).Key;

				if (marketSector != null)
				{
					_checkedMarkets.Add(marketSector, marketSector);
				}
			}

            if ( _checkedMarkets.Count==0 ) // otherwise we get nothing
            {
                // An empty market set would exclude every template, so all markets are checked
                // again.
                _checkedMarkets = _markets.Clone() as SortedList;
            }

		    // When the single term equals the current SearchText, the setter in Search(listSearch)
		    // sees no change and skips filtering, so FilterAll runs here to apply the new market
		    // set.
		    if (listSearch.Count == 1 && listSearch[0].ToUpper() == this.SearchText)
		    {
		        FilterAll();
		    }
		    
            return Search(listSearch);
		}

		
		/// <summary>
		/// Each term is applied through SearchText, which refilters, and the templates included
		/// after each pass are gathered by progid, giving the union over all terms. SearchText is
		/// left at the last term, and an empty list returns an empty array without filtering.
		/// </summary>
		public DbgTemplate[] Search(List<string> listSearch)
		{
			Dictionary<string,DbgTemplate> hash = new Dictionary<string,DbgTemplate>();
			foreach (string item in listSearch)
			{
				SearchText = item;
				// find all templates matched and add them to the hash avoiding repeats
				foreach (DbgTemplate template in _templateHeirarchy.Templates)
				{
					if (template.isIncluded && !hash.ContainsKey(template.progid))
					{
						hash[template.progid] = template;
					}
				}
			}
			DbgTemplate[] templates = new DbgTemplate[hash.Count];
			hash.Values.CopyTo(templates,0);
			return templates;
		}

	    /// <summary>
	    /// Returns null for a sector with no entry in the map.
	    /// </summary>
	    private string SectorToMarket(MARKETSECTOR sector)
	    {
            string theReturn;
            _mapSectorToMarket.TryGetValue(sector, out theReturn);
		    return theReturn;
	    }
	   

	    void FilterAll()
	    {
	        FilterAll(CategoryFilterType.NA);
	    }
        /// <summary>
        /// Every template is first marked excluded; one dated before _filterDate stays excluded and
        /// skips the text search. Otherwise it must have a checked market among its categories and
        /// a checked player, and a template with no categories or no players fails.
        /// </summary>
        void FilterAll(CategoryFilterType catFilter)
		{
			foreach (DbgTemplate template in _templateHeirarchy.Templates)
			{
				bool matchFilter = false;

				// doing the include filters
				template.isIncluded = false;
                if (template.date >= _filterDate)
				{
					foreach (Category category in template.categories)
					{
						matchFilter = IsCategoryIncluded(category.main);
						if (matchFilter) break;
					}
					if (matchFilter)
					{
						foreach (string player in template.players)
						{
							matchFilter = _checkedPlayers.ContainsKey(player);
							if (matchFilter) break;
						}
					}
					// A template with model types is kept if at least one of them is checked.
					if (matchFilter && _checkedModelTypes != null && template.modelTypes.Length > 0)
					{
						matchFilter = template.modelTypes.Any(modelType => _checkedModelTypes.ContainsKey(modelType.ToString()));
					}
					template.isIncluded = matchFilter;
					// When a template fails the market, client or model type checks, only an exact keyword
					// match can bring it back. A template that passed still has to contain the
					// search text in its name, title, description, author or a keyword. So the
					// text search can let in, or drop, either kind of template.
					bool requireExactKeyword = !matchFilter;
					FilterByTextIfAny(_searchTxtUCase, template,requireExactKeyword);
				}
			}

            // Trimming, the folder rebuild and the display event run once, after every template's
            // flag is set.
            TrimDependentFilters(catFilter);
            UpdatePlayerFolder();
			TemplateHeirarchyForDisplayChanged();
		}

        /// <summary>
        /// Only UpdateFilter passes a real category; for the changed category the other two
        /// available lists are trimmed to what the included templates use, and then
        /// DynamicFilterChanged is raised.
        /// </summary>
        void TrimDependentFilters(CategoryFilterType type)
        {
            if (type == CategoryFilterType.NA) { return; }  // only want to trim  after a change
            _trimMap[type][0]();
            _trimMap[type][1]();
            DynamicFilterChanged();
        }

        /// <summary>
        /// Each category maps to the two trim actions for the other categories;
        /// TrimDependentFilters calls index 0, then index 1.
        /// </summary>
        void InitTrimMaps()
        {
            _trimMap = new Dictionary<CategoryFilterType, Action[]>();
            _trimMap[CategoryFilterType.Market] = new Action[] { TrimAvailPlayerFilters, TrimAvailModelTypeFilters };
            _trimMap[CategoryFilterType.Player] = new Action[] { TrimAvailMarketlFilters, TrimAvailModelTypeFilters };
            _trimMap[CategoryFilterType.ModelType] = new Action[] { TrimAvailMarketlFilters, TrimAvailPlayerFilters };
        }

        void TrimAvailMarketlFilters()
        {
            var marketsUsed = (from template in _templateHeirarchy.Templates
                               from category in template.categories
                               where template.isIncluded
                               select new { template, category }
                              ).Select(a => a.category.main);

            marketsUsed = marketsUsed.Distinct();


            _filteredOrderedMarkets.Clear();
             // All with a lambda that always returns true just walks every item; it stops early
             // only on false.
             marketsUsed.All(item =>
            {
                _filteredOrderedMarkets.Add(item);
                return true;
            });

            Dictionary<string, object> hashDisplayOrder = new Dictionary<string, object>();
            foreach (object o in _filteredOrderedMarkets)
            {
                hashDisplayOrder.Add(o.ToString(), o);
            }

            // the call may seem odd but there's some sort of re-ordering or some un-specified base ordering thats
            // assumed by the catagory filter items, so we can't just give the zero based attached item ids to the 
            // filter
            _filteredOrderedMarkets.Clear();
            // Passing the trimmed markets back through OrderDisplay keeps them in the hierarchy's
            // display order rather than the order they were met in.
            _filteredOrderedMarkets.AddRange(_templateHeirarchy.OrderDisplay(hashDisplayOrder).ToArray());

           
        }

        void TrimAvailPlayerFilters()
        {
            var playersUsed = from template in _templateHeirarchy.Templates
                              from player in template.players
                              where template.isIncluded
                              select new { template, player };


            _filteredPlayers.Clear();
            // Distinct keeps SortedList.Add from throwing on a player used by several included
            // templates.
            playersUsed.Select(a => a.player).Distinct().All(item => { _filteredPlayers.Add(item, item); return true; });
            
        }

        void TrimAvailModelTypeFilters()
        {
            var modelTypesUsed = from template in _templateHeirarchy.Templates
                                 from modelType in template.modelTypes
                                 where template.isIncluded 
                                 select new {template, modelType };

            _filteredModelTypes.Clear();
            modelTypesUsed.Select(a =>  a.modelType).Distinct().All(item => { _filteredModelTypes.Add(item.ToString(), item.ToString()); return true; });
        }

		/// <summary>
		/// An empty or null search text leaves the flag FilterAll set. Say the text is "BOND" and a
		/// template has the keyword "Bonds": if it failed the category checks, "BONDS" does not
		/// equal "BOND" and it stays out; if it passed, Contains matches and it stays in.
		/// </summary>
		static void FilterByTextIfAny(string searchTxt, DbgTemplate template, bool requireExactKeyword)
		{
			if (string.IsNullOrEmpty(searchTxt))
			{
				return;
			}
			bool isMatch = false;
			if (!requireExactKeyword)
			{
				try
				{
					// The || chain stops at the first hit; if it reaches a null field the
					// exception is caught, isMatch stays false and the keyword check still runs.
					isMatch =	template.name.ToUpper().Contains(searchTxt) ||
								template.title.ToUpper().Contains(searchTxt) ||
								template.description.ToUpper().Contains(searchTxt) ||
								template.author.ToUpper().Contains(searchTxt);
				}
					// this happens here because this is a search via the search Text box, and its awkward and involved  feactoring with null error handling code
				catch (NullReferenceException){}
			}
			if (!isMatch && template.keywords != null)
			{
				foreach (string keyword in template.keywords)
				{
					if (requireExactKeyword)
					{
						isMatch = keyword.ToUpper()==searchTxt;
					}
					else
					{
						isMatch = keyword.ToUpper().Contains(searchTxt);
					}
					if (isMatch) break;
				}
			}
			// This overwrites the category result, so the text search alone decides inclusion
			// whenever text is present.
			template.isIncluded = isMatch;
		}

		int _userSpecifiedNameLength;

		public int UserSpecifiedNameLength
		{
			get {return _userSpecifiedNameLength;}
			// The event fires only when the length goes to or from zero: 0 to 3 fires, 3 to 5 does
			// not, 5 to 0 fires, and 0 to 0 also fires.
			set 
			{
				int oldLength = _userSpecifiedNameLength;
				_userSpecifiedNameLength = value;
				if (value==0 || oldLength==0)
				{
					UserSpecifiedNameChanged();
				}
			}
		}

		public Dictionary<string,string> DisplayTexts
		{
			get {return _displayTexts;}
		}

		ResourceManager _filterResourceMgr;

		public ResourceManager FilterResourceMgr { set { _filterResourceMgr = value; } }

		/// <summary>
		/// These getters hand out the live collections, so the filtering methods change them in
		/// place under any caller holding them.
		/// </summary>
		public ArrayList OrderedMarkets
		{
			get {return _marketsOrdered;}
		}

		public SortedList Markets
		{
			get {return _markets;}
		}

		public SortedList Players
		{
			get {return _players;}
		}

		public SortedList ModelTypes
		{
			get {return _modelTypes;}
		}

		public ArrayList FilteredMarkets
		{
			get { return _filteredOrderedMarkets; }
		}

		public SortedList FilteredPlayers
		{
			get { return _filteredPlayers; }
		}

		public SortedList FilteredModelTypes
		{
			get { return _filteredModelTypes; }
		}

		SortedList _checkedMarkets;
		SortedList _checkedPlayers;
		protected SortedList _checkedModelTypes;

		public SortedList SelectedPlayers { get { return _checkedPlayers; } }

		/// <summary>
		/// Both events start with an empty handler, so FilterAll and TrimDependentFilters can raise
		/// them when nothing is subscribed.
		/// </summary>
		public event TemplateHeirarchyForDisplayChangedDelegate TemplateHeirarchyForDisplayChanged = () => { };

		public event DynamicFilterChangedDelegate DynamicFilterChanged = () => { };

        /// <summary>
        /// The lists are kept by reference, so Search's Clear on the market list empties the
        /// caller's list, and a later Search may replace it with a clone of all markets.
        /// </summary>
        public void UpdateFilter(SortedList checkedMarkets, SortedList checkedPlayers, SortedList checkedModelTypes,CategoryFilterType catFilter)
		{
			_checkedMarkets = checkedMarkets;
			_checkedPlayers = checkedPlayers;
			_checkedModelTypes = checkedModelTypes;
			FilterAll(catFilter);
		}

		public void SaveFavorites()
		{
			_favorites.Save();
		}

		public void SaveRecentDocTemplate()
		{
			if (_recentTemplate != null)
			{
				// With nothing selected an empty name is saved, and RecentTemplateIndex then
				// returns -1 for it.
				_recentTemplate.Value = (_selectedTemplate==null) ? "" : _selectedTemplate.name;
			}
            SaveRecentTab();
		}
        private void SaveRecentTab()
        {
            if (_recentTab != null)
            {
                _recentTab.Value = _selectedTabIndex;
            }
        }
		ISetting<string> _recentTemplate;
		ISetting<int> _recentTab;

		/// <summary>
		/// Like AcceptOKButton below, the event is raised with no null check, so a handler must be
		/// attached first.
		/// </summary>
		public void FireAcceptSearchButton()
		{
			AcceptSearchButton();
		}

		public void FireAcceptOKButton()
		{
			AcceptOKButton();
		}

		public string FindUrlByName(string name)
		{
			DbgTemplate template = FindTemplateByName(name);
			return (template==null) ? null : template.url;
		}

		public DbgTemplate FindTemplateByName(string name)
		{
			if (name == null)
			{
				return null;
			}
			// The name is trimmed and upper-cased before lookup, so only keys stored in that form
			// can match; a missing name gives null.
			string theName = name.Trim().ToUpper();
			return _templateHeirarchy.TemplatesByName.ContainsKey(theName) ? _templateHeirarchy.TemplatesByName[theName] : null;
		}

		public bool IsCategoryIncluded(object ob)
		{
			// Markets are matched by the ToString text of the category, the same key form
			// InitMarkets uses.
			return _checkedMarkets.ContainsKey(ob.ToString());
		}

		public void InitializationComplete()
		{
			if (ModelInitialized != null)
			{
				ModelInitialized();
			}
		}

        /// <summary>
        /// Only fetches the hierarchy for the given UI culture; nothing is stored until the result
        /// is assigned to TemplateHeirarchy.
        /// </summary>
        public virtual DbgTemplateHeirarchy ImportTemplateHierarchy(CultureInfo uiCulture)
        {
            return TemplateLibraryAccessorFacade.GetTemplateHierarchy(uiCulture);
        }
    }
}
