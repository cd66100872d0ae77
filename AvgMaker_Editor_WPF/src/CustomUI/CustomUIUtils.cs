/*
 * Builds the display list for the editor's custom UI canvas from item definitions. Picture, VarBar
 * and Button items become image entries, and String and Var items become text labels. Output keeps
 * the input order, and an item whose Type matches none of these five branches adds nothing. The
 * project path and the project's string, variable and button tables come from GlobalTempVar, so
 * those must be loaded before this is called.
 */
using BrineLin;
using System;
using System.Collections.Generic;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI;
using System.Windows;
using System.Windows.Media.Imaging;

namespace AvgMaker_Editor_WPF.CustomUI
{
    /// <summary>
    /// Stateless helper; its one method is static.
    /// </summary>
    public class CustomUIUtils
    {
        /// <summary>
        /// EditWind false replaces Var labels with "0". An entry can be clicked and moved only when
        /// isCanClickMove is true and the item is not IsUserVar. IsUserVar items are placed at (0,
        /// 0), and the BindItem argument after the four nulls receives !IsUserVar.
        /// </summary>
        public static List<BindItem> GetBindItemList(List<CustomUIItem> items, bool EditWind, bool isCanClickMove = true)
{
    List<BindItem> array = new List<BindItem>();
    for (int j = 0; j < items.Count; j++)
    {
        if (items[j].Type == CustomUIItem.controlType.Picture) 
        {
			BindItem bindItem;
            // IsUserString items show a fixed placeholder image from the application resources
            // instead of loading ImagePath1 from the project's Graphics\Other folder.
            BitmapImage bitmapImage = items[j].IsUserString ? new BitmapImage(new Uri("pack://application:,,,/StaticResource/Bitmap/string_pic.jpg"))
                : ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + "\\Graphics\\Other\\" + items[j].ImagePath1);
			
            // In this branch IsUserVar is false, so the point always resolves to (X, Y). In the
            // else branch it is (0, 0) for IsUserVar items.
            if (isCanClickMove && !items[j].IsUserVar)
                bindItem = new BindItem(BindType.Image, bitmapImage,
                    new Point(items[j].IsUserVar ? 0 : items[j].X, items[j].IsUserVar ? 0 : items[j].Y),
                    null, null, null, null, !items[j].IsUserVar, false, 0, 0, 0)
                    { CanClick = true, IsCanMove = true };

            else
                bindItem = new BindItem(BindType.Image, bitmapImage,
                    new Point(items[j].IsUserVar ? 0 : items[j].X, items[j].IsUserVar ? 0 : items[j].Y),
                    null, null, null, null, !items[j].IsUserVar, false, 0, 0, 0)
                    { CanClick = false, IsCanMove = false };


            array.Add(bindItem);
        }
        else if (items[j].Type == CustomUIItem.controlType.String)
        {
			BindItem bindItem;
            int str_index;
            // An Index at or beyond the string table's Count falls back to entry 0, so the text
            // shown is entry 0's. An empty table makes Data[0] throw.
            if(items[j].Index < GlobalTempVar.Pdata.GameStr.Data.Count)
                str_index = items[j].Index;
            else
                str_index = 0;
            // The label number uses the raw Index, not the fallback. With Index 4 and entry
            // "Hello" it reads "[T005:Hello]". With 5 entries and Index 7 it reads "[T008:"
            // followed by entry 0. D3 pads to at least three digits, so Index 999 gives "T1000".
            string str = "[T" + string.Format("{0:D3}", items[j].Index + 1) + ":" + GlobalTempVar.Pdata.GameStr.Data[str_index] + "]";
            if (isCanClickMove && !items[j].IsUserVar)
                bindItem = new BindItem(BindType.Text, str, new Point(items[j].IsUserVar ? 0 : items[j].X, items[j].IsUserVar ? 0 : items[j].Y), null, null, null, null, !items[j].IsUserVar, false, 0, 0, 0)
                                                                {
                                                                    FontColor = items[j].Color,
                                                                    CanClick = true,
                                                                    IsCanMove = true
                                                                };
            else
                bindItem = new BindItem(BindType.Text, str, new Point(items[j].IsUserVar ? 0 : items[j].X, items[j].IsUserVar ? 0 : items[j].Y)
                                                                 , null, null, null, null, !items[j].IsUserVar, false, 0, 0, 0)
                                                                {
                                                                    FontColor = items[j].Color,
                                                                    CanClick = false,
                                                                    IsCanMove = false
                                                                };
                array.Add(bindItem);
            
        }
        else if (items[j].Type == CustomUIItem.controlType.Var)
        {
			BindItem bindItem;
            int var_index;
            // Same fallback rule as for strings, applied to the variable table.
            if (items[j].Index < GlobalTempVar.Pdata.GameVar.Data.Count)
                var_index = items[j].Index;
            else
                var_index = 0;
            string str = "[V" + string.Format("{0:D3}", items[j].Index + 1) + ":" + GlobalTempVar.Pdata.GameVar.Data[var_index] + "]";
            // Outside the edit window the variable label is replaced by the literal "0". The index
            // lookup above still runs first, so an empty variable table throws even in that case.
            if (!EditWind)
            {
                str = "0";
            }
            if (isCanClickMove && !items[j].IsUserVar)
                bindItem = new BindItem(BindType.Text, str
                    , new Point(items[j].IsUserVar ? 0 : items[j].X,
                    items[j].IsUserVar ? 0 : items[j].Y), null, null, null, null, !items[j].IsUserVar, false, 0, 0, 0)
                                                                {
                                                                    FontColor = items[j].Color,
                                                                    CanClick = true,
                                                                    IsCanMove = true
                                                                };
            else
                bindItem = new BindItem(BindType.Text, str,
                    new Point(items[j].IsUserVar ? 0 : items[j].X, items[j].IsUserVar ? 0 : items[j].Y),
                    null, null, null, null, !items[j].IsUserVar, false, 0, 0, 0)
                    {
                        FontColor = items[j].Color,
                        CanClick = false,
                        IsCanMove = false
                    };

            array.Add(bindItem);
        }
        else if (items[j].Type == CustomUIItem.controlType.VarBar)
        {
			BindItem bindItem;
            // VarBar items always load ImagePath1 from Graphics\Other. Unlike Picture, they have
            // no placeholder option.
            BitmapImage bitmapImage3 = ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + "\\Graphics\\Other\\" + items[j].ImagePath1);
            if (isCanClickMove && !items[j].IsUserVar)
                bindItem = new BindItem(BindType.Image, bitmapImage3,
                    new Point(items[j].IsUserVar ? 0 : items[j].X, items[j].IsUserVar ? 0 : items[j].Y),
                    null, null, null, null, !items[j].IsUserVar, false, 0, 0, 0)
                    { CanClick = true, IsCanMove = true };

            else
                bindItem = new BindItem(BindType.Image, bitmapImage3,
                    new Point(items[j].IsUserVar ? 0 : items[j].X, items[j].IsUserVar ? 0 : items[j].Y),
                    null, null, null, null, !items[j].IsUserVar, false, 0, 0, 0)
                    { CanClick = false, IsCanMove = false };

            array.Add(bindItem);
        }
        else if (items[j].Type == CustomUIItem.controlType.Button)
        {
			BindItem bindItem;
            int sprite_index;
            // An out-of-range button index falls back to button 0. The result is only used when
            // the item is not IsUserIndex.
            if (items[j].Index < GlobalTempVar.Pdata.System.Buttons.Count)
                sprite_index = items[j].Index;
            else
                sprite_index = 0;
            // IsUserIndex items show a fixed placeholder, so no button is looked up. Otherwise the
            // chosen button's NoneImage file is loaded from the project's Graphics\Button folder.
            BitmapImage bitmapImage2 = items[j].IsUserIndex ? new BitmapImage(new Uri("pack://application:,,,/StaticResource/Bitmap/var_pic.jpg"))
                : ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + "\\Graphics\\Button\\" + GlobalTempVar.Pdata.System.Buttons[sprite_index].NoneImage.name);
            if (isCanClickMove && !items[j].IsUserVar)
                bindItem = new BindItem(BindType.Image, bitmapImage2,
                    new Point(items[j].IsUserVar ? 0 : items[j].X, items[j].IsUserVar ? 0 : items[j].Y),
                    null, null, null, null, !items[j].IsUserVar, false, 0, 0, 0)
                    { CanClick = true, IsCanMove = true };

            else
                bindItem = new BindItem(BindType.Image, bitmapImage2,
                    new Point(items[j].IsUserVar ? 0 : items[j].X, items[j].IsUserVar ? 0 : items[j].Y),
                    null, null, null, null, !items[j].IsUserVar, false, 0, 0, 0)
                    { CanClick = false, IsCanMove = false };
            array.Add(bindItem);
        }
    }
    // One entry per recognised item, in the same order as items.
    return array;
}
    }
}
