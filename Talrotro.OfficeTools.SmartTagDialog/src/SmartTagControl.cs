/*
 * Hosts the customisation controls and ties them to one SmartTagModel: the sector and screen combo
 * boxes, the enabled check box, the reset button, and the function-selection and current-menu
 * child controls. SetModel passes the model to both children. The combo boxes are filled during
 * Load, and GetBusinessModel then copies the model's sector, screen and enabled flag into them.
 * Chosen functions reach CurrentMenuControl through AddSelectedFunctionNode. A sector switch is
 * refused while the model fails validation.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Talrotro.OfficeTools.DataModel;
using Talrotro.Api.DataTypes;

namespace Talrotro.OfficeTools.SmartTagDialog
{
    public partial class SmartTagControl : UserControl
    {
        private SmartTagModel _model;
        /// <summary>
        /// Maps each sector to the exact YellowKey object placed in the combo box, so a selection
        /// can be set from a sector by passing back that same item.
        /// </summary>
        private Dictionary<MARKETSECTOR, YellowKey> yellowKeys = new Dictionary<MARKETSECTOR, YellowKey>();

        /// <summary>
        /// Set while a refused sector change is being put back, so the change event that fires
        /// again does not show the error a second time.
        /// </summary>
        private bool _indexChanged = false;

        public SmartTagControl()
        {
            InitializeComponent();

            _functionSelectionControl.AddFunctionsEvent += new FunctionSelectionControl.AddFunctionsHandler(_functionSelectionControl_AddFunctionsEvent);
        }

        private void Initialize()
        {
            foreach (MARKETSECTOR sector in SmartTagModel.CURRENT_USABLE_SECTORS)
            {
                YellowKey yellowKey = new YellowKey(sector);
                this.yellowKeys.Add(sector, yellowKey);
                this._marketSectorComboBox.Items.Add(yellowKey);
            }

            for (int i = 1; i <= 4; ++i) 
            {
                _screenComboBox.Items.Add(i);
            }
        }

        public void SetModel(SmartTagModel model)
        {
            _model = model;

            _functionSelectionControl.SetModel(model);

            _currentMenuControl.SetModel(model);

            GetBusinessModel();
        }

        private void GetBusinessModel()
        {
            if (_model == null) { return; }
            // Until Load fills the combo boxes, only the children get the model. Load calls this
            // method again afterwards, so SetModel may run before or after Load.
            if (yellowKeys.Count == 0) { return; }

            _marketSectorComboBox.SelectedItem = yellowKeys[_model.CurrentMarketSector];
            _screenComboBox.SelectedItem = _model.SelectedScreen;
            _labelCheckBox.Checked = _model.Enabled;

        }

        private void SmartTagControl_Load(object sender, EventArgs e)
        {
            try 
            {
                Initialize();
                GetBusinessModel();
            }
            catch (SmartTagRequestException) 
            {
                MessageBox.Show(Properties.Resources.CustomizationNotAvailable, Properties.Resources.MsgBoxTitle);
                ParentForm.Close();
            }
        }

        void _functionSelectionControl_AddFunctionsEvent(params string[] functions)
        {
            foreach (string function in functions)
            {
                AddSelectedFunctionNode(function);
            }
        }

        private void AddSelectedFunctionNode(string function)
        {
            // Functions already in the selected menu are skipped, using exact, case-sensitive
            // string equality.
            if (Array.Exists<string>(_model.SelectedMenu.MarketSectorMenuItems, function.Equals))
            {
                return;
            }

            _currentMenuControl.Add(function);
        }

        public bool CanSwitchOrClose()
        {
            if (!_model.Validate())
            {
                // Trace: sector A's menu is invalid and the user picks B. The first call returns
                // false, and the handler sets _indexChanged and reselects A, which fires the
                // handler again. This time the flag is set and A matches CurrentMarketSector, so
                // the flag is cleared and true is returned.
                if (_indexChanged && _marketSectorComboBox.SelectedItem == yellowKeys[_model.CurrentMarketSector])//Im sure its because of an error that we are back here.
                {
                    _indexChanged = false;
                    return true;//dont SAY anything, so you can revert to the sector whose menu is damaged and fix it. will revert if the user does the right thing.
                }
                System.Windows.Forms.MessageBox.Show(Properties.Resources.ErrEmptyMenu,
                                Properties.Resources.MsgBoxTitle, MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
                return false;
            }
            return true;
        }

        private void _marketSectorComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (CanSwitchOrClose())
            {
                _model.CurrentMarketSector = ((YellowKey)_marketSectorComboBox.SelectedItem).MarketSector;
            }
            else
            {
                _indexChanged = true;
                _marketSectorComboBox.SelectedItem = yellowKeys[_model.CurrentMarketSector];
            }
        }

        private void _resetButton_Click(object sender, EventArgs e)
        {
            // The warning names the sector by the combo box text. CurrentMenuControl rebuilds its
            // list when the model raises MenuReset.
            DialogResult dr = MessageBox.Show(Properties.Resources.WrngResetMenusPart1 + _marketSectorComboBox.Text + Properties.Resources.WrngResetMenusPart2,
                Properties.Resources.MsgBoxTitle,
                MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
            if (dr == DialogResult.Yes)
            {
                _model.ResetMenu();
            }
        }

        private void _screenComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            _model.SelectedScreen = (int)_screenComboBox.SelectedItem;
        }

        private void _labelCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            _model.Enabled = _labelCheckBox.Checked;
        }
    }
}
