/*
 * Lets the user pick an event type from a set of buttons and gives the caller one event object.
 * Most buttons create a new event, sometimes with a preset volume, and pass it to
 * EventEditorLoader.Instance.Edit, whose return value becomes the result. A few create the event
 * directly with no editor step. Each handler stores the result for GetSetEvent, sets DialogResult
 * to true when the result is non-null, and then raises AddEventHandler with the event as sender,
 * so a caller can read the result after ShowDialog or subscribe to the event.
 */
using System;
using MELSAREL.AvgMaker.CommonUI.Root;

namespace AvgMaker_Editor_WPF.Dialog
{
    public partial class SelectEventWindow : BaseWindow
    {
        /// <summary>
        /// Raised by every event button after the result is stored, with the event as sender and
        /// the button's RoutedEventArgs. It also fires when the editor returned null, so
        /// subscribers must handle a null sender.
        /// </summary>
        public event EventHandler AddEventHandler;

        /// <summary>
        /// Event from the most recent button click; each click overwrites it, with null when the
        /// editor returns null.
        /// </summary>
        private MELSAREL.AvgMaker.DataStructure.EventBase resultEvent;

        public SelectEventWindow()
        {
            this.InitializeComponent();
        }

        private void CancelBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Returns the event from the last button click, or null if no button was clicked or the
        /// editor returned null.
        /// </summary>
        public MELSAREL.AvgMaker.DataStructure.EventBase GetSetEvent()
        {
            return this.resultEvent;
        }

        private void Grid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Marking the press as handled keeps it from reaching parent elements. DragMove is
            // called only for the left button because WPF's DragMove requires the left button to
            // be down.
            e.Handled = true;
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                this.DragMove();
            }
        }

        private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        private void StartMusicBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EventEditorLoader editorLoader = EventEditorLoader.Instance;
            // The editor gets a fresh EventStartBGM, and its return value, not the object passed
            // in, becomes the result. A null return leaves the result null and the dialog open.
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = editorLoader.Edit(new MELSAREL.AvgMaker.DataStructure.EventClass.EventStartBGM(), true, 1, false);
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                // In WPF, setting DialogResult on a window opened with ShowDialog closes it and
                // makes ShowDialog return true; on a window opened with Show, the setter throws
                // InvalidOperationException.
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                // Subscribers run after DialogResult is set, so GetSetEvent already returns this
                // event when they are called.
                AddEventHandler(EventBase, e);
            }
        }

        private void FadeMusicBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EventEditorLoader editorLoader = EventEditorLoader.Instance;
            // EventFadeBGM goes to the editor with its constructor defaults and no preset values.
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = editorLoader.Edit(new MELSAREL.AvgMaker.DataStructure.EventClass.EventFadeBGM(), true, 1, false);
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void StartSoundBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EventEditorLoader editorLoader = EventEditorLoader.Instance;
            MELSAREL.AvgMaker.DataStructure.EventClass.EventStartSE startSE = new MELSAREL.AvgMaker.DataStructure.EventClass.EventStartSE();
            // The event handed to the editor already carries volume 90.
            startSE.Vol = 90;
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = editorLoader.Edit(startSE, true, 1, false);
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void StopSoundBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // EventStopSE is created and returned directly with no editor step, so this handler
            // always sets DialogResult.
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = new MELSAREL.AvgMaker.DataStructure.EventClass.EventStopSE();
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void StartLoopSoundBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EventEditorLoader editorLoader = EventEditorLoader.Instance;
            MELSAREL.AvgMaker.DataStructure.EventClass.EventStartBGS startBGS = new MELSAREL.AvgMaker.DataStructure.EventClass.EventStartBGS();
            // Loop sounds get the same preset volume of 90 as sound effects.
            startBGS.Vol = 90;
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = editorLoader.Edit(startBGS, true, 1, false);
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void FadeLoopSoundBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EventEditorLoader editorLoader = EventEditorLoader.Instance;
            // EventFadeBGS is edited with its constructor defaults, like the BGM fade.
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = editorLoader.Edit(new MELSAREL.AvgMaker.DataStructure.EventClass.EventFadeBGS(), true, 1, false);
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void StartVoiceBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EventEditorLoader editorLoader = EventEditorLoader.Instance;
            MELSAREL.AvgMaker.DataStructure.EventClass.EventStartVoice startVoice = new MELSAREL.AvgMaker.DataStructure.EventClass.EventStartVoice();
            // Voice events are preset to volume 80, lower than the 90 used for sound effects and
            // loop sounds.
            startVoice.Vol = 80;
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = editorLoader.Edit(startVoice, true, 1, false);
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void StopVoiceBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // As with stopping a sound effect, EventStopVoice skips the editor and always sets
            // DialogResult.
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = new MELSAREL.AvgMaker.DataStructure.EventClass.EventStopVoice();
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void InsertBGMBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EventEditorLoader editorLoader = EventEditorLoader.Instance;
            // EventBGMAdd is edited from a default instance; cancelling in the editor leaves the
            // result null.
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = editorLoader.Edit(new MELSAREL.AvgMaker.DataStructure.EventClass.EventBGMAdd(), true, 1, false);
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void InsertCGBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EventEditorLoader editorLoader = EventEditorLoader.Instance;
            // EventCGAdd follows the same edit-then-return path as EventBGMAdd.
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = editorLoader.Edit(new MELSAREL.AvgMaker.DataStructure.EventClass.EventCGAdd(), true, 1, false);
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void CommentBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EventEditorLoader editorLoader = EventEditorLoader.Instance;
            // EventComment is edited before it is returned, so the caller gets what the editor
            // returns, not the default instance.
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = editorLoader.Edit(new MELSAREL.AvgMaker.DataStructure.EventClass.EventComment(), true, 1, false);
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void OpenNetBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EventEditorLoader editorLoader = EventEditorLoader.Instance;
            // EventOpenUrl goes through the editor with the same arguments as most other buttons.
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = editorLoader.Edit(new MELSAREL.AvgMaker.DataStructure.EventClass.EventOpenUrl(), true, 1, false);
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void VarBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EventEditorLoader editorLoader = EventEditorLoader.Instance;
            // EventVar is edited from a default instance.
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = editorLoader.Edit(new MELSAREL.AvgMaker.DataStructure.EventClass.EventVar(), true, 1, false);
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void VarExBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EventEditorLoader editorLoader = EventEditorLoader.Instance;
            // EventVarsEx is a separate type from EventVar and gets its own editor call.
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = editorLoader.Edit(new MELSAREL.AvgMaker.DataStructure.EventClass.EventVarsEx(), true, 1, false);
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void IfBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EventEditorLoader editorLoader = EventEditorLoader.Instance;
            // EventIF is the only event passed 0 as the third argument to Edit; every other edited
            // event here passes 1.
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = editorLoader.Edit(new MELSAREL.AvgMaker.DataStructure.EventClass.EventIF(), true, 0, false);
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void LoopBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // EventLoop is created without the editor, and DialogResult is set with no null check,
            // unlike the other handlers.
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = new MELSAREL.AvgMaker.DataStructure.EventClass.EventLoop();
            this.resultEvent = EventBase;
            this.DialogResult = true;
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void BreakLoopBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EventEditorLoader editorLoader = EventEditorLoader.Instance;
            // EventLoopBreak goes through the editor, while EventLoop does not.
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = editorLoader.Edit(new MELSAREL.AvgMaker.DataStructure.EventClass.EventLoopBreak(), true, 1, false);
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void StringBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EventEditorLoader editorLoader = EventEditorLoader.Instance;
            // EventString is edited from a default instance before it is returned.
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = editorLoader.Edit(new MELSAREL.AvgMaker.DataStructure.EventClass.EventString(), true, 1, false);
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void RefreshUIBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // EventFreshUI has no editor step; the new instance is returned as is.
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = new MELSAREL.AvgMaker.DataStructure.EventClass.EventFreshUI();
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void WaitBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EventEditorLoader editorLoader = EventEditorLoader.Instance;
            // EventWait is edited; a null return from the editor still raises AddEventHandler with
            // a null sender.
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = editorLoader.Edit(new MELSAREL.AvgMaker.DataStructure.EventClass.EventWait(), true, 1, false);
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void CallGameSceneBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EventEditorLoader editorLoader = EventEditorLoader.Instance;
            // The call-game-scene button produces an EventCallMenu, edited before it is returned.
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = editorLoader.Edit(new MELSAREL.AvgMaker.DataStructure.EventClass.EventCallMenu(), true, 1, false);
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void ReturnGameSceneBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // EventReturnGameUI is returned directly without the editor.
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = new MELSAREL.AvgMaker.DataStructure.EventClass.EventReturnGameUI();
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void ReturnTitleBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EventEditorLoader editorLoader = EventEditorLoader.Instance;
            // EventBackTitle is passed through the editor, while returning to the game UI is not.
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = editorLoader.Edit(new MELSAREL.AvgMaker.DataStructure.EventClass.EventBackTitle(), true, 1, false);
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void ForceSRBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EventEditorLoader editorLoader = EventEditorLoader.Instance;
            // EventForcedSaveRead is edited from a default instance like the other editor-backed
            // buttons.
            MELSAREL.AvgMaker.DataStructure.EventBase EventBase = editorLoader.Edit(new MELSAREL.AvgMaker.DataStructure.EventClass.EventForcedSaveRead(), true, 1, false);
            this.resultEvent = EventBase;
            if (EventBase != null)
            {
                this.DialogResult = true;
            }
            if (AddEventHandler != null)
            {
                AddEventHandler(EventBase, e);
            }
        }

        private void BaseWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }
    }
}
