/*
 * Loads event-editor plugins from DLLs in the "eventplugins" folder under the application base
 * directory, opens their editor windows modally, and writes each edited event back into the main
 * form's event lists. LoadAllEventEditPlugins sorts each direct subclass of EditorBase into the
 * easy and/or hard editor lists, and registers window types (EditorWindowBase that implement
 * IEdit) in two lookup tables: the easy table is keyed by EventID name and the hard table by
 * EventID. Edit looks up a window type in one of those tables, instantiates it, and passes it text
 * and the event through reflection. It returns the window's ReturnEvent only when the window
 * reports OK. Each plugin editor is given a callback that runs BackFunction, which inserts the
 * edited event, updates the selection and records undo data. The plugins must be loaded before
 * Edit can find any window, and EventList should be set so that windows receive their event
 * context.
 */
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using GlobalObject = MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace AvgMaker_Editor_WPF
{
    /// <summary>
    /// Keeps the plugin registries for the editor; the static Instance is only what a caller
    /// assigns, since nothing here creates it.
    /// </summary>
    class EventEditorLoader
    {
        static EventEditorLoader instance;

        /// <summary>
        /// Plain static slot with no lazy creation; it stays null until a caller sets it.
        /// </summary>
        public static EventEditorLoader Instance
        {
            get { return instance; }
            set { instance = value; }
        }
        /// <summary>
        /// Holds editors whose InfoAttribute mode is Easy or Both; a Both editor is the same object
        /// held in both lists.
        /// </summary>
        private List<EditorBase> _easyEditors;
        private List<EditorBase> _hardEditors;
        /// <summary>
        /// Each window that Edit opens receives this as its EventContext.
        /// </summary>
        private List<EventBase> _eventList;//只读EventList
        /// <summary>
        /// After a confirmed edit this holds the window's Tag: normally the picture index for event
        /// 400 or the ShowtiGoodsItem flag, unless the window changed it. It is left untouched when
        /// the user cancels.
        /// </summary>
        public object _tag;
        /// <summary>
        /// Keys are EventID names; for event 400 the name carries a suffix taken from the plugin's
        /// DLL name (see InitEasyWindowDic).
        /// </summary>
        private IDictionary<string, Type> _easyEditorsWindows;
        /// <summary>
        /// Keyed by EventID; the first window type registered for an ID is kept and later ones are
        /// ignored.
        /// </summary>
        private IDictionary<EventID, Type> _hardEditorsWindows;
        public List<EditorBase> EasyEditors
        {
            get { return _easyEditors; }
        }

        public List<EditorBase> HardEditors
        {
            get { return _hardEditors; }
        }

        public List<EventBase> EventList
        {
            set
            {
                // The previous list is cleared in place, so any caller still holding that same
                // list object sees it emptied; passing the current list again leaves it empty.
                if (_eventList != null)
                {
                    _eventList.Clear();
                }
                _eventList = value;
            }
        }

        public EventEditorLoader()
        {
            _easyEditors = new List<EditorBase>();
            _hardEditors = new List<EditorBase>();

            _easyEditorsWindows = new Dictionary<string, Type>();
            _hardEditorsWindows = new Dictionary<EventID, Type>();

        }

        /// <summary>
        /// Returns null when no window is registered for the event, when the created object isn't
        /// an EditorWindowBase, when the user doesn't confirm, or on any exception. For a new event
        /// (_event null) _piceventId picks the window. tempPicIndex is used only for event 400.
        /// </summary>
        public EventBase Edit(EventBase _event, bool _isHard, int tempPicIndex = 1, bool ShowtiGoodsItem = false, EventID _piceventId = EventID.adv_pic)
        {
            try
            {
                // Some codes share a window, so the event's code is remapped first, e.g. adv_var
                // becomes adv_varEX or adv_varCG.
                EventID tempEventID = (_event != null) ? GetEventIdConvertHigh(_event) : _piceventId;
                // Hard mode looks up by EventID; easy mode looks up by the string key built from
                // the ID and, for 400, the picture index.
                if (_isHard ? !_hardEditorsWindows.ContainsKey(tempEventID) : GetEasyWindowByEventId((int)tempEventID, tempPicIndex)== null)
                {
                    return null;
                }

                // A fresh window is created on every call; the instance made at load time was used
                // only to read its attribute.
                var _editorWindow = Activator.CreateInstance(_isHard ? _hardEditorsWindows[tempEventID] : GetEasyWindowByEventId((int)tempEventID, tempPicIndex)) as EditorWindowBase;

                if (_editorWindow != null)
                {
                    // The attribute supplies the localisation key; if it is missing, the null
                    // access throws and the catch below turns that into a null result.
                    EditorWindowAttribute attr = _editorWindow.GetType().GetCustomAttribute(typeof(EditorWindowAttribute)) as EditorWindowAttribute;
                    _editorWindow.EventContext = _eventList; 
                    if (_isHard)
                    {
                        // SetText and SetEvent are found by name through reflection, so a window
                        // that lacks them throws here and Edit returns null. The text is the
                        // resource string split on '|'.
                        _hardEditorsWindows[tempEventID].InvokeMember("SetText", BindingFlags.InvokeMethod, null, _editorWindow, new object[] { LangClass.GetResourceByKey(attr.DescriptionKey).Split('|') });
                        _hardEditorsWindows[tempEventID].InvokeMember("SetEvent", BindingFlags.InvokeMethod, null, _editorWindow, new object[] { _event });
                    }
                    else
                    {
                        GetEasyWindowByEventId((int)tempEventID, tempPicIndex).InvokeMember("SetText", BindingFlags.InvokeMethod, null, _editorWindow, new object[] { LangClass.GetResourceByKey(attr.DescriptionKey).Split('|') });
                        GetEasyWindowByEventId((int)tempEventID, tempPicIndex).InvokeMember("SetEvent", BindingFlags.InvokeMethod, null, _editorWindow, new object[] { _event });
                    }
                    // Event 400 windows get the picture index as their Tag; every other window
                    // gets the bool flag.
                    if ((int)tempEventID == 400)
                    {
                        _editorWindow.Tag = tempPicIndex;

                    }
                    else
                    {
                        _editorWindow.Tag = ShowtiGoodsItem;
                    }

                    // Blocks until the window closes, so the result check below sees the final
                    // state.
                    _editorWindow.ShowDialog();

                    if (_editorWindow.IsOK())
                    {
                        _tag = _editorWindow.Tag;
                        return _editorWindow.ReturnEvent;
                    }
                }
            }
            catch(Exception)
            {
            }

            return null;
        }

        public static void RefreshSendBubbleRole()
        {
        }

        /// <summary>
        /// Rebuilds the hard list from its own current events, then restores the selection and
        /// scroll position. In easy mode selectIndex stays 0 and nothing is restored; index 0 is
        /// not restored in hard mode either.
        /// </summary>
        public static void RefreshListForBubbleId()
        {
            int selectIndex = 0;
            if (GlobalObject.GlobalTempVar.Pdata.HardMode)
            {
                selectIndex = Root.TempVar.MainForm.eventList.listHard.GetSelectIndex();
            }
            List<EventBase> eventList = Root.TempVar.MainForm.eventList.listHard.GetAllEventList();
            Root.TempVar.MainForm.eventList.ChangeHardList(GlobalObject.GlobalTempVar.Pdata.HardMode, eventList, false);
            if (selectIndex > 0 && GlobalObject.GlobalTempVar.Pdata.HardMode)
            {
                Root.TempVar.MainForm.eventList.listHard.listHard.SelectedIndex = selectIndex;
                // Scrolling is queued on the list's dispatcher, so it runs after the current call
                // returns rather than immediately.
                Root.TempVar.MainForm.eventList.listHard.Dispatcher.BeginInvoke(new Action(() => Root.TempVar.MainForm.eventList.listHard.SetScrollPositon()));
            }
        }

        /// <summary>
        /// 根据Event查找对应的EventWindowType（普通模式）
        /// </summary>
        /// <param name="eventId"></param>
        /// <returns></returns>
        private Type GetEasyWindowByEventId(int eventId, int tempPicIndex)
        {
            // For event 400 the key is the EventID name followed by the index, e.g. index 2
            // appends "2", which matches keys built by InitEasyWindowDic. Other IDs use the bare
            // name. A missing key gives null.
            string key = string.Empty;
            if ((int)eventId == 400)
            {
                key = Enum.GetName(typeof(EventID), eventId) + tempPicIndex.ToString();
            }
            else
            {
                key = Enum.GetName(typeof(EventID), eventId);
            }
           
            return _easyEditorsWindows.ContainsKey(key) ? _easyEditorsWindows[key] : null;
        }

        /// <summary>
        /// Maps an event to the ID whose window edits it. adv_var is split by whether Index
        /// contains "EX|", and the cast assumes adv_var events are EventSeniorVar. effectBGSround
        /// and effectBGSrecover share the effectBGSrRover window.
        /// </summary>
        private EventID GetEventIdConvertHigh(EventBase eventBase)
        {
            if(eventBase.Code == EventID.adv_var)
            {
                if(((EventSeniorVar)eventBase).Index.Contains("EX|"))
                {
                    return EventID.adv_varEX;
                }
                else
                {
                    return EventID.adv_varCG;
                }
            }
            else if( eventBase.Code == EventID.effectBGSround || eventBase.Code == EventID.effectBGSrecover)
            {
                return EventID.effectBGSrRover;
            }
            else
            {
                return eventBase.Code;
            }
        }

        /// <summary>
        /// Re-initialises every hard editor with the current resource text and a new callback. It
        /// runs only when at least one hard window type is registered, and easy-only editors are
        /// not touched.
        /// </summary>
        public void SetText()
        {
            if (_hardEditorsWindows != null && _hardEditorsWindows.Count > 0)
            {
                foreach (var item in _hardEditors)
                {
                    InfoAttribute attr = item.GetType().GetCustomAttribute(typeof(InfoAttribute)) as InfoAttribute;

                    // Each foreach iteration has its own item variable in C#, so each callback
                    // passes its own editor to BackFunction.
                    item.Init(delegate
                    {
                        BackFunction(item);
                    },
                                   LangClass.GetResourceByKey(attr.DescriptionKey).Split('|'));
                }
            }

        }

        public void LoadAllEventEditPlugins()
        {
            // GetFiles throws if the folder doesn't exist; that exception is not caught here and
            // goes to the caller.
            string[] files = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + "\\eventplugins\\");

            // Collects an error message for each failing file, keyed by its full path.
            IDictionary<string, string> loadErrList = new Dictionary<string, string>();
            for (int i = 0; i < files.Length; i++)
            {
                // Only names that end in exactly ".dll" are loaded; the comparison is
                // case-sensitive, so "X.DLL" and names with no dot are skipped.
                if (files[i].LastIndexOf(".") < 0 || files[i].Substring(files[i].LastIndexOf(".")) != ".dll") continue;
                // LoadFile runs outside the try, so a file that fails to load leaves the method
                // instead of being recorded in loadErrList.
                Assembly tmp = Assembly.LoadFile(files[i]);
                Type[] types = null;
                try
                {
                    types = tmp.GetTypes();
                    foreach (var type in types)
                    {
                        
                        // Only the direct base type is compared, so a class that derives from a
                        // subclass of EditorBase is not picked up.
                        if (type.BaseType == typeof(EditorBase))
                        {
                            // A single instance is made per type and kept in the lists; the type
                            // needs a public parameterless constructor.
                            EditorBase _editor = type.Assembly.CreateInstance(type.FullName) as EditorBase;
                            InfoAttribute attr = _editor.GetType().GetCustomAttribute(typeof(InfoAttribute)) as InfoAttribute;

                            _editor.Init(delegate
                            {
                                BackFunction(_editor);
                            },
                                LangClass.GetResourceByKey(attr.DescriptionKey).Split('|'));

                            // Records the module file name, such as "name.dll", on the editor.
                            _editor.EditorFileName = tmp.ManifestModule.Name;
                            // An editor whose mode is none of Hard, Easy or Both is initialised
                            // but stored in neither list.
                            if (attr.ModeBelongType == InfoAttribute.ModeType.Hard)
                                HardEditors.Add(_editor);
                            else if (attr.ModeBelongType == InfoAttribute.ModeType.Easy)
                                EasyEditors.Add(_editor);
                            else if (attr.ModeBelongType == InfoAttribute.ModeType.Both)
                            {
                                EasyEditors.Add(_editor);
                                HardEditors.Add(_editor);
                            }
                            attr = null;
                        }
                        else if (type.BaseType == typeof(EditorWindowBase)
                            && typeof(IEdit).IsAssignableFrom(type))
                        {
                            // This window is built only to read its attribute and type; it is
                            // never shown or kept.
                            EditorWindowBase _editorWindow = type.Assembly.CreateInstance(type.FullName) as EditorWindowBase;
                            EditorWindowAttribute attr = _editorWindow.GetType().GetCustomAttribute(typeof(EditorWindowAttribute)) as EditorWindowAttribute;

                            // For a duplicate EventID the first registration wins. Which one that
                            // is depends on the order GetFiles returns files.
                            if (attr.ModeBelongType== InfoAttribute.ModeType.Hard && !_hardEditorsWindows.Keys.Contains(attr.EventID))
                            {
                                _hardEditorsWindows.Add(attr.EventID, _editorWindow.GetType());
                            }
                            else if (attr.ModeBelongType == InfoAttribute.ModeType.Easy)
                            {
                                InitEasyWindowDic(tmp, _editorWindow, attr);
                            }
                            else if (attr.ModeBelongType == InfoAttribute.ModeType.Both)
                            {
                                InitEasyWindowDic(tmp, _editorWindow, attr);
                                if (!_hardEditorsWindows.Keys.Contains(attr.EventID))
                                {
                                    _hardEditorsWindows.Add(attr.EventID, _editorWindow.GetType());
                                }
                            }
                            attr = null;
                        }
                    }
                }
                catch(ReflectionTypeLoadException loadEx)
                {
                    // One failing type ends processing of the whole file; editors already added
                    // from that file stay registered.
                    loadErrList.Add(files[i], "EventEditor Error:" + loadEx.Message);
                    continue;
                }
                catch(Exception loadEx)
                {
                    loadErrList.Add(files[i], loadEx.Message);
                    continue;
                }
                finally
                {
                    // Only the local references are dropped; an assembly loaded into the AppDomain
                    // stays loaded.
                    tmp = null;
                    types = null;
                }
            }
        }

        /// <summary>
        /// Adds an easy-mode window under its EventID name. For event 400 the name gets a suffix
        /// built from the lowercased DLL name with ".dll" removed. If the last two characters parse
        /// as an int, that number is used: "pic12" gives 12 and "pic03" gives 3. Otherwise the
        /// builder, already cut to its last two characters, is cut to its last one: "pic3" gives
        /// "c3", then "3". A stem shorter than two characters makes Remove throw, and the load loop
        /// records that as an error for the file.
        /// </summary>
        private void InitEasyWindowDic(Assembly tmp, EditorWindowBase _editorWindow, EditorWindowAttribute _classAttribute)
        {
            string _key = Enum.GetName(typeof(EventID), _classAttribute.EventID);
            if ((int)_classAttribute.EventID == 400)
            {
                StringBuilder _dllKey = new StringBuilder();
                _dllKey.Append(tmp.ManifestModule.Name.ToLower());
                _dllKey.Replace(".dll", "");
                int _keyInt = 0;
                bool _parsed = int.TryParse(_dllKey.Remove(0, _dllKey.Length - 2).ToString(), out _keyInt);

                if (_parsed)
                {
                    _key = _key + _keyInt;
                }
                else
                {
                    _key = _key + _dllKey.Remove(0, _dllKey.Length - 1);
                }
            }

            // An undefined EventID yields a null name and is skipped; for an existing key the
            // first registration is kept.
            if (!string.IsNullOrEmpty(_key) && !_easyEditorsWindows.Keys.Contains(_key))
            {
                _easyEditorsWindows.Add(_key, _editorWindow.GetType());
            }
        }

        /// <summary>
        /// Runs when a plugin editor confirms an edit. In hard mode a non-removal inserts or edits
        /// the event at the selection and records undo data. In easy mode a non-removal goes to
        /// AddEasyEvent, with empty audio events swapped for stop/fade events. A removal in easy
        /// mode deletes through AddEasyEvent, and a removal in hard mode adds into the selected
        /// easy item. Every exception is swallowed.
        /// </summary>
        private static void BackFunction(EditorBase _editor)
        {
            try
            {
                if (!_editor.IsRemoveEvent)
                {
                    if (Root.TempVar.MainForm.eventList.IsNowHard)
                    {
                        int selectItem = Root.TempVar.MainForm.eventList.listHard.GetSelectIndex();

                        // Nothing happens without an event or with a selection outside
                        // allListHard.
                        if (_editor.EditingEvent == null || selectItem < 0 || selectItem >= (Root.TempVar.MainForm.eventList.listHard.allListHard.Count))
                        {
                            return;
                        }
                        // The new event takes its nesting from the selected row so it sits at the
                        // same indent level.
                        _editor.EditingEvent.Indent = Root.TempVar.MainForm.eventList.listHard.allListHard[selectItem].EventBase.Indent;
                        _editor.EditingEvent.FoldIndent = Root.TempVar.MainForm.eventList.listHard.allListHard[selectItem].EventBase.FoldIndent;
                        //记录操作到temp
                        List<EventBase> tempEventBefor = (List<EventBase>)BrineLin.CommonClass.DeepCopy(Root.TempVar.MainForm.eventList.listHard.GetAllEventList().Where(t => !Root.EventNewClass.IsNotSave(t.Code)).ToList());

                        int selectedIndex = selectItem;

                        // When SelectEventAdd returns false, the event is inserted at the selected
                        // row, which pushes that row down one; selecting selectItem + 1 puts the
                        // selection back on the original row.
                        if (!Root.EventNewClass.SelectEventAdd(_editor.EditingEvent, selectItem, Root.TempVar.MainForm.eventList.IsNowHard, Root.TempVar.MainForm.eventList.listHard, Root.TempVar.MainForm.eventList.listEasy))
                        {
                            Root.TempVar.MainForm.eventList.listHard.allListHard.Insert(selectItem, new HardItem(_editor.EditingEvent));

                            Root.TempVar.MainForm.eventList.listHard.isSelecting = true;
                            Root.TempVar.MainForm.eventList.listHard.SetListSelection(selectItem + 1);
                            Root.TempVar.MainForm.eventList.listHard.isSelecting = false;
                            Root.TempVar.MainForm.eventList.listHard.listHard.SelectedIndex = selectItem + 1;
                        }
                        else
                        {
                            if(_editor.EditingEvent != null && _editor.EditingEvent.Code == EventID.adv_msg && !string.IsNullOrEmpty(_editor.EditingEvent.GetDescription()))
                            {
                                // The split uses the two characters backslash and n, not a
                                // newline. For example a description "a\nb" gives 2 parts, so the
                                // selection moves to selectItem + 2.
                                string[] tempMessage = _editor.EditingEvent.GetDescription().Split(new string[] { "\\n" }, StringSplitOptions.None);
                                Root.TempVar.MainForm.eventList.listHard.SetListSelection(selectItem + tempMessage.Length);
                            }
                            else if(_editor.EditingEvent.Code == EventID.adv_msgstop)
                            {
                                Root.TempVar.MainForm.eventList.listHard.SetListSelection(selectItem);
                            }
                            else if(_editor.EditingEvent.Code == EventID.effectBGSrRover || _editor.EditingEvent.Code == EventID.effectBGSround || _editor.EditingEvent.Code == EventID.effectBGSrecover)
                            {
                                // These BGS codes move the selection down by two rows instead of
                                // one.
                                Root.TempVar.MainForm.eventList.listHard.SetListSelection(selectItem + 2);
                            }
                            else
                            {
                                Root.TempVar.MainForm.eventList.listHard.SetListSelection(selectItem + 1);
                            }
                        }
                        // Bubble events change bubble IDs across the list, so the whole hard list
                        // is rebuilt.
                        if (_editor.EditingEvent is EventBubbleMode || _editor.EditingEvent is EventSendAirBubble)
                        {
                            RefreshSendBubbleRole();
                            RefreshListForBubbleId();
                        }
                        Root.TempVar.MainForm.eventList.listHard.UpdateBrowserImage();

                        Root.ProjectClass.SetUnSaveText();
                        // The "after" snapshot is filtered in the same way as the "before" one, so
                        // the undo record compares like with like; the record also stores the old
                        // and new selection indices.
                        List<EventBase> tempEvent = (List<EventBase>)BrineLin.CommonClass.DeepCopy(Root.TempVar.MainForm.eventList.listHard.GetAllEventList().Where(t => !Root.EventNewClass.IsNotSave(t.Code)).ToList());
                        Root.MakeClass_New.AddRecord(new Root.RecordItem(Root.GetVar.GetMapID(),
                            tempEventBefor, tempEvent, Root.RecordType.UpdateEvent, selectedIndex, Root.TempVar.MainForm.eventList.listHard.GetSelectIndex()));
                        Root.TempVar.MainForm.Focus();
                        MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.allListHard = Root.TempVar.MainForm.eventList.listHard.allListHard;
                    }
                    else
                    {
                        // A BGM whose description equals the COMMON_NONEWUKUOHAO resource text is
                        // replaced by a fade event that keeps the description. Unlike BGS, SE and
                        // voice below, an empty BGM description is not treated as none.
                        if (_editor.EditingEvent.Code == EventID.startBGM)
                        {
                            EventStartBGM _bgm = _editor.EditingEvent as EventStartBGM;
                            if (LangClass.GetResourceByKey("COMMON_NONEWUKUOHAO").Equals(_bgm.Description))
                            {
                                AddEasyEvent(new EventFadeBGM() { Description = _bgm.Description }, false);
                            }
                            else
                            {
                                AddEasyEvent(_bgm, false);
                            }
                        }
                        else if (_editor.EditingEvent.Code == EventID.startBGS)
                        {
                            EventStartBGS _bgs = _editor.EditingEvent as EventStartBGS;
                            if (string.IsNullOrEmpty(_bgs.Description) || LangClass.GetResourceByKey("COMMON_NONEWUKUOHAO").Equals(_bgs.Description))
                            {
                                AddEasyEvent(new EventFadeBGS() { Description = _bgs.Description }, false);
                            }
                            else
                            {
                                AddEasyEvent(_bgs, false);
                            }
                        }
                        else if (_editor.EditingEvent.Code == EventID.startSE)
                        {
                            EventStartSE _se = _editor.EditingEvent as EventStartSE;
                            if (string.IsNullOrEmpty(_se.Description) || LangClass.GetResourceByKey("COMMON_NONEWUKUOHAO").Equals(_se.Description))
                            {
                                // SE and voice with no selection become stop events that carry no
                                // description.
                                AddEasyEvent(new EventStopSE(), false);
                            }
                            else
                            {
                                AddEasyEvent(_se, false);
                            }
                        }
                        else if (_editor.EditingEvent.Code == EventID.startVoice)
                        {
                            EventStartVoice _voice = _editor.EditingEvent as EventStartVoice;
                            if (string.IsNullOrEmpty(_voice.Description) || LangClass.GetResourceByKey("COMMON_NONEWUKUOHAO").Equals(_voice.Description))
                            {
                                AddEasyEvent(new EventStopVoice(), false);
                            }
                            else
                            {
                                AddEasyEvent(_voice, false);
                            }
                        }
                        else
                        {
                            AddEasyEvent(_editor.EditingEvent, false);
                        }
                    }
                }
                else
                {
                    if (!Root.TempVar.MainForm.eventList.IsNowHard)
                    {
                        AddEasyEvent(_editor.EditingEvent, true);
                    }
                    else
                    {
                        // The loop walks from the end, so only the last selected easy item is
                        // handled; break stops after it.
                        for (int i = Root.TempVar.MainForm.eventList.listEasy.EasyList.Count - 1; i >= 0; i--)
                        {
                            if (Root.TempVar.MainForm.eventList.listEasy.EasyList[i].IsSelected)
                            {
                                // Each easy item's second event (index 1) is the reference; an
                                // item whose reference is map_open is left unchanged.
                                if (Root.TempVar.MainForm.eventList.listEasy.EasyList[i].EventList[1].Code == EventID.map_open)
                                {
                                    return;
                                }
                                if (_editor.EditingEvent == null)
                                {
                                    return;
                                }
                                _editor.EditingEvent.Indent = Root.TempVar.MainForm.eventList.listEasy.EasyList[i].EventList[1].Indent;
                                _editor.EditingEvent.FoldIndent = Root.TempVar.MainForm.eventList.listEasy.EasyList[i].EventList[1].FoldIndent;

                                // The index passed is the easy list's SelectedIndex, not i.
                                if (!Root.EventNewClass.SelectEventAdd(_editor.EditingEvent, Root.TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex, Root.TempVar.MainForm.eventList.IsNowHard, Root.TempVar.MainForm.eventList.listHard, Root.TempVar.MainForm.eventList.listEasy))
                                {
                                    Root.EventNewClass.AddMoreEvent(Root.TempVar.MainForm.eventList.listEasy.EasyList[i], _editor.EditingEvent, true);
                                }
                                Root.TempVar.MainForm.eventList.UpdateMainScene();

                                break;
                            }
                        }

                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Applies the add or delete first, then refreshes the easy list images and the main scene
        /// so the display matches the data. isDelete is true only on the removal path.
        /// </summary>
        private static void AddEasyEvent(EventBase eventBase, Boolean isDelete)
        {
            Root.EventNewClass.AddOrEditEasyEvent(eventBase, isDelete);
            Root.TempVar.MainForm.eventList.listEasy.UpdateEasyImage(true);
            Root.TempVar.MainForm.eventList.listEasy.UpdateMainSence();
        }

    }
}
