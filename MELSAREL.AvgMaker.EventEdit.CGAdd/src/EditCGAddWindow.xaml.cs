/*
 * A modal dialog that lets the user pick one entry from the project's CG list for an EventCGAdd
 * event. The constructor chooses the event to edit and passes it to base.Init. Loaded takes the
 * event to edit from base.returnEvent, binds a copy of the CG list and preselects the event's
 * stored Index. Selecting an entry shows its message and picture. OK writes the index and a
 * description into the event, returns it and closes with isOk set, while Clear closes with isClear
 * set so the caller can remove the event.
 */
namespace MELSAREL.AvgMaker.EventEdit.CGAdd
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using MELSAREL.AvgMaker.CommonUI;
    using MELSAREL.AvgMaker.DataStructure;
    using MELSAREL.AvgMaker.DataStructure.EventClass;
    using MELSAREL.AvgMaker.DataStructure.GlobalObject;
    using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
    using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;
    using BrineLin;
    using PdataClasses = MELSAREL.AvgMaker.DataStructure.CydeZa;

    /// <summary>
    /// EditCGAddWindow.xaml 的交互逻辑
    /// </summary>
    [MELSAREL.AvgMaker.EventEdit.Base.CoreClass.EditorWindow("MELSAREL.AvgMaker.EventEdit.CGAdd", InfoAttribute.ModeType.Both, EventID.CG_ADD)]
    public partial class EditCGAddWindow : EditorWindowBase, IEdit
    {
        /// <summary>
        /// Set only by the Clear button; callers read it after the window closes to tell a removal
        /// from a plain cancel.
        /// </summary>
        public bool isClear = false;
        /// <summary>
        /// The event being edited, taken from base.returnEvent in Loaded; OK writes into it and
        /// hands it back as returnEvent.
        /// </summary>
        private EventCGAdd _eventCGAdd;

        /// <summary>
        /// Builds the window without calling Init, so an event must come from SetEvent or Init
        /// before Loaded casts base.returnEvent and reads its Index.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EditCGAddWindow()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EditCGAddWindow(List<EventBase> ebList)
        {
            this.InitializeComponent();
            // In hard mode a fresh EventCGAdd is always edited. Otherwise the first EventCGAdd in
            // ebList is reused, and a null list or a list with no match also falls back to a fresh
            // event.
            if (GlobalTempVar.Pdata.HardMode)
            {
                base.Init(new EventCGAdd());
            }
            else
            {
                if (ebList != null)
                {
                    foreach (EventBase base2 in ebList)
                    {
                        if ((base2 != null) && (base2 is EventCGAdd))
                        {
                            base.Init(base2);
                            return;
                        }
                    }
                }
                base.Init(new EventCGAdd());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnAddModify_Click(object sender, RoutedEventArgs e)
        {
            // The selection is captured before the game-system editor opens, so the callback can
            // rebind the possibly changed list and then restore the same position.
            int index = this.dataListControlCG.SelectedIndex;
            GlobalTempVar.ShowGameSystem(delegate
            {
                this.DataBind();
                this.dataListControlCG.SelectedIndex = index;
            }, 5);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            base.isOk = false;
            base.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            base.isOk = false;
            this.isClear = true;
            base.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (this.dataListControlCG.SelectedIndex < 0)
            {
                return;
            }
            base.isOk = true;
            this._eventCGAdd.Index = this.dataListControlCG.SelectedIndex;
            // Description is the 1-based position plus the picture's name, e.g. Index 2 gives "3"
            // followed by the name of CGs[2]. Without a selection the click does nothing.
            this._eventCGAdd.Description = (this._eventCGAdd.Index + 1) + btFy13pd5uf4WC4h18.StringLookup.ol99ukmDA(244) + GlobalTempVar.Pdata.System.CG.CGs[this._eventCGAdd.Index].Name;
            base.returnEvent = this._eventCGAdd;
            base.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void dataListControlCG_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int selectedIndex = this.dataListControlCG.SelectedIndex;
            if (selectedIndex < 0)
            {
                // Index -1 means nothing is selected, so the message and preview are blanked
                // instead of indexing CGs.
                this.labelMsg.Content = "";
                this.imageCGPic.Source = null;
            }
            else
            {
                string name;
                PdataClasses.GameSystemData.CGData.CGItem item = GlobalTempVar.Pdata.System.CG.CGs[selectedIndex];
                this.labelMsg.Content = item.Message;
                // An item with an empty picture name falls back to the project's Nopic picture.
                if ((name = item.CGpath.name) == "")
                {
                    name = GlobalTempVar.Pdata.System.CG.Nopic.name;
                }
                // The bitmap is loaded at the preview control's size; a null result from a failed
                // load leaves the preview empty.
                BitmapImage image = ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + btFy13pd5uf4WC4h18.StringLookup.ol99ukmDA(198) + name, (int)this.imageCGPic.Width, (int)this.imageCGPic.Height, false);
                if (image != null)
                {
                    this.imageCGPic.Source = image;
                }
                else
                {
                    this.imageCGPic.Source = null;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DataBind()
        {
            // The list control gets a deep copy, so whatever it does with its items leaves the CG
            // list in GlobalTempVar.Pdata untouched.
            List<PdataClasses.GameSystemData.CGData.CGItem> cgs = (List<PdataClasses.GameSystemData.CGData.CGItem>)BrineLin.CommonClass.DeepCopy(GlobalTempVar.Pdata.System.CG.CGs);
            this.dataListControlCG.InitList(cgs);
        }

        private void EditCGAddWindow_Loaded(object sender, RoutedEventArgs e)
        {
            base.LblTitle = LangClass.GetResourceByKey(btFy13pd5uf4WC4h18.StringLookup.ol99ukmDA(114));
            this._eventCGAdd = base.returnEvent as EventCGAdd;
            this.DataBind();
            // A stored index past the end falls back to the first entry; for example, Index 7 with
            // 5 items selects entry 0.
            this.dataListControlCG.SelectedIndex = (this._eventCGAdd.Index >= this.dataListControlCG.Items.Count) ? 0 : this._eventCGAdd.Index;
            // Clear is hidden in hard mode, where the constructor always starts from a fresh
            // event.
            this.btnClear.Visibility = GlobalTempVar.Pdata.HardMode ? Visibility.Hidden : Visibility.Visible;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Init(EventBase _eventBase)
        {
            base.Init(_eventBase);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetEvent(EventBase _event)
        {
            // Only an EventCGAdd is accepted; a null or other event is ignored and the
            // constructor's choice stays. Init receives a clone, so the caller's own event object
            // is not the one handed to the window.
            if (_event is EventCGAdd)
            {
                base.Init((EventCGAdd)_event.Clone());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetText(string[] _uitext)
        {
            // Entries 0 to 5 fill the title, OK, Cancel, explanation, game-system button and
            // Clear, in that order. A shorter array throws inside the try, so with 3 entries only
            // the title, OK and Cancel change and the rest keep their defaults.
            try
            {
                base.LblTitle = _uitext[0];
                base.Title = _uitext[0];
                this.btnOk.Content = _uitext[1];
                this.btnCancel.Content = _uitext[2];
                this.labelExplain.Content = _uitext[3];
                this.btnAddModify.Content = _uitext[4];
                this.btnClear.Content = _uitext[5];
            }
            catch
            {
            }
        }
    }
}
