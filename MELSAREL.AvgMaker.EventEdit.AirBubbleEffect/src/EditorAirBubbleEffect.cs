/*
 * Connects the air-bubble editor to the host. Init creates the EditButton display control and
 * captions it from index 0 of the UI text. Each click builds a new EventBubble and a new dialog
 * and shows the dialog modally. When the dialog closes after OK, its ReturnEvent becomes
 * EditingEvent and the host callback runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;
using System.ComponentModel;
using MELSAREL.MessageBox;
using BrineLin;

namespace MELSAREL.AvgMaker.EventEdit.AirBubbleEffect
{
    [InfoAttribute("MELSAREL.AvgMaker.EventEdit.AirBubbleEffect", InfoAttribute.ModeType.Hard, 0 ,1,2,-1,-1,-1)]
    public class EditorAirBubbleEffect : EditorBase
    {
        public EditorAirBubbleEffect() : base() { }

        EditButton displayControl;
        EditAirBubbleEffectWindow winEditxt;
        EndEditCallback afterEditCallBack;
        string[] uiShowText;
        /// <summary>
        /// Null until the first click; afterwards it holds the latest dialog's result or a fresh
        /// default event.
        /// </summary>
        private EventBase mainevent = null;

        public override EventBase EditingEvent
        {
            get { return mainevent; }
        }

        public override System.Windows.Controls.UserControl DisplayControl
        {
            get { return displayControl; }
        }

        public override void Init(EndEditCallback _callBack, string[] _uitext = null)
        {
            afterEditCallBack = _callBack;
            displayControl = new EditButton();
            winEditxt = new EditAirBubbleEffectWindow();
            if (_uitext != null)
            {
                displayControl.MainButton.Content = _uitext[0];
            }
           
            displayControl.Click += delegate(object sender, RoutedEventArgs e)
            {
                // Each click starts from a new EventBubble rather than the last result. After a
                // cancel, EditingEvent is therefore this default event.
                mainevent = new EventBubble();
                winEditxt = new EditAirBubbleEffectWindow();
                if (_uitext != null)
                {
                    winEditxt.SetText(_uitext);
                }

                winEditxt.SetEvent(mainevent);

                winEditxt.Closing += delegate(object outby, System.ComponentModel.CancelEventArgs outeE)
                {
                    try
                    {
                        // The callback only runs when the dialog was confirmed with OK.
                        if (!winEditxt.IsOK())
                            return;

                        mainevent = winEditxt.ReturnEvent;

                        afterEditCallBack();
                    }
                    catch (Exception ex)
                    {
                        // Failures while reading the result or running the callback are shown in a
                        // message box, and the window still closes.
                        MELSARELMessageBox.Show(DataStructure.LangClass.GetResourceByKey("Error_EditEvent"), DataStructure.LangClass.GetResourceByKey("Txt_Exception"), ex.StackTrace, 1, 3);
                    }
                };

                // ShowDialog blocks until the window closes, so the log entry is written after the
                // Closing handler has run.
                winEditxt.ShowDialog();
                LogClass.AddLog(LogClass.OperationType.LC_LOG_E_EVENT_EDITING, "Focus", displayControl.MainButton.Content.ToString());

            };
        }

    }
}
