/*
 * Lets the user pick functions for the current menu, either from the model's recommended list or
 * by typing one, and passes them on through AddFunctionsEvent; this control does not change the
 * menu itself. The recommended list is rebuilt from _model.RecommendedFunctions whenever the model
 * raises MarketSectorChanged. Typed names are uppercased before they are passed on. The Verify
 * button sends the typed function to the selected terminal screen after the user confirms.
 */
using System;
using System.Windows.Forms;
using Talrotro.OfficeTools.DataModel;
using System.Runtime.InteropServices;

namespace Talrotro.OfficeTools.SmartTagDialog
{
    public partial class FunctionSelectionControl : UserControl
    {
        private static readonly NLog.Logger LOGGER = NLog.LogManager.GetCurrentClassLogger();

        private SmartTagModel _model;

        public FunctionSelectionControl()
        {
            InitializeComponent();
        }

        public void SetModel(SmartTagModel model)
        {
            _model = model;
            _model.MarketSectorChanged += new EventHandler(_model_MarketSectorChanged);
        }

        void _model_MarketSectorChanged(object sender, EventArgs e)
        {
            GetBusinessModel();
        }


        private void GetBusinessModel() 
        {
            if (_model == null) { return; }

            if (_functionListView.Items.Count > 0)
            {
                _functionListView.Items.Clear();
            }

            string[] recommendedFunctions = _model.RecommendedFunctions;
            foreach (string function in recommendedFunctions)
            {
                // Names are shown in upper case, the same form in which Add sends typed names.
                _functionListView.Items.Add(function.ToUpper());
            }
        }

        public delegate void AddFunctionsHandler(params string[] functions);
        public event AddFunctionsHandler AddFunctionsEvent;
        /// <summary>
        /// Raises AddFunctionsEvent only when a handler is attached. With no handler, the functions
        /// are dropped.
        /// </summary>
        private void NotifyAddFunctions(params string[] functions)
        {
            if (AddFunctionsEvent != null) { AddFunctionsEvent(functions); }
        }

        private void Add()
        {
            // An empty box adds nothing. Otherwise the text is sent uppercased and the box is
            // cleared, so typed "abc" goes out as "ABC".
            if (_functionTextBox.Text.Length != 0) {
                NotifyAddFunctions(new string[] { _functionTextBox.Text.ToUpper() });
                _functionTextBox.Clear();
            }
        }

        private void FunctionSelectionControl_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Sends the command to a terminal window through the terminal's add-in API.
        /// </summary>
        private static void SendWintrvDDECommandInterop(string message, ushort terminalID)
        {
            Talrotro.Util.BofaddinImports.SendTerminalCommandInterop(message, terminalID);
        }

        private void _verifyButton_Click(object sender, EventArgs e)
        {
            string function = _functionTextBox.Text.ToUpper();
            if (function.Length == 0) { return; }
            // The confirmation text is built from three resource fragments placed around the
            // screen number and the function.
            DialogResult dr = MessageBox.Show(Properties.Resources.WrngVerifyPart1 + _model.SelectedScreen + Properties.Resources.WrngVerifyPart2 + function + Properties.Resources.WrngVerifyPart3,
                Properties.Resources.MsgBoxTitle,
                MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
            if (dr == DialogResult.Yes)
            {
                try
                {
                    // The command is the function with "<GO>" appended, for example "ABC<GO>", and
                    // the screen number is narrowed to ushort for the terminal ID.
                    SendWintrvDDECommandInterop(function + "<GO>", (ushort)_model.SelectedScreen);
                }
                catch (Exception err)
                {
                    // A failure in the interop call is logged and shown in a message box, and the
                    // dialog stays open.
                    LOGGER.ErrorException(Properties.Resources.ErrVerifyAction, err);
                    MessageBox.Show(Properties.Resources.ErrVerifyAction,
                        Properties.Resources.MsgBoxTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }

        private void _addFunctionButton_Click(object sender, EventArgs e)
        {
            Add();
        }

        private void _addFunctionListButton_Click(object sender, EventArgs e)
        {
            // Collects the text of every selected item in SelectedItems order and sends them as
            // one batch. Nothing is sent when no item is selected.
            int selected = _functionListView.SelectedItems.Count;
            if (selected == 0) { return; }
            string[] selectedFunctions = new string[selected];
            for (int i = 0; i < selected; ++i)
            {
                selectedFunctions[i] = _functionListView.SelectedItems[i].Text;
            }
            NotifyAddFunctions(selectedFunctions);
        }

        private void _functionListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (_functionListView.SelectedItems.Count > 0)
            {
                // A double-click sends only the first selected item.
                NotifyAddFunctions(new string[] { _functionListView.SelectedItems[0].Text });
            }
        }

        private void _functionTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Pressing Return in the text box does the same as the Add button.
            if (e.KeyCode == Keys.Return) { Add(); }
        }
    }
}
