using System;
using System.Collections.Generic;
using Talrotro.Api.DataTypes;

namespace Talrotro.OfficeTools.DataModel
{
    /// <summary>
    /// The Smart Tag settings the options page edits: one menu of terminal functions per usable
    /// market sector, the sector shown, the terminal screen functions run on, and whether the
    /// label is on.
    /// </summary>
    public class SmartTagModel
    {
        public static readonly MARKETSECTOR[] CURRENT_USABLE_SECTORS =
        {
            MARKETSECTOR.MARKETSECTOR_EQUITY, MARKETSECTOR.MARKETSECTOR_CORP, MARKETSECTOR.MARKETSECTOR_GOVT,
            MARKETSECTOR.MARKETSECTOR_COMDTY, MARKETSECTOR.MARKETSECTOR_CURNCY, MARKETSECTOR.MARKETSECTOR_INDEX
        };

        private static readonly Dictionary<MARKETSECTOR, string[]> DEFAULT_MENUS = new Dictionary<MARKETSECTOR, string[]>
        {
            { MARKETSECTOR.MARKETSECTOR_EQUITY, new[] { "DES", "GP", "CN", "HP" } },
            { MARKETSECTOR.MARKETSECTOR_CORP, new[] { "DES", "YAS", "HP" } },
            { MARKETSECTOR.MARKETSECTOR_GOVT, new[] { "DES", "YAS", "GP" } },
            { MARKETSECTOR.MARKETSECTOR_COMDTY, new[] { "DES", "CT", "GP" } },
            { MARKETSECTOR.MARKETSECTOR_CURNCY, new[] { "DES", "GP", "FRD" } },
            { MARKETSECTOR.MARKETSECTOR_INDEX, new[] { "DES", "MEMB", "GP" } },
        };

        private static readonly Dictionary<MARKETSECTOR, string[]> RECOMMENDED = new Dictionary<MARKETSECTOR, string[]>
        {
            { MARKETSECTOR.MARKETSECTOR_EQUITY, new[] { "des", "gp", "cn", "hp", "fa", "rv", "dvd", "anr", "ee" } },
            { MARKETSECTOR.MARKETSECTOR_CORP, new[] { "des", "yas", "hp", "gp", "crpr", "ra" } },
            { MARKETSECTOR.MARKETSECTOR_GOVT, new[] { "des", "yas", "gp", "hp", "wb" } },
            { MARKETSECTOR.MARKETSECTOR_COMDTY, new[] { "des", "ct", "gp", "hp", "exs" } },
            { MARKETSECTOR.MARKETSECTOR_CURNCY, new[] { "des", "gp", "frd", "hp", "wcrs" } },
            { MARKETSECTOR.MARKETSECTOR_INDEX, new[] { "des", "memb", "gp", "hp", "imap" } },
        };

        private readonly Dictionary<MARKETSECTOR, SmartTagMenu> _menus = new Dictionary<MARKETSECTOR, SmartTagMenu>();
        private MARKETSECTOR _currentMarketSector = MARKETSECTOR.MARKETSECTOR_EQUITY;

        public event EventHandler MarketSectorChanged;
        public event EventHandler MenuReset;

        public SmartTagModel()
        {
            foreach (MARKETSECTOR sector in CURRENT_USABLE_SECTORS)
            {
                _menus[sector] = new SmartTagMenu(DEFAULT_MENUS[sector]);
            }
            SelectedScreen = 1;
            Enabled = true;
        }

        /// <summary>
        /// Raises MarketSectorChanged on every set, also when the value does not change: the
        /// options page fills its lists from that event.
        /// </summary>
        public MARKETSECTOR CurrentMarketSector
        {
            get { return _currentMarketSector; }
            set
            {
                if (!_menus.ContainsKey(value))
                {
                    throw new SmartTagRequestException("No Smart Tag customization for " + value);
                }
                _currentMarketSector = value;
                MarketSectorChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int SelectedScreen { get; set; }

        public bool Enabled { get; set; }

        public SmartTagMenu SelectedMenu
        {
            get { return _menus[_currentMarketSector]; }
        }

        public string[] RecommendedFunctions
        {
            get { return RECOMMENDED[_currentMarketSector]; }
        }

        /// <summary>The current sector's menu may be kept only when it is not empty.</summary>
        public bool Validate()
        {
            return SelectedMenu.MarketSectorMenuItems.Length > 0;
        }

        public void ResetMenu()
        {
            _menus[_currentMarketSector] = new SmartTagMenu(DEFAULT_MENUS[_currentMarketSector]);
            MenuReset?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The ordered functions of one sector's Smart Tag menu, each once.</summary>
    public class SmartTagMenu : Talrotro.Util.IReorderModel
    {
        private readonly List<string> _items;

        public SmartTagMenu(IEnumerable<string> items)
        {
            _items = new List<string>(items);
        }

        /// <summary>A copy, so callers may pass it back to Remove.</summary>
        public string[] MarketSectorMenuItems
        {
            get { return _items.ToArray(); }
        }

        public void Add(string function)
        {
            if (!_items.Contains(function))
            {
                _items.Add(function);
            }
        }

        public void Remove(string[] functions)
        {
            foreach (string function in functions)
            {
                _items.Remove(function);
            }
        }

        public void Move(int source, int target)
        {
            string function = _items[source];
            _items.RemoveAt(source);
            _items.Insert(target, function);
        }
    }

    /// <summary>The Smart Tag customization cannot be had for what was asked.</summary>
    public class SmartTagRequestException : Exception
    {
        public SmartTagRequestException(string message) : base(message)
        {
        }
    }

    /// <summary>A market sector as the options page lists it: "Equity", "Corp", ...</summary>
    public class YellowKey
    {
        public YellowKey(MARKETSECTOR marketSector)
        {
            MarketSector = marketSector;
        }

        public MARKETSECTOR MarketSector { get; }

        public override string ToString()
        {
            string name = MarketSector.ToString().Substring("MARKETSECTOR_".Length);
            return name.Substring(0, 1) + name.Substring(1).ToLowerInvariant();
        }
    }
}
